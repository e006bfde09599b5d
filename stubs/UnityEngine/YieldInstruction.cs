// Stand-in for UnityEngine's YieldInstruction (the engine is not on this machine): the base of the values a
// coroutine yields to wait (WaitForSeconds, WaitForEndOfFrame, Coroutine, AsyncOperation).
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
