// Stand-in for UnityEngine's GL (the engine is not on this machine): low-level drawing, which draws nothing here.
namespace UnityEngine
{
    public sealed class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}
