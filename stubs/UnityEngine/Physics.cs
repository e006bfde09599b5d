// Stand-in for UnityEngine's Physics (the engine is not on this machine): no physics world exists, so no cast hits.
namespace UnityEngine
{
    public class Physics
    {
        public static Vector3 gravity
        {
            get { return new Vector3(0f, -9.81f, 0f); }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Linecast(Vector3 start, Vector3 end)
        {
            return false;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
