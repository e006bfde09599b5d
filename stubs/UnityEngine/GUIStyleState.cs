// Stand-in for UnityEngine's GUIStyleState (the engine is not on this machine): a style state's values, kept as set.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor = new Color(0f, 0f, 0f, 1f);
        public Texture2D background;
    }
}
