// Stand-in for UnityEngine's Material (the engine is not on this machine): keeps the textures set on it by name;
// the other shader values are not kept, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public int renderQueue = 2000;

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return m_Textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            m_Textures[propertyName] = texture;
        }

        public void SetFloat(string propertyName, float value)
        {
        }

        public void SetVector(string propertyName, Vector4 vector)
        {
        }
    }
}
