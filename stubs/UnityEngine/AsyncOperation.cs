// Stand-in for UnityEngine's AsyncOperation (the engine is not on this machine): the handle of an asynchronous
// level load; isDone and progress turn true and 1 once the host has loaded the level. Coroutines can yield it.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            get { return m_IsDone ? 1f : 0f; }
        }
    }
}
