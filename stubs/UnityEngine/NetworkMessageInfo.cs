// Stand-in for UnityEngine's legacy NetworkMessageInfo (the engine is not on this machine): who sent an RPC and
// when; locally always this player at the current network time.
namespace UnityEngine
{
    public struct NetworkMessageInfo
    {
        readonly double m_TimeStamp;

        internal NetworkMessageInfo(double timestamp)
        {
            m_TimeStamp = timestamp;
        }

        public double timestamp
        {
            get { return m_TimeStamp; }
        }

        public NetworkPlayer sender
        {
            get { return new NetworkPlayer(); }
        }
    }
}
