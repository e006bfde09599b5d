// Stand-in for Photon PUN's ConnectionState (PUN is not on this machine): the client's connection, in short.
public enum ConnectionState
{
    Disconnected,
    Connected,
    Disconnecting
}
