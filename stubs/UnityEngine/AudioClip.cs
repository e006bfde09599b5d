// Stand-in for UnityEngine's AudioClip (the engine is not on this machine): an asset type; nothing is decoded or
// heard. A clip from a WWW is ready once that download has ended without error.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal WWW m_Source;

        public bool isReadyToPlay
        {
            get { return m_Source == null || (m_Source.isDone && m_Source.error == null); }
        }
    }
}
