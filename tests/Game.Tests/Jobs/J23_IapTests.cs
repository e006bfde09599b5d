/*
 * Buys a gem pack twice through one store card. The store's first answer is unpaid, so hard
 * currency must stay the same and the purchase flag must be cleared. The second tap follows
 * PayNextPurchase and must add the pack's gem count and record a receipt confirmation for its
 * product.
 */
using UnityEngine;
using Xunit;
using Zenmetor.Plugins.AInAppPurchase;

namespace Game.Tests
{
    public class J23_IapTests : GameTest
    {
        [Fact]
        public void AGemPackPaysOutOnlyWhenTheStorePurchaseIsPaid()
        {
            GameManager game = HomeScene.Enter();
            PlayerProfile profile = game.PlayerProfile;
            HomeScene.Home();
            HomeScene.OfferScreen();
            StoreUIController store = HomeScene.Store();
            HomeScene.Show(store.handCtrl);
            StoreData pack = StoreDataManager.Instance.GetStoreData("iap_hc_2");
            StoreCardBoxController card = HomeScene.Add<StoreCardBoxController>(c =>
            {
                c._buyButton.scriptWithMethodToInvoke = c;
                c._buyButton.methodToInvoke = "Buy";
            });
            card.FillData(pack);
            EngineHost.Run(2);
            int hc = profile.CurrentHardCurrency;

            // The store answers unpaid: nothing is credited.
            HomeScene.Tap(card._buyButton);
            EngineHost.Run(3);
            Assert.Equal(hc, profile.CurrentHardCurrency);
            // This is checked before the second tap, which starts a new purchase on the same card.
            Assert.False(IAPManager.Instance._isPurchaseTransactionning);

            AInAppPurchase.PayNextPurchase();
            HomeScene.Tap(card._buyButton);
            EngineHost.Run(3);
            Assert.Equal(hc + pack.IapCost._hcCount, profile.CurrentHardCurrency);
            Assert.Contains("AInAppPurchase.Receipt.Confirm(com.zenmetor.ewarriors2.hc_20)", PluginCalls.Sent);
        }
    }
}
