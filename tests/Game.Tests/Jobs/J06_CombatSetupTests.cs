using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J6: the combat scene's Start and Begin make a playable level: the chosen stage's map, the player at the
    /// spawn point, the HUD, and only the first wave trigger armed.</summary>
    public class J06_CombatSetupTests : GameTest
    {
        [Fact]
        public void TheLevelBeginsWithThePlayerAtTheSpawnPointAndTheFirstTriggerArmed()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_02_normal");

            Assert.True(combat.IsLevelStart);
            Assert.Equal("tower_01_level_02_normal", GameManager.Instance.CombatConfig._level._levelId);
            Assert.Equal("tower_01_scene_02", Application.loadedLevelName);
            Assert.True(combat.PlayerController.IsAlive);
            Assert.Equal(GameObject.Find("playerspawn").transform.position, combat.Player.transform.position);
            Assert.Equal(GameManager.Instance.PlayerProfile.CurrentLevel.ToString(), combat._hud._level.Text);
            Assert.True(Armed("trigger_0"));
            Assert.False(Armed("trigger_1"));
            Assert.NotNull(combat._bulletRndPool);
        }

        static bool Armed(string trigger)
        {
            return GameObject.Find("scene_0/" + trigger).GetComponent<BoxCollider>().enabled;
        }
    }
}
