// Stand-in for UnityEngine's AnimationState (the engine is not on this machine): one clip's playback state. Its time
// runs on the simulated clock (Time.time) at its speed; a Once/Default state stops itself past its end, a Loop
// state plays until stopped. Nothing is animated.
using System;

namespace UnityEngine
{
    // Serializable so that Instantiate copies an Animation's states with it.
    [Serializable]
    public class AnimationState : TrackedReference
    {
        internal AnimationClip m_Clip;
        internal bool m_Playing;
        private string m_Name;
        private float m_Speed = 1f;
        private float m_Time;
        private float m_ClockAtTime;

        public WrapMode wrapMode = WrapMode.Default;

        internal AnimationState(AnimationClip clip, string name)
        {
            m_Clip = clip;
            m_Name = name;
        }

        public string name
        {
            get { return m_Name; }
        }

        public float length
        {
            get { return (object)m_Clip == null ? 0f : m_Clip.length; }
        }

        public float speed
        {
            get { return m_Speed; }
            set
            {
                Rebase();
                m_Speed = value;
            }
        }

        public float time
        {
            get
            {
                Advance();
                return m_Time;
            }
            set
            {
                m_Time = value;
                m_ClockAtTime = Time.time;
            }
        }

        internal bool isPlaying
        {
            get
            {
                Advance();
                return m_Playing;
            }
        }

        internal void Play()
        {
            Advance();
            m_Playing = true;
            if (m_Speed < 0f && m_Time <= 0f) m_Time = length;
            else if (m_Speed >= 0f && m_Time >= length && wrapMode != WrapMode.Loop) m_Time = 0f;
            m_ClockAtTime = Time.time;
        }

        internal void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
        }

        // Moves the time to the clock's present, and ends a Once/Default state that ran past its end.
        private void Advance()
        {
            if (!m_Playing) return;
            Rebase();
            if (wrapMode == WrapMode.Loop) return;
            if ((m_Speed >= 0f && m_Time >= length) || (m_Speed < 0f && m_Time <= 0f)) Stop();
        }

        private void Rebase()
        {
            float now = Time.time;
            if (m_Playing) m_Time += (now - m_ClockAtTime) * m_Speed;
            m_ClockAtTime = now;
        }
    }
}
