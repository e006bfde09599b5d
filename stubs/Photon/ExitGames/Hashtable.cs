// Stand-in for ExitGames.Client.Photon.Hashtable (the Photon client library is not on this machine): the
// dictionary Photon keeps custom properties in.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
    }
}
