using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PotionTests : GameTest
    {
        // A fight takes at most GameConst's 10 potions of a kind from the inventory; with none left, a rage potion
        // costs 2 hard currency, recorded for a crash refund (PlayerPrefs "CrashHc").
        [Fact]
        public void PotionStockIsCappedAndAnEmptyStockCostsHardCurrency()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal", profile =>
                profile.PlayerInventory.AddItem(GameManager.Instance.ItemDatabase["potion_hp"], 15));
            Assert.Equal(10, combat._hpPotionAmount);
            Assert.Equal(0, combat._ragePotionAmount);
            int hardCurrency = GameManager.Instance.PlayerProfile.CurrentHardCurrency;
            PlayerWarrior player = combat.PlayerController;
            player.PowerPoint = 10f;

            HomeScene.Tap(combat._buttonInput.btns[(int)ButtonInput.BUTTONID.POWER2]);

            Assert.Equal(hardCurrency - 2, GameManager.Instance.PlayerProfile.CurrentHardCurrency);
            Assert.Equal(2, PlayerPrefs.GetInt("CrashHc", 0));
            Assert.Equal(player.FullMpValue, player.PowerPoint);
        }
    }
}
