// Stand-in for UnityEngine's legacy NetworkViewID (the engine is not on this machine): the number that names a
// NetworkView; the default value is the unassigned ID.
namespace UnityEngine
{
    public struct NetworkViewID
    {
        readonly int m_ID;

        internal NetworkViewID(int id)
        {
            m_ID = id;
        }

        public static bool operator ==(NetworkViewID lhs, NetworkViewID rhs)
        {
            return lhs.m_ID == rhs.m_ID;
        }

        public static bool operator !=(NetworkViewID lhs, NetworkViewID rhs)
        {
            return lhs.m_ID != rhs.m_ID;
        }

        public override bool Equals(object other)
        {
            return other is NetworkViewID && ((NetworkViewID)other).m_ID == m_ID;
        }

        public override int GetHashCode()
        {
            return m_ID;
        }

        public override string ToString()
        {
            return "ViewID " + m_ID;
        }
    }
}
