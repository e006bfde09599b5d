// Stand-in for UnityEngine's MeshRenderer (the engine is not on this machine): state only; nothing is drawn.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
