// Stand-in for the vendor's GWalletHelper (the Unity side of the GWallet currency wallet): the hard-currency
// balance is kept for real on this machine (a file under Application.persistentDataPath); soft-currency
// movements and wallet notices are recorded. No wallet server is here, so there are no purchase recommendations.
using UnityEngine;

public class GWalletHelper : MonoBehaviour
{
    internal const string BalanceFile = "gwallet_balance";

    /// <summary>None: no wallet server is here to recommend purchases.</summary>
    public static readonly GWalletRecommendation[] combined_recommendations = new GWalletRecommendation[0];

    /// <summary>The hard-currency balance held in the wallet.</summary>
    public static int LocalHardCurrency
    {
        get { return PluginFiles.ReadInt(BalanceFile); }
        set { PluginFiles.WriteInt(BalanceFile, value); }
    }

    public static void Init(GameObject callbackObject)
    {
        PluginCalls.Record("GWalletHelper.Init", callbackObject != null ? callbackObject.name : null);
    }

    public static bool IsDeviceSupported()
    {
        return true;
    }

    /// <summary>The wallet's own screens are never shown here.</summary>
    public static bool IsGWalletDisplayActive()
    {
        return false;
    }

    public static bool IsIAPRecommendationAvailable()
    {
        return false;
    }

    public static void ShowNotification(string placement)
    {
        PluginCalls.Record("GWalletHelper.ShowNotification", placement);
    }

    public static void AddCurrency(int amount, string type, string description)
    {
        LocalHardCurrency = LocalHardCurrency + amount;
        PluginCalls.Record("GWalletHelper.AddCurrency", amount, type, description);
    }

    /// <summary>A debit larger than the balance is refused, as the wallet refuses it.</summary>
    public static void SubtractCurrency(int amount, string type, string description)
    {
        int balance = LocalHardCurrency;
        if (amount > balance)
        {
            Debug.Log("GWalletHelper: debit of " + amount + " refused, balance is " + balance);
            return;
        }
        LocalHardCurrency = balance - amount;
        PluginCalls.Record("GWalletHelper.SubtractCurrency", amount, type, description);
    }

    public static void AddSoftCurrency(int amount, string type, string description)
    {
        PluginCalls.Record("GWalletHelper.AddSoftCurrency", amount, type, description);
    }

    public static void SubtractSoftCurrency(int amount, string type, string description)
    {
        PluginCalls.Record("GWalletHelper.SubtractSoftCurrency", amount, type, description);
    }
}

/// <summary>A purchase the wallet server recommends: a subscription plan or an in-app item.</summary>
public class GWalletRecommendation
{
    public bool isSubscription;
    public GWalletSubscriptionPlan sub;
    public GWalletIapItem iap;
}

public class GWalletSubscriptionPlan
{
    public string m_planName;
    public string m_storeSkuCode;
}

public class GWalletIapItem
{
    public string m_itemName;
    public string m_storeSkuCode;
    public string m_displayUrl;
    public string m_currencyType;
    public string m_currencyValue;
}
