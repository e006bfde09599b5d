// Stand-in for UnityEngine's AudioSource (the engine is not on this machine): keeps its settings and whether it
// plays; nothing is heard. Clips here hold no sound, so a clip played once ends at once and a looping one plays
// until stopped.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public int priority = 128;
        private bool m_Playing;

        public bool isPlaying
        {
            get { return m_Playing && loop && (object)clip != null; }
        }

        public void Play()
        {
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
