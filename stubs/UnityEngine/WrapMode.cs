// Stand-in for UnityEngine's WrapMode (the engine is not on this machine): how an animation behaves at its end.
namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2
    }
}
