// Stand-in for UnityEngine's Input (the engine is not on this machine): no device is attached, so no button or
// axis is ever pressed and the mouse stays at the origin; touches are those a caller gives with SetTouches
// (none by default), and the only key is one a caller presses with PressKey (down, held and up in the next frame).
namespace UnityEngine
{
    public sealed class Input
    {
        private static Touch[] s_Touches = new Touch[0];
        private static KeyCode? s_Key;

        // The stand-in's own entry: the touches the following frames report, until set again.
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches = touches ?? new Touch[0];
        }

        // The stand-in's own entry: the key GetKeyDown/GetKey/GetKeyUp report during the next frame only.
        public static void PressKey(KeyCode key)
        {
            s_Key = key;
        }

        // Called by EngineHost at the end of each frame.
        internal static void EndFrame()
        {
            s_Key = null;
        }

        public static Touch[] touches
        {
            get { return (Touch[])s_Touches.Clone(); }
        }

        public static int touchCount
        {
            get { return s_Touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static bool GetKey(KeyCode key) { return s_Key == key; }
        public static bool GetKeyDown(KeyCode key) { return s_Key == key; }
        public static bool GetKeyUp(KeyCode key) { return s_Key == key; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetButton(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }
}
