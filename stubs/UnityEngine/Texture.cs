// Stand-in for UnityEngine's Texture (the engine is not on this machine): an image's size only; no pixels are kept.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width;
        public int height;
    }
}
