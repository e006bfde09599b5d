// Stand-in for UnityEngine's ControllerColliderHit (the engine is not on this machine): no physics runs, so none is
// reported.
namespace UnityEngine
{
    public class ControllerColliderHit
    {
        public Collider collider;
    }
}
