// Stand-in for UnityEngine's Input (the engine is not on this machine): no device is attached, so no button or
// axis is ever pressed and the mouse stays at the origin; touches are those a caller gives with SetTouches
// (none by default), and the only key is one a caller presses with PressKey (down, held and up in the next frame).
// The one device a caller may attach is a gamepad (ConnectJoystick): Input then reports its name, the axes set
// with SetAxis, and its buttons (KeyCode.JoystickButton0 and on) pressed with PressKey.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Input
    {
        private static Touch[] s_Touches = new Touch[0];
        private static KeyCode? s_Key;
        private static string s_Joystick;
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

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

        // The stand-in's own entry: plugs in a pad of this name, its stick centred; null unplugs it.
        public static void ConnectJoystick(string name)
        {
            s_Joystick = name;
            s_Axes.Clear();
        }

        // The stand-in's own entry: the value the connected pad's axis reports from now on (0 when centred).
        public static void SetAxis(string axisName, float value)
        {
            s_Axes[axisName] = value;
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

        public static bool GetKey(KeyCode key) { return Pressed(key); }
        public static bool GetKeyDown(KeyCode key) { return Pressed(key); }
        public static bool GetKeyUp(KeyCode key) { return Pressed(key); }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetButton(string buttonName) { return false; }
        public static string[] GetJoystickNames() { return s_Joystick == null ? new string[0] : new[] { s_Joystick }; }

        public static float GetAxis(string axisName)
        {
            float value;
            return s_Joystick != null && s_Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        // A pad's buttons are down only while a pad is connected.
        private static bool Pressed(KeyCode key)
        {
            return s_Key == key && (key < KeyCode.JoystickButton0 || s_Joystick != null);
        }
    }
}
