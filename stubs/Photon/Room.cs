// Stand-in for Photon PUN's Room (PUN is not on this machine): a room of this process: whether it can be joined
// (open) and whether the room list shows it (visible), and the lobby it was made in.
public class Room : RoomInfo
{
    internal readonly string m_Lobby;

    internal Room(string name, int maxPlayers, string lobby) : base(name, maxPlayers)
    {
        m_Lobby = lobby;
    }

    public bool open { get; set; }

    public bool visible { get; set; }
}
