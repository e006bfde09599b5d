// Stand-in for the Tapjoy SDK's classes (offer wall, points, video ads): the offer wall never opens here, so no
// points are earned and no video ad state changes; calls are recorded.
public static class Tapjoy
{
    public delegate void VideoAdStateChangedHandler();

    public static event VideoAdStateChangedHandler onVideoAdStateChanged;

    public static void Initialize(string appKey, string secretKey, bool showVideo)
    {
        PluginCalls.Record("Tapjoy.Initialize");
    }

    public static uint GetPoints()
    {
        return 0;
    }

    public static void OpenOfferwall()
    {
        PluginCalls.Record("Tapjoy.OpenOfferwall");
    }
}

public static class TapjoyPlugin
{
    public static void ActionComplete(string actionId)
    {
        PluginCalls.Record("TapjoyPlugin.ActionComplete", actionId);
    }
}
