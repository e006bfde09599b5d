// Stand-in for the vendor's AAds SessionM facade (achievement rewards service): the service is not here, so it
// reports itself unsupported and has no user info; logged actions are recorded.
namespace Zenmetor.Plugins.AAds
{
    public static class SessionMFacade
    {
        public static bool Initialized { get; private set; }

        public static bool Supported
        {
            get { return false; }
        }

        public static void Init()
        {
            Initialized = true;
        }

        public static void LogAction(string action)
        {
            PluginCalls.Record("SessionMFacade.LogAction", action);
        }

        public static void ShowAchievement()
        {
        }

        public static void LaunchPortal()
        {
        }

        public static SessionMUserInfo GetUserInfo()
        {
            return null;
        }
    }

    public class SessionMUserInfo
    {
        public int UnclaimedAchievementCount;
    }
}
