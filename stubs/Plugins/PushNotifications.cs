// Stand-in for the vendor's PushNotifications plugin (remote push registration): no push service is here; the
// device token is an id made once for this install and kept, and nothing is ever pushed.
public class PushNotifications
{
    private static readonly PushNotifications _instance = new PushNotifications();

    public static PushNotifications GetInstance()
    {
        return _instance;
    }

    public string GetDeviceToken()
    {
        return PluginFiles.StableId("push_token");
    }
}
