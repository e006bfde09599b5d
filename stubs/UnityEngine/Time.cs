// Stand-in for UnityEngine's Time (the engine is not on this machine): a simulated clock that EngineHost advances
// by 1/30 s a frame; deltaTime and time follow timeScale, realtimeSinceStartup does not.
namespace UnityEngine
{
    public static class Time
    {
        internal const double FrameSeconds = 1.0 / 30.0;
        internal static double s_Time;
        internal static float s_DeltaTime;
        internal static double s_RealTime;
        static float s_TimeScale = 1f;

        public static float time
        {
            get { return (float)s_Time; }
        }

        public static float deltaTime
        {
            get { return s_DeltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_RealTime; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_DeltaTime = 0f;
            s_RealTime = 0;
            s_TimeScale = 1f;
        }

        internal static void Advance()
        {
            s_DeltaTime = (float)(FrameSeconds * s_TimeScale);
            s_Time += FrameSeconds * s_TimeScale;
            s_RealTime += FrameSeconds;
        }
    }
}
