// Stand-in for UnityEngine's TextAnchor (the engine is not on this machine): where text sits in its box.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleCenter = 4
    }
}
