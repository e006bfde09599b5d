// Stand-in for UnityEngine's NavMesh (the engine is not on this machine): the navigation mesh type; no navigation mesh exists here.
namespace UnityEngine
{
    public class NavMesh : Object
    {
    }
}
