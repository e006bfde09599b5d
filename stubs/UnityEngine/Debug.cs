// Stand-in for UnityEngine's Debug (the engine is not on this machine): log lines go to standard output and to
// the callback registered with Application.RegisterLogCallback. This stands for a release player: not a debug build.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Application.WriteLog(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Application.WriteLog(LogType.Warning, message);
        }

        public static void LogWarning(object message, Object context)
        {
            Application.WriteLog(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Application.WriteLog(LogType.Error, message);
        }

        internal static void LogException(Exception exception)
        {
            Application.WriteLog(LogType.Exception, exception);
        }
    }
}
