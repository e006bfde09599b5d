// Stand-in for Photon PUN's PeerState (PUN is not on this machine): the client's connection in detail: off,
// connected to the master server (in or out of a lobby), or in a room.
public enum PeerState
{
    Disconnected,
    ConnectedToMaster,
    Joined
}
