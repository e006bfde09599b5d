// Stand-in for UnityEngine's CharacterController (the engine is not on this machine): no physics runs and no level
// geometry exists, so Move moves the transform with the plane y = 0 as the only floor; isGrounded says whether the
// last Move ended on it.
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        private bool m_Grounded;

        public bool isGrounded
        {
            get { return m_Grounded; }
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(radius * 2f * s.x, 2f * s.y, radius * 2f * s.z));
            }
        }

        public void Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            m_Grounded = p.y <= 0f;
            if (m_Grounded) p.y = 0f;
            transform.position = p;
        }
    }
}
