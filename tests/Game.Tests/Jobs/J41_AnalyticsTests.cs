/*
 * Enters the first normal level with a health potion added to the inventory. It checks that two
 * analytics events were logged for the mission start: one naming the equipped weapon, and one for
 * single-player normal mode. It then wounds the player and taps POWER, expecting a Flurry event
 * that carries the level id.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J41_AnalyticsTests : GameTest
    {
        [Fact]
        public void EnteringALevelReportsTheMissionStartWithTheEquippedWeaponAndAPotionItsLevel()
        {
            // The profile callback adds one potion before the level loads, so the fight starts
            // with it in the bag.
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal", profile =>
                profile.PlayerInventory.AddItem(GameManager.Instance.ItemDatabase["potion_hp"], 1));
            string weapon = GameManager.Instance.PlayerProfile.getEquipmentWeaponId();

            // The weapon id is read after entering, so the expected text matches whatever the
            // profile has equipped.
            Assert.Contains("Kontagent.LogEvent(tower_01_level_01_normal, MISSION_STARTED, DIFFICULTY, , 1, 0, {weaponName=" + weapon + "})", PluginCalls.Sent);
            Assert.Contains(PluginCalls.Sent, c => c.StartsWith("Kontagent.LogEvent(tower_01_level_01_normal, Normal_Mode_Single, Difficulty, Start_Normal, 1, 0"));

            // Taking 300 HP leaves the player below full health before the button is tapped.
            combat.PlayerController.ReduceHp(300f, "Skeleton_01", false, EW_HIT_DOT_TYPE_SET.UNVALID);   // wounded
            HomeScene.Tap(combat._buttonInput.btns[(int)ButtonInput.BUTTONID.POWER]);
            Assert.Contains(PluginCalls.Sent, c => c.StartsWith("AStats.Flurry.LogEvent(ew2_posion_health, {") && c.Contains("level_id=tower_01_level_01_normal"));
        }
    }
}
