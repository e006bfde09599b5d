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
    }
}
