// Stand-in for Photon PUN's RoomInfo (PUN is not on this machine): a room as the room list shows it: name, players,
// size and custom properties.
using System.Collections.Generic;

public class RoomInfo
{
    readonly string m_Name;
    readonly int m_MaxPlayers;
    readonly ExitGames.Client.Photon.Hashtable m_CustomProperties = new ExitGames.Client.Photon.Hashtable();
    internal readonly List<PhotonPlayer> m_Players = new List<PhotonPlayer>();

    internal RoomInfo(string name, int maxPlayers)
    {
        m_Name = name;
        m_MaxPlayers = maxPlayers;
    }

    public string name
    {
        get { return m_Name; }
    }

    public int playerCount
    {
        get { return m_Players.Count; }
    }

    public int maxPlayers
    {
        get { return m_MaxPlayers; }
    }

    public ExitGames.Client.Photon.Hashtable customProperties
    {
        get { return m_CustomProperties; }
    }
}
