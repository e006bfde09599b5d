// Stand-in for UnityEngine's GUIText (the engine is not on this machine): holds its text; nothing is drawn.
namespace UnityEngine
{
    public class GUIText : Behaviour
    {
        public string text = "";
    }
}
