// Stand-in for the vendor's AAds Advertising facade (interstitials, more-games and free-credits offer walls):
// nothing shows here; calls are recorded.
namespace Zenmetor.Plugins.AAds
{
    public static class Advertising
    {
        public static void ShowInterstitial(string placement)
        {
            PluginCalls.Record("Advertising.ShowInterstitial", placement);
        }

        public static void LaunchGetMoreGames()
        {
            PluginCalls.Record("Advertising.LaunchGetMoreGames");
        }

        public static void LaunchGetFreeCredits()
        {
            PluginCalls.Record("Advertising.LaunchGetFreeCredits");
        }
    }
}
