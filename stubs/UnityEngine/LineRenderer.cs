// Stand-in for UnityEngine's LineRenderer (the engine is not on this machine): state only; nothing is drawn.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        public void SetPosition(int index, Vector3 position)
        {
        }
    }
}
