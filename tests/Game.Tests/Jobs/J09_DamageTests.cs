using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J09_DamageTests : GameTest
    {
        // The warrior's sword (attack 20) strikes a skeleton of the first wave (120 HP, armour 2): each hit the
        // attack clip's event opens takes atk - def = 18; the seventh kills it and it leaves the fight.
        [Fact]
        public void SwordHitsTakeAttackMinusArmourUntilTheEnemyDies()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal", profile =>
            {
                ItemData sword = GameManager.Instance.ItemDatabase["weapon_sword_01"];
                EquipAttList rolled = ScriptableObject.CreateInstance<EquipAttList>();
                rolled.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, 20f);
                profile.EquipItem(sword, profile.PlayerInventory.AddItem(sword, null, rolled));
            });
            PlayerWarrior player = combat.PlayerController;
            CombatScene.WalkInto("trigger_0");
            CombatScene.RunUntil(() => combat.Enemys.Count == 3);
            ActionController skeleton = combat.Enemys[0];
            combat._buttonInput.btns[(int)ButtonInput.BUTTONID.ATTACK].SetControlState(UIButton.CONTROL_STATE.PRESSED);
            CombatScene.RunUntil(() => player.CurrentState == (short)EW_STATE_LIST.STATE_ATTACK);
            Collider blade = ((Attacker)player._currentWeapon[0])._hitObject.collider;

            // The attack clip's "attack starts" event arms the blade; the blade's collider touches the skeleton.
            player.AniViewer.SendMessage("AttackStart", "0000attack01");
            skeleton.SendMessage("OnTriggerEnter", blade);
            Assert.Equal(102f, skeleton.HitPoint);

            for (int i = 0; i < 6; i++)
            {
                player.AniViewer.SendMessage("AttackStart", "0000attack01");
                skeleton.SendMessage("OnTriggerEnter", blade);
            }
            Assert.False(skeleton.IsAlive);
            CombatScene.RunUntil(() => !combat.Enemys.Contains(skeleton));
            Assert.Equal(2, combat.Enemys.Count);

            // A burning buff (30% of the 500 HP over 3 s) sets the warrior on fire: a damage over time, 50 a second.
            BufferEffect.AddBufferTo(player, 0.3f, 3f, EW_BUFFER_TYPE.ON_FIRE);
            EngineHost.Run(31);
            Assert.Equal(450f, player.HitPoint);

            // A burning skeleton holds a slot of the scene's damage-over-time pool; once it dies the slot is free
            // again, and the next skeleton set alight burns in it.
            ActionController first = combat.Enemys[0], second = combat.Enemys[1];
            first.AddDot(EW_HIT_DOT_TYPE_SET.FIRE, 3f, 30f);
            int slot = DotSlot(first);
            Assert.True(slot >= 0);
            first.ReduceHp(first.HitPoint, "Player", false, EW_HIT_DOT_TYPE_SET.UNVALID);
            first.SetNextState(EW_STATE_LIST.STATE_DIE);
            EngineHost.RunFrame();
            second.AddDot(EW_HIT_DOT_TYPE_SET.FIRE, 3f, 30f);
            Assert.Equal(slot, DotSlot(second));
        }

        static int DotSlot(ActionController target)
        {
            return System.Array.FindIndex(DotManager.Instance.DotArray,
                d => !d.IsDone && d._dotFunction != null && ReferenceEquals(d._dotFunction.Target, target));
        }
    }
}
