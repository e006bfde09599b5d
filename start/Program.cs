using System;
using System.IO;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The Unity player's part: the data and save folders, the enter-point scene, then frames until the game
    /// quits or the frame count (first argument, default 300) runs out. A second argument names the save folder.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = 300;
            if (args.Length > 0 && !int.TryParse(args[0], out frames))
            {
                Console.Error.WriteLine("usage: dotnet run --project start [frames] [save folder]");
                return 2;
            }

            string data = FindDataFolder();
            if (data == null)
            {
                Console.Error.WriteLine("data/ not found beside the program or the current folder");
                return 1;
            }
            EngineHost.DataPath = data;
            EngineHost.PersistentDataPath = args.Length > 1 ? args[1]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-start");
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            EngineHost.Reset();

            Debug.Log("start: data " + EngineHost.DataPath + ", saves " + EngineHost.PersistentDataPath);
            EnterPointScene.Create();
            int run = EngineHost.Run(frames);
            Debug.Log("start: " + run + " frame(s) run" + (EngineHost.QuitRequested ? ", the game quit" : ""));
            return 0;
        }

        // data/ of the repository: looked for upwards from the program's folder, then from the current folder.
        static string FindDataFolder()
        {
            foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir))
                {
                    if (Directory.Exists(Path.Combine(dir, "data")) && Directory.Exists(Path.Combine(dir, "src")))
                    {
                        return Path.Combine(dir, "data");
                    }
                }
            }
            return null;
        }
    }
}
