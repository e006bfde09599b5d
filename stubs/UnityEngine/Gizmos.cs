// Stand-in for UnityEngine's Gizmos (the engine is not on this machine): editor drawing, which draws nothing here.
namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
