using System;
using System.Threading;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Frames for the jobs that talk to the server stand-in (GameServer, started and stopped by each test):
    /// a WWW's answer comes in on a background thread, so each frame also leaves the network a moment.</summary>
    public static class Http
    {
        /// <summary>Runs frames until the condition holds, at most maxFrames (about 5 ms of wall clock each).</summary>
        public static void RunUntil(Func<bool> done, int maxFrames = 900)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                EngineHost.RunFrame();
                Thread.Sleep(5);
            }
        }
    }
}
