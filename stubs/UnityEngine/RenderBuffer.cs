// Stand-in for UnityEngine's RenderBuffer (the engine is not on this machine): an opaque handle, nothing is drawn.
namespace UnityEngine
{
    public struct RenderBuffer
    {
    }
}
