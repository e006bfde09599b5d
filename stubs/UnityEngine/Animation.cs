// Stand-in for UnityEngine's Animation (the engine is not on this machine): holds its clips' states by name and
// which are playing (see AnimationState); nothing is animated.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();
        private AnimationClip m_Clip;

        // The default clip; setting it adds its state when missing.
        public AnimationClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                if ((object)value != null && this[value.name] == null) AddClip(value, value.name);
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in m_States)
                {
                    if (s.name == name) return s;
                }
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in m_States)
                {
                    if (s.isPlaying) return true;
                }
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.isPlaying;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState old = this[newName];
            if (old != null) m_States.Remove(old);
            m_States.Add(new AnimationState(clip, newName));
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s == null ? null : s.m_Clip;
        }

        public void Play()
        {
            if ((object)m_Clip != null) Play(m_Clip.name);
        }

        // Plays the named state and stops the others; an unknown name plays nothing.
        public void Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return;
            foreach (AnimationState s in m_States)
            {
                if (s != state && s.m_Playing) s.Stop();
            }
            state.Play();
        }

        /// <summary>
        /// The fade length is ignored: the named state starts at once and the others stop at once,
        /// whereas Unity blends them over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        /// <summary>
        /// The queue mode and fade length are ignored: the named state plays at once and is
        /// returned itself, whereas Unity starts it after the current animations end and returns a
        /// new queued copy of the state.
        /// </summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            Play(animation);
            return this[animation];
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States) s.Stop();
        }

        public IEnumerator GetEnumerator()
        {
            return m_States.GetEnumerator();
        }
    }
}
