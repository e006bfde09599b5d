using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J14_LootTests : GameTest
    {
        // A skeleton of the first wave dies; its loot roll (seeded: 7 draws a hit and then element_1 from the
        // skeleton's table) drops an element, which the player picks up into the fight's bag; gear and coins too.
        [Fact]
        public void AKillDropsLootThePlayerPicksUp()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal");
            CombatScene.WalkInto("trigger_0");
            CombatScene.RunUntil(() => combat.Enemys.Count == 3);
            Random.seed = 7;
            combat.Enemys[0].ReduceHp(1000f, "Player", false, EW_HIT_DOT_TYPE_SET.UNVALID);
            EngineHost.RunFrame();

            LootObject drop = (LootObject)Object.FindObjectOfType(typeof(LootObject));
            Assert.NotNull(drop);
            Assert.Equal("element_1", drop.LootObjId);
            EngineHost.Run(40);
            drop.SendMessage("OnTriggerEnter", combat.Player.collider);

            Assert.Equal(1, GameManager.Instance.PlayerProfile.TempInventory.GetElementCount(1));
            EngineHost.RunFrame();
            Assert.Null(Object.FindObjectOfType(typeof(LootObject)));

            // The second drops a leather cap (seed 14), the last coins (seed 1: 10 coins,
            // doubled by the coin buff GameConst has on): both are picked up.
            Random.seed = 14;
            combat.Enemys[1].ReduceHp(1000f, "Player", false, EW_HIT_DOT_TYPE_SET.UNVALID);
            EngineHost.Run(40);
            drop = (LootObject)Object.FindObjectOfType(typeof(LootObject));
            Assert.Equal("armor_helm_01", drop.LootObjId);
            drop.SendMessage("OnTriggerEnter", combat.Player.collider);
            Assert.Equal(1, GameManager.Instance.PlayerProfile.TempInventory.GetWeaponAndArmorCount());
            EngineHost.RunFrame();
            int coins = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;
            Random.seed = 1;
            combat.Enemys[2].ReduceHp(1000f, "Player", false, EW_HIT_DOT_TYPE_SET.UNVALID);
            CombatScene.RunUntil(() => Object.FindObjectOfType(typeof(LootObject)) != null);
            drop = (LootObject)Object.FindObjectOfType(typeof(LootObject));
            drop.SendMessage("OnTriggerEnter", combat.Player.collider);
            Assert.Equal(coins + 20, GameManager.Instance.PlayerProfile.CurrentSoftCurrency);
        }
    }
}
