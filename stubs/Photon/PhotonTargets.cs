// Stand-in for Photon PUN's PhotonTargets (PUN is not on this machine): who an RPC goes to.
public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered
}
