// Stand-in for the vendor's AInAppPurchase plugin (store billing): no store account is here, so billing answers
// unpaid: each purchase request is answered, on a later frame, with PurchaseFailed. Only a test's own call to
// PayNextPurchase makes the next request answer with a receipt instead. The store describes each product asked
// for, with one plain price.
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AInAppPurchase
{
    public static class AInAppPurchase
    {
        private static int _paidRequests;

        public static event EventHandler<ReceiptReceivedEventArgs> ReceiptReceived;
        public static event EventHandler<ReceiptReceivedEventArgs> PurchaseFailed;
        public static event EventHandler<ReceiptReceivedEventArgs> PurchaseCancelled;
        public static event EventHandler<StoreItemsReceivedEventArgs> StoreItemsReceived;

        /// <summary>The stand-in store takes requests (and answers them unpaid).</summary>
        public static bool IsBillingSupported
        {
            get { return true; }
        }

        public static bool IsSubscriptionSupported
        {
            get { return false; }
        }

        /// <summary>No store account is signed in.</summary>
        public static string UserID
        {
            get { return null; }
        }

        /// <summary>
        /// Test hook: the next purchase request is paid and answered with a receipt. Nothing in the game or the
        /// start calls it.
        /// </summary>
        public static void PayNextPurchase()
        {
            _paidRequests++;
        }

        public static void Init(InAppPurchaseProperties properties)
        {
            PluginCalls.Record("AInAppPurchase.Init");
        }

        public static void Destroy()
        {
        }

        /// <summary>On a later frame, one description a product asked for, all at one plain price.</summary>
        public static void QueryStoreItems(IList<string> skus)
        {
            PluginCalls.Record("AInAppPurchase.QueryStoreItems", skus.Count);
            List<ItemDescription> items = new List<ItemDescription>();
            foreach (string sku in skus)
            {
                ItemDescription d = new ItemDescription();
                d.SKU = sku; d.Title = sku; d.Description = sku; d.Price = "$0.99"; d.Type = ItemType.InAppPurchase;
                items.Add(d);
            }
            PluginDispatcher.Later(delegate
            {
                if (StoreItemsReceived != null)
                {
                    StoreItemsReceivedEventArgs e = new StoreItemsReceivedEventArgs();
                    e.Status = ResponseStatus.Success;
                    e.Items = items;
                    StoreItemsReceived(null, e);
                }
            });
        }

        /// <summary>Nothing was ever bought, so no owned item is reported.</summary>
        public static void QueryOwnedItems()
        {
        }

        public static void RequestPurchase(string sku)
        {
            RequestPurchase(sku, ItemType.InAppPurchase, null);
        }

        public static void RequestPurchase(string sku, ItemType type, string payload)
        {
            PluginCalls.Record("AInAppPurchase.RequestPurchase", sku, type);
            bool paid = _paidRequests > 0;
            if (paid)
                _paidRequests--;
            PluginDispatcher.Later(delegate
            {
                if (paid)
                {
                    Receipt receipt = new Receipt(sku, type);
                    if (ReceiptReceived != null)
                        ReceiptReceived(null, new ReceiptReceivedEventArgs(receipt));
                }
                else if (PurchaseFailed != null)
                {
                    PurchaseFailed(null, new ReceiptReceivedEventArgs(null));
                }
            });
        }
    }

    public class InAppPurchaseProperties
    {
        public bool MobileAppTrackingRevenueTracking;
    }

    [Flags]
    public enum ItemType
    {
        InAppPurchase = 1,
        Subscription = 2,
        ITEM_TYPE_INAPP = InAppPurchase
    }

    public enum ResponseStatus
    {
        Success
    }

    public class Receipt
    {
        public string SKU;
        public ItemType Type;
        /// <summary>The store's order record (JSON).</summary>
        public string Data;

        internal Receipt(string sku, ItemType type)
        {
            SKU = sku;
            Type = type;
            Data = "{\"productId\":\"" + sku + "\",\"purchaseState\":0}";
        }

        public void Confirm()
        {
            PluginCalls.Record("AInAppPurchase.Receipt.Confirm", SKU);
        }
    }

    public class ReceiptReceivedEventArgs : EventArgs
    {
        public Receipt Receipt;
        /// <summary>True when the answer comes from a query of owned items, not from a purchase request.</summary>
        public bool IsQueried;

        internal ReceiptReceivedEventArgs(Receipt receipt)
        {
            Receipt = receipt;
        }
    }

    public class StoreItemsReceivedEventArgs : EventArgs
    {
        public ResponseStatus Status;
        public IList<ItemDescription> Items;
    }

    public class ItemDescription
    {
        public string SKU;
        public string Title;
        public string Description;
        public string Price;
        public ItemType Type;
    }
}
