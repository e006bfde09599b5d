// Stand-in for the vendor's ICInAppPurchase plugin (the older in-app purchase interface): purchases are turned on
// and go through AInAppPurchase, which answers unpaid; Init is recorded.
public class ICInAppPurchase
{
    public enum TRANSACTION_STATE
    {
        SUCCESS,
        CANCELLED,
        FAILED
    }

    private static readonly ICInAppPurchase _instance = new ICInAppPurchase();

    public static ICInAppPurchase GetInstance()
    {
        return _instance;
    }

    public void Init(string[] productIds)
    {
        PluginCalls.Record("ICInAppPurchase.Init", productIds.Length);
    }

    public bool IsTurnedOn()
    {
        return true;
    }
}

public class CInAppPurchaseProduct
{
    private string _productIdentifier;

    public string GetProductIdentifier()
    {
        return _productIdentifier;
    }
}
