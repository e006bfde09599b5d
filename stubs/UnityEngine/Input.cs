// Stand-in for UnityEngine's Input (the engine is not on this machine): no device is attached, so no key, button
// or axis is ever pressed and the mouse stays at the origin; touches are those a caller gives with SetTouches
// (none by default).
namespace UnityEngine
{
    public sealed class Input
    {
        private static Touch[] s_Touches = new Touch[0];

        // The stand-in's own entry: the touches the following frames report, until set again.
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches = touches ?? new Touch[0];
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

        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetButton(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }
}
