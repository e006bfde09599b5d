// Stand-in for UnityEngine's RaycastHit (the engine is not on this machine): Physics finds no hits, so it stays empty.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
    }
}
