// Stand-in for UnityEngine's Behaviour (the engine is not on this machine): a component that can be enabled and
// disabled; switching it on an active GameObject calls OnEnable/OnDisable.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineHost.OnBehaviourEnabledChanged(this);
            }
        }
    }
}
