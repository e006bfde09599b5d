// Stand-in for Photon PUN's PhotonPlayer (PUN is not on this machine): a player of the game as Photon knows it: its
// id in the room, name and custom properties. Only the local player exists in this process.
using System.Collections;

public class PhotonPlayer
{
    readonly int m_Id;
    readonly bool m_IsLocal;
    readonly ExitGames.Client.Photon.Hashtable m_CustomProperties = new ExitGames.Client.Photon.Hashtable();

    public string name = "";

    internal PhotonPlayer(bool isLocal, int id)
    {
        m_IsLocal = isLocal;
        m_Id = id;
    }

    public int ID
    {
        get { return m_Id; }
    }

    public bool isLocal
    {
        get { return m_IsLocal; }
    }

    // In a room the local player is its master client.
    public bool isMasterClient
    {
        get { return m_IsLocal && PhotonNetwork.room != null; }
    }

    public ExitGames.Client.Photon.Hashtable customProperties
    {
        get { return m_CustomProperties; }
    }

    // Sets the given properties (a null value removes its key) and keeps the others.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (DictionaryEntry entry in propertiesToSet)
        {
            if (entry.Value == null)
            {
                m_CustomProperties.Remove(entry.Key);
            }
            else
            {
                m_CustomProperties[entry.Key] = entry.Value;
            }
        }
    }
}
