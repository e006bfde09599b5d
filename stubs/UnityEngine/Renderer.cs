// Stand-in for UnityEngine's Renderer (the engine is not on this machine): keeps its material and enabled state; nothing is drawn. Its one material is made on first use when none is set.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        private Material m_Material;

        public Material sharedMaterial
        {
            get
            {
                if ((object)m_Material == null) m_Material = new Material();
                return m_Material;
            }
        }

        public Material material
        {
            get { return sharedMaterial; }
            set { m_Material = value; }
        }

        public Material[] materials
        {
            get { return new Material[] { sharedMaterial }; }
        }
    }
}
