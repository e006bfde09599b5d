// Stand-in for UnityEngine's RenderSettings (the engine is not on this machine): the scene's render settings as plain values; nothing is rendered.
namespace UnityEngine
{
    public class RenderSettings : Object
    {
        public static bool fog;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Material skybox;
    }
}
