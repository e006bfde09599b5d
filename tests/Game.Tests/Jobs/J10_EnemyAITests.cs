using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J10_EnemyAITests : GameTest
    {
        // A skeleton of the first wave, born 5 units from the warrior, takes the warrior as its target, runs to
        // within its reach (2 units) and attacks.
        [Fact]
        public void ASkeletonChasesTheWarriorAndAttacks()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal");
            CombatScene.WalkInto("trigger_0");
            CombatScene.RunUntil(() => combat.Enemys.Count > 0 && combat.Enemys[0].CurrentState == (short)EW_STATE_LIST.STATE_BORN);
            ActionController skeleton = combat.Enemys[0];
            Assert.Equal(5f, Vector3.Distance(skeleton.transform.position, combat.Player.transform.position), 2);
            // The end of its birth clip (the clip's event).
            skeleton.AniViewer.SendMessage("AniOver", (int)EW_STATE_LIST.STATE_BORN);

            CombatScene.RunUntil(() => skeleton.CurrentState == (short)EW_STATE_LIST.STATE_ATTACK);

            Assert.Equal((short)EW_STATE_LIST.STATE_ATTACK, skeleton.CurrentState);
            Assert.Same(combat.PlayerController, skeleton.AI_NPC.TargetActor);
            Assert.True(Vector3.Distance(skeleton.transform.position, combat.Player.transform.position) <= 2f);

            // Its attack clip's event arms its blade, which touches the warrior: the warrior is hurt.
            float hp = combat.PlayerController.HitPoint;
            skeleton.AniViewer.SendMessage("AttackStart", "0000attack01");
            combat.Player.SendMessage("OnTriggerEnter", ((Attacker)skeleton._currentWeapon[0])._hitObject.collider);
            Assert.True(combat.PlayerController.HitPoint < hp);
        }
    }
}
