// Stand-in for UnityEngine's Rigidbody (the engine is not on this machine): state only, no physics runs.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }
}
