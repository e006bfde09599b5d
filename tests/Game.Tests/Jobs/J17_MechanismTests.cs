using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J17_MechanismTests : GameTest
    {
        // A random buff point of the map: off until its manager's countdown (1-2 s) activates it and, 1.5 s later,
        // opens its trigger; the warrior walks in, gets the attack buff, and the point closes again.
        [Fact]
        public void ARandomBuffPointGivesItsBuffToTheWarrior()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal");
            BuffData attackUp = new BuffData { type = EW_BUFFER_TYPE.ATTACK, data = 0.5f, duration = 10f, weight = 1 };
            BoxCollider point = CombatScene.BuffArea(0, 1, attackUp).GetComponentInChildren<BoxCollider>();
            EngineHost.RunFrame();
            Assert.False(point.enabled);

            CombatScene.RunUntil(() => point.enabled);
            Assert.True(point.enabled);
            point.GetComponent<Trigger>().OnTriggerEnter(combat.Player.collider);

            PlayerWarrior player = combat.PlayerController;
            Assert.True(player.IsBuffEffecting(EW_BUFFER_TYPE.ATTACK));
            Assert.True(player.HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK_BUFF));
            Assert.False(point.enabled);
        }

        // A breakable crystal of the map (a destroyable mechanism under its trigger) stands with the hit points of
        // its enemy data (300), not one.
        [Fact]
        public void ABreakableCrystalTakesItsHitPointsFromItsEnemyData()
        {
            CombatScene.Enter("tower_01_level_01_normal");
            GameObject spot = new GameObject("crystal_0");
            spot.SetActive(false);
            spot.AddComponent<BoxCollider>();
            spot.AddComponent<Trigger>().Type = Trigger.TYPE.MECHANISM_DESTROYABLE;
            GameObject model = new GameObject("crystal");
            model.transform.parent = spot.transform;
            new GameObject("attack_offset").transform.parent = model.transform;
            Mechanism crystal = model.AddComponent<Mechanism>();
            crystal._id = "Dragon_crystal_01";
            spot.SetActive(true);
            EngineHost.RunFrame();

            Assert.Equal(300f, crystal.HitPoint);
        }
    }
}
