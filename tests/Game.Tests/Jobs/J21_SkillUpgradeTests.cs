/*
 * Drives the skill upgrade screen through one coin purchase. It builds the screen from three skill
 * databases and four item slots per route, then runs frames so the screen can lay out. It taps the
 * first damage item and then the coin upgrade button. The expected price is worked out as a
 * running sale would scale it, so the test holds whether or not the coin upgrade sale is active at
 * run time. It then checks the coin drop, the skill level, the upgrade count and the item's new
 * state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J21_SkillUpgradeTests : GameTest
    {
        [Fact]
        public void BuyingTheNextDashDamageUpgradeWithCoinsRaisesItsLevel()
        {
            GameManager game = HomeScene.Enter();
            PlayerProfile profile = game.PlayerProfile;
            HomeScene.Home();
            SkillUpgradeController screen = HomeScene.Add<SkillUpgradeController>(s =>
            {
                // One database is loaded per skill, in the order Dash, Defense, Charge, by
                // appending the name to a shared asset prefix; the first damage item is then
                // expected to carry dash_damage.
                s._skillUpgradeDataBase = new[] { "Dash", "Defense", "Charge" }.Select(n =>
                    (SkillUpgradeDataBase)EngineHost.LoadAsset(typeof(SkillUpgradeDataBase), "SkillUpgradeDataBase_" + n)).ToArray();
                s._itemDamageControllers = Items(s, "damage");
                s._itemRageControllers = Items(s, "rage");
                s._itemSpecialControllers = Items(s, "special");
            });
            HomeScene.Show(screen.handCtrl);
            EngineHost.Run(6);

            SkillUpgradeItemController first = screen._itemDamageControllers[0];
            Assert.Equal("dash_damage", first.Data._attributeId);
            Assert.Equal(SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_READY_TO_UPGRADE, first.State);
            PromotionData sale = PromotionManager.Instance.getPromotionData(PromotionManager.UPGRADE_SKILL_SC);
            // With no sale running the price stays at the item's base cost, for example 100; with
            // a sale in time it is whatever scaleInt returns for 100.
            int price = sale.isInTime() ? sale.scaleInt(first.Data._costSc) : first.Data._costSc;
            int sc = profile.CurrentSoftCurrency;

            HomeScene.Tap(first._touchButton);
            EngineHost.Run(6);
            HomeScene.Tap(screen._upgradeButtonSc);
            EngineHost.Run(6);

            Assert.Equal(sc - price, profile.CurrentSoftCurrency);
            Assert.Equal(1, profile.GetSkillUpgradLevel("dash_damage"));
            Assert.Equal(1, profile.UpgradeSkillTimes);
            Assert.Equal(SkillUpgradeItemController.SKILL_UPGRADE_ITEM_STATE.STATE_UPGRADED, first.State);
        }

        /// <summary>
        /// Builds four slots as children of the screen, named by route plus index (damage0 to
        /// damage3), each holding an item controller passed through HomeScene.Fill with 1.
        /// </summary>
        static SkillUpgradeItemController[] Items(SkillUpgradeController screen, string route)
        {
            SkillUpgradeItemController[] items = new SkillUpgradeItemController[4];
            for (int i = 0; i < items.Length; i++)
            {
                GameObject go = new GameObject(route + i);
                go.transform.parent = screen.transform;
                items[i] = go.AddComponent<SkillUpgradeItemController>();
                HomeScene.Fill(items[i], 1);
            }
            return items;
        }
    }
}
