// Stand-in for Photon PUN's ViewSynchronization (PUN is not on this machine): how a PhotonView sends its observed
// state; nothing is sent from this process.
public enum ViewSynchronization
{
    Off
}
