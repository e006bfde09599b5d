using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J22_StoreTests : GameTest
    {
        [Fact]
        public void StoreCardsSellGearForCoinsAndElementsForGems()
        {
            GameManager game = HomeScene.Enter();
            PlayerProfile profile = game.PlayerProfile;
            HomeScene.Home();
            HomeScene.OfferScreen();
            StoreUIController store = HomeScene.Store();
            HomeScene.Show(store.handCtrl);
            EngineHost.Run(2);
            int sc = profile.CurrentSoftCurrency, hc = profile.CurrentHardCurrency;

            StoreData helm = Buy("armor_helm_02");
            StoreData element = Buy("element_1");

            Assert.Equal(sc - helm.BuyCost.SoftCurrency, profile.CurrentSoftCurrency);
            Assert.Equal(hc - element.BuyCost.HardCurrency, profile.CurrentHardCurrency);
            Assert.NotNull(profile.PlayerInventory.GetItemInventory(game.ItemDatabase["armor_helm_02"]));
            Assert.Equal(element.Items[0].Count, profile.PlayerInventory.GetElementCount(1));
        }

        // A store card as the store's list fills it, its buy button wired as in the scene, tapped.
        static StoreData Buy(string id)
        {
            StoreData data = StoreDataManager.Instance.GetStoreData(id);
            StoreCardBoxController card = HomeScene.Add<StoreCardBoxController>(c =>
            {
                c._buyButton.scriptWithMethodToInvoke = c;
                c._buyButton.methodToInvoke = "Buy";
            });
            card.FillData(data);
            HomeScene.Tap(card._buyButton);
            return data;
        }
    }
}
