using System;
using System.IO;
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
