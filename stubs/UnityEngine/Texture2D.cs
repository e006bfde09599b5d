// Stand-in for UnityEngine's Texture2D (the engine is not on this machine): an image of a given size; no pixels
// are kept.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply()
        {
        }
    }
}
