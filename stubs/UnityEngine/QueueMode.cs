// Stand-in for UnityEngine's QueueMode (the engine is not on this machine): when a queued animation starts.
namespace UnityEngine
{
    public enum QueueMode
    {
        PlayNow = 2
    }
}
