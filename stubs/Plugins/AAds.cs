// Stand-in for the vendor's AAds plugin (banner, offer-wall and interstitial ad networks): ads never show here, so
// no ad callback is ever sent; calls are recorded.
public static class AAds
{
    public static void Init()
    {
        PluginCalls.Record("AAds.Init");
    }

    public static class Amazon
    {
        public static void Init(string size)
        {
            PluginCalls.Record("AAds.Amazon.Init", size);
        }

        public static void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public static void Show(int x, int y, int gravity)
        {
            PluginCalls.Record("AAds.Amazon.Show");
        }

        public static void Hide()
        {
        }
    }

    public static class ChartBoost
    {
        public static void Init()
        {
            PluginCalls.Record("AAds.ChartBoost.Init");
        }
    }

    public static class Custom
    {
        public static void Init(string placement, string gameObjectName, string offImage, string onImage = null)
        {
            PluginCalls.Record("AAds.Custom.Init", placement);
        }

        public static void Hide(string placement)
        {
        }

        public static void HideAll()
        {
        }
    }

    public static class PlayHaven
    {
        public static void Init(string gameObjectName)
        {
            PluginCalls.Record("AAds.PlayHaven.Init", gameObjectName);
        }

        public static void ReportResolution(string productId, int resolution, string action)
        {
            PluginCalls.Record("AAds.PlayHaven.ReportResolution", productId, resolution, action);
        }
    }

    /// <summary>The offer wall never opens, so no points are earned and no points callback is sent.</summary>
    public static class Tapjoy
    {
        public static void Init(string gameObjectName, string bannerSize)
        {
            PluginCalls.Record("AAds.Tapjoy.Init", gameObjectName);
        }

        public static void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public static void GetPoints()
        {
        }

        public static void ClearPoints()
        {
        }

        public static void Launch(bool showVideo)
        {
            PluginCalls.Record("AAds.Tapjoy.Launch");
        }

        public static void ShowFullScreenAd()
        {
            PluginCalls.Record("AAds.Tapjoy.ShowFullScreenAd");
        }

        public static void ActionComplete(string actionId)
        {
            PluginCalls.Record("AAds.Tapjoy.ActionComplete", actionId);
        }
    }
}
