/*
 * Checks the store screen's list and three purchases. After the store shows, each entry of its
 * data list must be bound to the card at the same index of its scroll list. It then raises the
 * player to level 2 and buys a helmet, an element and an HP potion, each through its own new card.
 * Last it compares both currencies and the inventory with prices and counts read from that same
 * store data.
 */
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
            // The card and filter prefabs get a list item container and a button link before the
            // store is shown, so the list built in the next two frames comes from prefabs that
            // already carry them.
            StoreCardBoxController cardPrefab = HomeScene.Prefab<StoreCardBoxController>();
            cardPrefab.gameObject.AddComponent<UIListItemContainer>();
            store._storeItemPrefab = cardPrefab.gameObject;
            StoreFilterHandler filterPrefab = HomeScene.Prefab<StoreFilterHandler>();
            filterPrefab.gameObject.AddComponent<ButtonLink>();
            store._storeCategoryController._filterPrefab = filterPrefab.gameObject;
            HomeScene.Show(store.handCtrl);
            EngineHost.Run(2);
            for (int i = 0; i < store.StoreDataList.Count; i++)             // every card of the list is filled
                Assert.Same(store.StoreDataList[i], store._scrollList.GetItem(i).gameObject.GetComponent<StoreCardBoxController>().StoreData);
            profile.AddXP(100);                                             // level 2
            int sc = profile.CurrentSoftCurrency, hc = profile.CurrentHardCurrency;

            StoreData helm = Buy("armor_helm_02");
            StoreData element = Buy("element_1");
            Buy("potion_hp");

            // The potion's coin price is read at level 2, the level reached after the 100 XP
            // above; the helmet and potion are paid in soft currency and the element in hard
            // currency.
            Assert.Equal(sc - helm.BuyCost.SoftCurrency - PotionManager.Instance.GetHpPotionPrice(2), profile.CurrentSoftCurrency);
            Assert.Equal(hc - element.BuyCost.HardCurrency, profile.CurrentHardCurrency);
            Assert.NotNull(profile.PlayerInventory.GetItemInventory(game.ItemDatabase["armor_helm_02"]));
            Assert.Equal(element.Items[0].Count, profile.PlayerInventory.GetElementCount(1));
        }

        // A store card as the store's list fills it, its buy button wired as in the scene, tapped.
        static StoreData Buy(string id)
        {
            // Each call makes a fresh card, so the three purchases share no card state; the
            // returned data gives the caller the prices and the element count to check against.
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
