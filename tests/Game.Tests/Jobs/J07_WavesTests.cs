using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J7: each wave of the map spawns when the player reaches its trigger, the next trigger is armed once the
    /// wave is cleared; a cleared map before the last opens its door and the player passing it enters the next map;
    /// clearing the last map's last wave wins the level (CombatController.Update).</summary>
    public class J07_WavesTests : GameTest
    {
        [Fact]
        public void WavesFollowTheTriggersTheDoorLeadsOnAndTheLastMapsLastClearedWaveWinsTheLevel()
        {
            // map_t01_f04a: trigger 0 -> 3 Skeleton_02; trigger 1 -> 4 Archer_01. Door 0, then map_t01_f04b:
            // trigger 3 -> 2 Skeleton_02; trigger 4 -> the Minotaur and 2 Skeleton_01.
            CombatController combat = CombatScene.Enter("tower_01_level_04_normal");
            Collider player = combat.Player.GetComponent<Collider>();
            Collider door = GameObject.Find("door_0/normal/doorMesh").GetComponent<Collider>();
            int[] triggers = { 0, 1, 3, 4 };
            string[][] waves =
            {
                new[] { "Skeleton_02", "Skeleton_02", "Skeleton_02" },
                new[] { "Archer_01", "Archer_01", "Archer_01", "Archer_01" },
                new[] { "Skeleton_02", "Skeleton_02" },
                new[] { "Minotaur_boss_01", "Skeleton_01", "Skeleton_01" },
            };

            for (int wave = 0; wave < waves.Length; wave++)
            {
                Trigger trigger = GameObject.Find("scene_0/trigger_" + triggers[wave]).GetComponent<Trigger>();
                if (wave == 2)
                {
                    // The first map is cleared: its door opens, the level goes on, and the second map's first trigger
                    // is armed only once the player has passed the door (which closes behind them).
                    CombatScene.RunUntil(() => !door.enabled);
                    for (int i = 0; i < 120; i++) EngineHost.RunFrame();
                    Assert.False(trigger.GetComponent<BoxCollider>().enabled);
                    Assert.False(combat.MissionFinishInvoded);
                    GameObject.Find("door_0/closeDoor").GetComponent<Trigger>().OnTriggerEnter(player);
                    Assert.True(door.enabled);
                }
                CombatScene.RunUntil(() => trigger.GetComponent<BoxCollider>().enabled && combat.Enemys.Count == 0);
                Assert.Empty(combat.Enemys);
                trigger.OnTriggerEnter(player);
                CombatScene.RunUntil(() => combat.Enemys.Count == waves[wave].Length && combat.Enemys.All(e => !string.IsNullOrEmpty(e._id) && e.IsAlive)); // within 3 s, bound
                Assert.Equal(waves[wave], combat.Enemys.Select(e => e._id).OrderBy(id => id));
                Assert.False(combat.MissionFinishInvoded);

                CombatScene.KillAll(combat);
            }

            CombatScene.RunUntil(() => combat.MissionFinishInvoded);
            Assert.True(combat.MissionFinishInvoded);
        }

        // In a Play Games match the room's creator judges the waves; its cleared first map opens door 0 on
        // this device too (SendRPC to all runs the public target here) and sends the partner the door packet. The
        // waves are fought alone (the test scene's enemies have no network component); the match starts before the
        // last blows.
        [Fact]
        public void InAMatchTheHostsClearedMapOpensItsOwnDoorAndTellsThePartner()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_04_normal");
            Collider player = combat.Player.GetComponent<Collider>();
            Collider door = GameObject.Find("door_0/normal/doorMesh").GetComponent<Collider>();
            for (int id = 0; id < 2; id++)
            {
                Trigger trigger = GameObject.Find("scene_0/trigger_" + id).GetComponent<Trigger>();
                CombatScene.RunUntil(() => trigger.GetComponent<BoxCollider>().enabled && combat.Enemys.Count == 0);
                trigger.OnTriggerEnter(player);
                CombatScene.RunUntil(() => combat.Enemys.Count == 3 + id && combat.Enemys.All(e => !string.IsNullOrEmpty(e._id) && e.IsAlive));
                if (id == 1)
                {
                    CombatScene.InMatch();
                    PluginCalls.Sent.Clear();
                }
                CombatScene.KillAll(combat);
            }

            CombatScene.RunUntil(() => !door.enabled);
            Assert.False(door.enabled);
            Assert.Contains("Packet.SendPacket(CombatController, CombatController, OnRPCChangeDoorState, 0, True)", PluginCalls.Sent);
        }
    }
}
