// Stand-in for the vendor's AJavaTools plugin (Android device info, build properties, alerts, launch counts and the
// copy's signature check); no Android package runs on this machine.
using UnityEngine;

public static class AJavaTools
{
    private const string RunCountFile = "ajavatools_runcount";

    /// <summary>Counts this launch, as the plugin does when the game starts.</summary>
    public static void Init()
    {
        PluginFiles.WriteInt(RunCountFile, PluginFiles.ReadInt(RunCountFile) + 1);
    }

    public static class Util
    {
        /// <summary>
        /// The copy's signature check. This machine holds no signed package, so the check fails and, as a failed
        /// check does, closes the game. Nothing turns it off.
        /// </summary>
        public static void VerifySignature()
        {
            Debug.LogError("AJavaTools: signature check failed: no signed package on this machine; quitting.");
            Application.Quit();
        }

        public static bool IsFirstLaunch()
        {
            return PluginFiles.ReadInt(RunCountFile) <= 1;
        }

        public static int GetRunCountThisVersion()
        {
            return PluginFiles.ReadInt(RunCountFile);
        }

        public static void LogEventOBB()
        {
            PluginCalls.Record("AJavaTools.Util.LogEventOBB");
        }

        public static void LogEventDataRestored()
        {
            PluginCalls.Record("AJavaTools.Util.LogEventDataRestored");
        }

        /// <summary>The app closes; starting it again is the device's part, which the host does not play.</summary>
        public static void RelaunchGame()
        {
            PluginCalls.Record("AJavaTools.Util.RelaunchGame");
            Application.Quit();
        }
    }

    public static class DeviceInfo
    {
        public static bool IsDeviceRooted()
        {
            return false;
        }
    }

    public static class GameInfo
    {
        /// <summary>The app's files folder: the player's persistent data folder here.</summary>
        public static string GetFilesPath()
        {
            return Application.persistentDataPath;
        }

        public static string GetVersionName()
        {
            return PluginBuild.Version;
        }
    }

    /// <summary>The build properties packed with the app: a Google Play build, default locale, no keys.</summary>
    public static class Properties
    {
        public static string GetBuildType()
        {
            return "google";
        }

        public static bool IsBuildTStore()
        {
            return false;
        }

        public static string GetBuildLocale()
        {
            return "default";
        }

        public static string GetBuildTag()
        {
            return string.Empty;
        }

        public static string GetFlurryKey()
        {
            return string.Empty;
        }

        /// <summary>No extra properties are packed, so every key gives its default.</summary>
        public static string GetProperty(string key, string defaultValue)
        {
            return defaultValue;
        }
    }

    /// <summary>Native dialogs: nothing is shown and nobody answers, so no callback is sent.</summary>
    public static class UI
    {
        public static void ShowAlert(string gameObjectName, string callbackMethod, string title, string message,
                                     string positiveButton, string negativeButton, string neutralButton)
        {
            PluginCalls.Record("AJavaTools.UI.ShowAlert", gameObjectName, callbackMethod, title, message);
        }

        public static void ShowExitPrompt(string gameObjectName, string callbackMethod)
        {
            PluginCalls.Record("AJavaTools.UI.ShowExitPrompt", gameObjectName, callbackMethod);
        }
    }
}
