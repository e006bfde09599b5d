// Stand-in for UnityEngine's Touch (the engine is not on this machine): one finger on the screen, as a caller
// gives it to Input.SetTouches.
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }
}
