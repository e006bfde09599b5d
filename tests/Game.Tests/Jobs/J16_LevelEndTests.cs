using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J16: a won level's summary ranks the run and keeps the rank, pays the rank's coin bonus, moves the loot
    /// bag into the inventory and opens the next floor; Next goes back to the level select.</summary>
    public class J16_LevelEndTests : GameTest
    {
        [Fact]
        public void TheSummaryRanksPaysMovesTheLootAndLeadsOn()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_03_normal");
            GameManager game = GameManager.Instance;
            PlayerProfile profile = game.PlayerProfile;
            LootObject.OnCollectWeapon(game.ItemDatabase["weapon_sword_02"], null);   // picked up in the level
            game.MaxComboHit = 50;                                                     // the full combo score
            int softCurrency = profile.CurrentSoftCurrency;
            int gear = profile.PlayerInventory.GetWeaponAndArmorCount();

            combat.MissionFinished(true, true);
            SummaryUIController summary = SummaryUIController.Instance;
            CombatScene.RunUntil(() => profile.TempInventory.Inventory.Count == 0 && summary._rightButton.controlIsEnabled);

            Assert.Equal("S", profile.GetLevelRank("tower_01_level_03_normal"));      // well within the time goal
            Assert.Equal(softCurrency + game.LateGameConst.SUMMARY_AWARD_MONEY_RANK_S, profile.CurrentSoftCurrency);
            Assert.Equal(gear + 1, profile.PlayerInventory.GetWeaponAndArmorCount());
            Assert.Empty(profile.TempInventory.Inventory);
            Assert.True(profile.IsLevelUnLocked("tower_01_level_04_normal"));

            HomeScene.Tap(summary._rightButton);                                       // Next
            CombatScene.RunUntil(() => Application.loadedLevelName == HomeScene.Scene);
            Assert.Equal(GameManager.State.HOME, game.CurrentState);
            Assert.True(game.GoToLevelSelect);
        }
    }
}
