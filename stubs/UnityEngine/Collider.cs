// Stand-in for UnityEngine's Collider (the engine is not on this machine): state only, no physics runs. Its bounds
// are a box at the transform's position, of no size for a plain collider.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }
}
