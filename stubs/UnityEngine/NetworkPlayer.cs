// Stand-in for UnityEngine's legacy NetworkPlayer (the engine is not on this machine): a player of the legacy
// networking; locally there is only this one, on the loopback address.
namespace UnityEngine
{
    public struct NetworkPlayer
    {
        public string guid
        {
            get { return "local"; }
        }

        public string ipAddress
        {
            get { return "127.0.0.1"; }
        }

        public int port
        {
            get { return 0; }
        }

        public string externalIP
        {
            get { return "127.0.0.1"; }
        }

        public int externalPort
        {
            get { return 0; }
        }
    }
}
