/*
 * Plays a stage to failure with a new player who wears no armor. The test gives up at the
 * resurrection window, confirms, and follows the failure popup to the store. Once the HOME scene
 * has loaded and its screens are added, the store opens a recommendation popup whose right button
 * calls BuyAndEquipLevelRecommendArmor. Tapping that button must equip the recommended helm and
 * charge its soft currency price.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J46_RecommendationTests : GameTest
    {
        [Fact]
        public void AfterAFailedStageTheStoreOffersTheStagesArmorForTheWeakestSlotAndBuysAndEquipsIt()
        {
            // data/LevelRecommendDataBase.json asks for armor worth 15 on floor 1; a new player wears none.
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal", p => { HomeScene.Popups(); HomeScene.ItemArt(); });
            PlayerWarrior player = combat.PlayerController;
            // Taking damage equal to full HitPoint and then forcing the die state starts the
            // resurrection flow.
            player.ReduceHp(player.HitPoint, "Skeleton_01", false, EW_HIT_DOT_TYPE_SET.UNVALID);
            player.SetNextState(EW_STATE_LIST.STATE_DIE);
            CombatScene.RunUntil(() => combat._resureWindow.IsShowing());
            // Button1 gives up, and the popup's left button confirms.
            HomeScene.Tap(combat._resureWindow._button1);          // give up, then Yes
            GeneralPopupControl popup = (GeneralPopupControl)Object.FindObjectOfType(typeof(GeneralPopupControl));
            HomeScene.Tap(popup._leftButton);
            // The test waits until the popup has switched its action to BackToStore, because
            // tapping earlier would run a different action.
            CombatScene.RunUntil(() => popup._actionButton.methodToInvoke == "BackToStore");
            HomeScene.Tap(popup._actionButton);                   // the failure popup's OK: to the store
            // The load counts as finished only when the HOME scene is the loaded level and the
            // scene manager is no longer loading.
            CombatScene.RunUntil(() => Application.loadedLevelName == HomeScene.Scene && !GameManager.Instance._sceneManager.IsLoadingScene());

            // The HOME scene's screens: the store opens and makes its suggestion.
            HomeScene.MenuPlayer();
            // The HOME screens are added in this order before Home(), so the store has everything
            // it reaches for when it opens.
            HomeScene.OfferScreen();
            HomeScene.Add<GangnamPopupController>();
            HomeScene.Add<StoreUIController>(s =>
            {
                // The store's category list is loaded as an asset, and its back button gets a
                // ButtonLink.
                s._storeCategoryDataList = (StoreCategoryDataList)EngineHost.LoadAsset(typeof(StoreCategoryDataList), "StoreCategoryDataList");
                s._buttonBack.gameObject.AddComponent<ButtonLink>();
            });
            HomeScene.Home();
            EngineHost.Run(3);
            LevelRecommendPopupController offer = (LevelRecommendPopupController)Object.FindObjectOfType(typeof(LevelRecommendPopupController));
            Assert.Equal("BuyAndEquipLevelRecommendArmor", offer._rightButton.methodToInvoke);

            PlayerProfile profile = GameManager.Instance.PlayerProfile;
            // The helm's store data gives the soft currency price that the final assertion
            // subtracts.
            StoreData helm = StoreDataManager.Instance.GetStoreData("armor_helm_01");
            // The balance is read just before the tap, so the difference reflects only this
            // purchase.
            int sc = profile.CurrentSoftCurrency;
            HomeScene.Tap(offer._rightButton);

            // The bought helm is found through the inventory, and it must come out marked as
            // equipped.
            ItemInventory bought = profile.PlayerInventory.GetItemInventory(GameManager.Instance.ItemDatabase["armor_helm_01"]);
            Assert.True(bought.ItemInfo.IsEquiped);
            Assert.Equal(sc - helm.BuyCost.SoftCurrency, profile.CurrentSoftCurrency);
        }
    }
}
