using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J7: each wave of the map spawns when the player reaches its trigger, the next trigger is armed once the
    /// wave is cleared, and clearing the last wave wins the level (CombatController.Update).</summary>
    public class J07_WavesTests : GameTest
    {
        [Fact]
        public void WavesFollowTheTriggersAndTheLastClearedWaveWinsTheLevel()
        {
            // map_t01_f01: trigger 0 -> 3 Skeleton_01; trigger 1 -> 2 Skeleton_01 + 2 Archer_01; trigger 2 -> 4 Skeleton_01.
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal");
            Collider player = combat.Player.GetComponent<Collider>();
            string[][] waves =
            {
                new[] { "Skeleton_01", "Skeleton_01", "Skeleton_01" },
                new[] { "Archer_01", "Archer_01", "Skeleton_01", "Skeleton_01" },
                new[] { "Skeleton_01", "Skeleton_01", "Skeleton_01", "Skeleton_01" },
            };

            for (int wave = 0; wave < waves.Length; wave++)
            {
                Trigger trigger = GameObject.Find("scene_0/trigger_" + wave).GetComponent<Trigger>();
                CombatScene.RunUntil(() => trigger.GetComponent<BoxCollider>().enabled && combat.Enemys.Count == 0);
                Assert.Empty(combat.Enemys);
                trigger.OnTriggerEnter(player);
                CombatScene.RunUntil(() => combat.Enemys.Count == waves[wave].Length && combat.Enemys.All(e => !string.IsNullOrEmpty(e._id) && e.IsAlive)); // within 3 s, bound
                Assert.Equal(waves[wave], combat.Enemys.Select(e => e._id).OrderBy(id => id));
                Assert.False(combat.MissionFinishInvoded);

                foreach (ActionController enemy in combat.Enemys.ToArray())
                {
                    // A lethal blow, as ActionController.OnHurt deals it.
                    enemy.ReduceHp(enemy.HitPoint, "Player", false, EW_HIT_DOT_TYPE_SET.UNVALID);
                    enemy.SetNextState(EW_STATE_LIST.STATE_DIE);
                }
            }

            CombatScene.RunUntil(() => combat.MissionFinishInvoded);
            Assert.True(combat.MissionFinishInvoded);
            Assert.True(GameManager.Instance.PlayerProfile.IsLevelUnLocked("tower_01_level_02_normal"));
        }
    }
}
