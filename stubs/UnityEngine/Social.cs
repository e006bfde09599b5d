// Stand-in for UnityEngine's Social (the engine is not on this machine): the game service is not reachable from
// here, so the player is never signed in: Authenticate, ReportProgress and ReportScore call back false, no
// achievement loads, no UI shows. A reported score is recorded in PluginCalls.Sent.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private sealed class Platform : ISocialPlatform, ILocalUser
        {
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                if (callback != null) callback(false);
            }
        }

        private sealed class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }

            public void ReportProgress(Action<bool> callback)
            {
                if (callback != null) callback(false);
            }
        }

        private static readonly Platform s_Platform = new Platform();

        public static ISocialPlatform Active
        {
            get { return s_Platform; }
        }

        public static ILocalUser localUser
        {
            get { return s_Platform; }
        }

        public static IAchievement CreateAchievement()
        {
            return new Achievement();
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (callback != null) callback(new IAchievement[0]);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            PluginCalls.Record("Social.ReportScore", score, board);
            if (callback != null) callback(false);
        }

        public static void ShowLeaderboardUI()
        {
        }
    }
}
