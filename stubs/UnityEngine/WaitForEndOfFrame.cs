// Stand-in for UnityEngine's WaitForEndOfFrame (the engine is not on this machine): a coroutine that yields it
// resumes at the end of the current frame, after every LateUpdate.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
