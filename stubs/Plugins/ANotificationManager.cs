// Stand-in for the vendor's ANotificationManager plugin (Android local notifications): nothing is shown; the
// on/off setting and the clear requests are recorded.
public static class ANotificationManager
{
    public static void Init()
    {
        PluginCalls.Record("ANotificationManager.Init");
    }

    public static void SetEnabled(bool enabled)
    {
        PluginCalls.Record("ANotificationManager.SetEnabled", enabled);
    }

    public static void ClearActiveNotifications()
    {
        PluginCalls.Record("ANotificationManager.ClearActiveNotifications");
    }

    public static void ClearScheduledNotifications()
    {
        PluginCalls.Record("ANotificationManager.ClearScheduledNotifications");
    }
}
