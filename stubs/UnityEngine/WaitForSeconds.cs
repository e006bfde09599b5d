// Stand-in for UnityEngine's WaitForSeconds (the engine is not on this machine): a coroutine that yields it
// resumes once that many seconds of the simulated, time-scaled clock have passed.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }
}
