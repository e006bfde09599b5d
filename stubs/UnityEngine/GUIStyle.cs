// Stand-in for UnityEngine's GUIStyle (the engine is not on this machine): a style's values, kept as set; nothing
// is drawn.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public RectOffset border = new RectOffset(0, 0, 0, 0);
        public bool wordWrap;
        public int fontSize;
        public TextAnchor alignment = TextAnchor.UpperLeft;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState();
            normal.textColor = other.normal.textColor;
            normal.background = other.normal.background;
            border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
            wordWrap = other.wordWrap;
            fontSize = other.fontSize;
            alignment = other.alignment;
        }
    }
}
