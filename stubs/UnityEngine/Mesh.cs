// Stand-in for UnityEngine's Mesh (the engine is not on this machine): a mesh asset with no triangles.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public int[] triangles = new int[0];
    }
}
