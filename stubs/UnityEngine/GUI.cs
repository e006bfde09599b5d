// Stand-in for UnityEngine's GUI (the engine is not on this machine): the immediate-mode GUI draws nothing here and
// no button is ever clicked.
namespace UnityEngine
{
    public class GUI
    {
        private static GUISkin s_Skin;

        public static Color color = Color.white;

        public static GUISkin skin
        {
            get
            {
                if (!s_Skin) s_Skin = ScriptableObject.CreateInstance<GUISkin>();
                return s_Skin;
            }
            set { s_Skin = value; }
        }

        public static bool Button(Rect position, string text) { return false; }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, string text) { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }
}
