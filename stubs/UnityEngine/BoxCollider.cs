// Stand-in for UnityEngine's BoxCollider (the engine is not on this machine): a unit box scaled by the transform;
// state only, no physics runs.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public override Bounds bounds
        {
            get { return new Bounds(transform.position, transform.lossyScale); }
        }
    }
}
