using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J41_AnalyticsTests : GameTest
    {
        [Fact]
        public void EnteringALevelReportsTheMissionStartWithTheEquippedWeapon()
        {
            GameManager game = Boot.BehindSignatureCheck();
            TutorialManager.Instance.IsTutorialLevelFinish = true;
            EngineHost.Run(5);
            game.SelectedStageId = "tower_01_level_01_normal";
            string weapon = game.PlayerProfile.getEquipmentWeaponId();

            game.GotoState(GameManager.State.COMBAT);

            Assert.Contains("Kontagent.LogEvent(tower_01_level_01_normal, MISSION_STARTED, DIFFICULTY, , 1, 0, {weaponName=" + weapon + "})", PluginCalls.Sent);
            Assert.Contains(PluginCalls.Sent, c => c.StartsWith("Kontagent.LogEvent(tower_01_level_01_normal, Normal_Mode_Single, Difficulty, Start_Normal, 1, 0"));
        }
    }
}
