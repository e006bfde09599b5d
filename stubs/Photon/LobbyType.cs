// Stand-in for Photon PUN's LobbyType (PUN is not on this machine): the kind of lobby a room list or a match is
// asked for in.
public enum LobbyType
{
    JOIN_IF_OPEN,
    SqlLobby
}
