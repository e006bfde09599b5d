// Stand-in for UnityEngine's NavMeshAgent (the engine is not on this machine): no navigation mesh exists, so a
// destination gives a straight path to it; desiredVelocity points along it at the agent's speed until the
// destination is reached. The agent moves nothing itself. Stop drops the path.
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        private const float Speed = 3.5f;
        private const float ArriveDistance = 0.1f;

        private Vector3 m_Destination;
        private bool m_HasPath;

        public bool updatePosition = true;
        public bool updateRotation = true;

        public Vector3 destination
        {
            get { return m_Destination; }
            set
            {
                m_Destination = value;
                m_HasPath = true;
            }
        }

        public bool hasPath
        {
            get { return m_HasPath; }
        }

        public Vector3 desiredVelocity
        {
            get
            {
                if (!m_HasPath) return Vector3.zero;
                Vector3 toGo = m_Destination - transform.position;
                if (toGo.magnitude <= ArriveDistance) return Vector3.zero;
                return toGo.normalized * Speed;
            }
        }

        public void Stop(bool stopUpdates)
        {
            m_HasPath = false;
        }
    }
}
