// Stand-in for UnityEngine's ParticleSystem (the engine is not on this machine): keeps its settings and playback
// state on the simulated clock; no particle exists. It is alive while playing, until its duration has passed when
// it does not loop.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool loop = true;
        public float duration = 5f;
        public bool enableEmission = true;
        private bool m_Playing;
        private float m_Time;
        private float m_ClockAtTime;

        public float time
        {
            get { return m_Playing ? m_Time + Time.time - m_ClockAtTime : m_Time; }
            set { m_Time = value; m_ClockAtTime = Time.time; }
        }

        public void Play()
        {
            if (m_Playing) return;
            m_Playing = true;
            m_ClockAtTime = Time.time;
        }

        public void Pause()
        {
            m_Time = time;
            m_Playing = false;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
        }

        public void Clear()
        {
        }

        public bool IsAlive()
        {
            if (!m_Playing) return false;
            if (!loop && time >= duration) Stop();
            return m_Playing;
        }
    }
}
