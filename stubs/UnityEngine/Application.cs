// Stand-in for UnityEngine's Application (the engine is not on this machine): level loading through EngineHost
// (a loaded scene is empty: scenes are not written), Quit ending the frame loop, the data folders, the log
// callback, OpenURL recorded in EngineHost.OpenedUrls, the reachability a caller may set, and the machine's language
// (CultureInfo.CurrentUICulture's).
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback s_LogCallback;

        public static string loadedLevelName
        {
            get { return EngineHost.s_LoadedLevelName; }
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return EngineHost.QueueLevelLoad(levelName, false);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            return EngineHost.QueueLevelLoad(levelName, true);
        }

        public static void Quit()
        {
            EngineHost.RequestQuit();
        }

        public static string persistentDataPath
        {
            get { return Folder(EngineHost.PersistentDataPath); }
        }

        public static string dataPath
        {
            get { return EngineHost.DataPath; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(EngineHost.DataPath, "StreamingAssets"); }
        }

        public static string temporaryCachePath
        {
            get { return Folder(Path.Combine(EngineHost.PersistentDataPath, "Cache")); }
        }

        // The engine's folders exist whenever a script asks for them.
        static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (!culture.IsNeutralCulture) culture = culture.Parent;
                SystemLanguage language;
                return Enum.TryParse(culture.EnglishName, out language) ? language : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Settable here so a caller can choose the reachability; Unity's property is read-only and
        /// reports the device's connection. ResetState puts it back to the local-network value.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// No browser or other app is opened, unlike Unity; the URL is only added to
        /// EngineHost.OpenedUrls and logged.
        /// </summary>
        public static void OpenURL(string url)
        {
            EngineHost.OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            s_LogCallback = handler;
        }

        internal static void ResetState()
        {
            s_LogCallback = null;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
        }

        internal static void WriteLog(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.Out.WriteLine(prefix + text);
            LogCallback cb = s_LogCallback;
            if (cb != null)
            {
                string stack = message is Exception ? ((Exception)message).StackTrace ?? "" : "";
                try
                {
                    cb(text, stack, type);
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine("Exception: " + e);
                }
            }
        }
    }
}
