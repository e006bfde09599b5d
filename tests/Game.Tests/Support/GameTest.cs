using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and src's singletons are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test gets a fresh engine, PlayerPrefs and persistentDataPath in a new temporary folder,
    /// and the data assets of the repository's data/ folder.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string PersistentDir;

        protected GameTest()
        {
            PersistentDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(PersistentDir);
            EngineHost.PersistentDataPath = PersistentDir;
            EngineHost.DataPath = RepoPath("data");
            EngineHost.Reset();
            PluginCalls.Sent.Clear();
            ForgetPluginHandlers();
            typeof(Zenmetor.Plugins.AInAppPurchase.AInAppPurchase).GetField("_paidRequests", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
            UnityEngine.Random.seed = 1;
            UIManager._padCtrlEnabled = false;
        }

        // The plugins' events are static and outlive a test's scene: the handlers of destroyed scripts go.
        static void ForgetPluginHandlers()
        {
            foreach (Type type in typeof(PluginCalls).Assembly.GetTypes())
            {
                if (type.Namespace == "UnityEngine" || type.ContainsGenericParameters) continue;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral)
                        field.SetValue(null, null);
            }
        }

        public virtual void Dispose()
        {
            EngineHost.Reset();
            try { Directory.Delete(PersistentDir, true); } catch (IOException) { }
        }

        public static string RepoPath(string relative)
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir))
                    if (Directory.Exists(Path.Combine(dir, "data")) && Directory.Exists(Path.Combine(dir, "src")))
                        return Path.Combine(dir, relative);
            }
            throw new DirectoryNotFoundException("data/ not found");
        }
    }
}
