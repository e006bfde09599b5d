using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Forge prices and element upgrades: the price row of a piece of gear follows its level, colour and the
    /// forges already done (a level-L piece takes L+2 forges); a tier's elements make one element of the next tier.</summary>
    public class ForgeCostTests : GameTest
    {
        [Theory]
        [InlineData(1, 1, 0, 100, 2)]
        [InlineData(1, 1, 2, 300, 6)]
        [InlineData(1, 3, 1, 600, 12)]
        [InlineData(2, 1, 3, 800, 16)]
        [InlineData(1, 1, 3, -1, -1)]   // a level-1 piece is fully forged after 3
        public void ThePriceRowFollowsLevelColourAndForges(int level, int colour, int forged, int sc, int hc)
        {
            GameManager game = Boot.BehindSignatureCheck();
            Cost cost = game.EquipmentUpdateCostDataBase.GetCostData(level, colour, forged);
            if (sc < 0)
            {
                Assert.Null(cost);
                return;
            }
            Assert.Equal(sc, cost.SoftCurrency);
            Assert.Equal(hc, cost.HardCurrency);
        }

        [Fact]
        public void ATiersElementsMakeOneOfTheNextTier()
        {
            GameManager game = HomeScene.Enter();
            PlayerProfile profile = game.PlayerProfile;
            PlayerInventory bag = profile.PlayerInventory;
            ElementConstructionData recipe = CraftManager.GetElementConstructionData("element_1");
            int needed = recipe._elementCount1 + recipe._elementCount2;
            bag.ChangeElementCount(1, needed + 1);

            InventoryController screen;
            EquipmentUpgradeController forge = HomeScene.Forge(out screen);
            screen.OnItemSelected(HomeScene.Add<ItemCardBoxController>(), bag.GetItemInventory(game.ItemDatabase["element_1"]));
            EngineHost.Run(6);
            int hc = profile.CurrentHardCurrency;

            HomeScene.Tap(screen._buttonUpgrade);
            HomeScene.Tap(forge._upgradeHcButton);   // paid in gems: sure to succeed
            EngineHost.Run(10);

            Assert.Equal(1, bag.GetElementCount(1));
            Assert.Equal(1, bag.GetElementCount(2));
            Assert.Equal(hc - recipe._hcCost, profile.CurrentHardCurrency);
        }
    }
}
