// Stand-in for the vendor's GWallet plugin (wallet subscriptions): a subscription counts once a paid subscription
// receipt has been handed to Subscribe (only a test can make a store purchase pay); kept on this machine.
public static class GWallet
{
    private const string SubscriberFile = "gwallet_subscriber";

    public static void Subscribe(string ordersJson, string userId)
    {
        PluginFiles.WriteText(SubscriberFile, ordersJson);
        PluginCalls.Record("GWallet.Subscribe", ordersJson, userId);
    }

    public static bool IsSubscriber()
    {
        return !string.IsNullOrEmpty(PluginFiles.ReadText(SubscriberFile));
    }
}
