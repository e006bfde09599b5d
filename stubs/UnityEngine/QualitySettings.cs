// Stand-in for UnityEngine's QualitySettings (the engine is not on this machine): plain values; nothing is rendered.
namespace UnityEngine
{
    public class QualitySettings : Object
    {
        public static int antiAliasing;
    }
}
