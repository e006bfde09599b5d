// Stand-in for Photon PUN's lobby statistics entry (PUN is not on this machine): a lobby's name and how many
// players are in it or in its rooms.
public class TypedLobbyInfo
{
    public string Name;
    public int UserCount;
}
