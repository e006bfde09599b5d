// Stand-in for UnityEngine's SystemInfo (the engine is not on this machine): fixed values of a plain two-core device.
namespace UnityEngine
{
    public class SystemInfo
    {
        public static int processorCount { get { return 2; } }
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
        public static string operatingSystem { get { return "Stand-in OS 1.0"; } }
    }
}
