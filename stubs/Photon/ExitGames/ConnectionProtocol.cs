// Stand-in for ExitGames.Client.Photon.ConnectionProtocol (the Photon client library is not on this machine): the
// transport a client would connect over.
namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol
    {
        Udp,
        Tcp
    }
}
