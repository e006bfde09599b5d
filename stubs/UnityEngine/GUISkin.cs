// Stand-in for UnityEngine's GUISkin (the engine is not on this machine): shared styles by name, kept as set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUISkin : ScriptableObject
    {
        private readonly Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>();

        public GUIStyle box = new GUIStyle();

        public GUIStyle GetStyle(string styleName)
        {
            if (styleName == "box") return box;
            GUIStyle s;
            if (!m_Styles.TryGetValue(styleName, out s))
            {
                s = new GUIStyle();
                m_Styles[styleName] = s;
            }
            return s;
        }
    }
}
