// Stand-in for UnityEngine's TouchPhase (the engine is not on this machine): the stage a touch is in.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3,
        Canceled = 4
    }
}
