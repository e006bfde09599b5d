// Stand-in for UnityEngine's Shader (the engine is not on this machine): a shader asset; nothing is drawn, the global LOD is a plain value.
namespace UnityEngine
{
    public class Shader : Object
    {
        public static int globalMaximumLOD = int.MaxValue;
    }
}
