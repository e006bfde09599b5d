// Stand-in for UnityEngine's SendMessageOptions (the engine is not on this machine): whether SendMessage reports
// an error when no component has the method.
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
