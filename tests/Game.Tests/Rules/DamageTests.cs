/*
 * Equips a sword with a rolled physical damage of 20 and walks into the first wave. A helper
 * writes attack, armour, critical and scale values before each call to CountHit, and the test
 * checks the damage of single hits against a monster target and a player target.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DamageTests : GameTest
    {
        // Attacker.CountHit, the damage of one hit of the warrior's sword on a skeleton of the first wave.
        [Fact]
        public void AHitsDamageFollowsAttackDefenceCriticalsAndScale()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal", profile =>
            {
                ItemData sword = GameManager.Instance.ItemDatabase["weapon_sword_01"];
                EquipAttList rolled = ScriptableObject.CreateInstance<EquipAttList>();
                rolled.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, 20f);
                profile.EquipItem(sword, profile.PlayerInventory.AddItem(sword, null, rolled));
            });
            CombatScene.WalkInto("trigger_0");
            CombatScene.RunUntil(() => combat.Enemys.Count > 0 && combat.Enemys[0].Hit_Params != null);
            PlayerWarrior player = combat.PlayerController;
            ActionController skeleton = combat.Enemys[0];
            Attacker blade = (Attacker)player._currentWeapon[0];
            // Each call overwrites every stat it uses, so a result never depends on the call
            // before. A critical chance above 1 must always crit, and 0 never.
            System.Func<ActionController, float, float, float, float, float, float> hit = (target, attack, armour, critChance, critDamage, scale) =>
            {
                blade._baseValue = attack;
                target.Hit_Params[(int)EW_HIT_PARAMS.PHYSICAL_RESIST] = armour;
                player.Hit_Params[(int)EW_HIT_PARAMS.CRITICAL_STRIKE_CHANCE] = critChance;
                player.Hit_Params[(int)EW_HIT_PARAMS.CRITICAL_STRIKE_DAMAGE] = critDamage;
                player.Hit_Params[(int)EW_HIT_PARAMS.DAMAGE_SCALE] = scale;
                float damage;
                bool critical;
                EW_HIT_DAMAGE_TYPE type;
                blade.CountHit(target, 2, out damage, out critical, out type);
                Assert.Equal(critChance > 1f, critical);
                return damage;
            };

            Assert.Equal(18f, hit(skeleton, 20f, 2f, 0f, 0f, 1f));     // attack - defence
            Assert.Equal(1f, hit(skeleton, 5f, 10f, 0f, 0f, 1f));      // at least 1
            // 18 damage times 1 + 0.5 critical bonus gives 27.
            Assert.Equal(27f, hit(skeleton, 20f, 2f, 2f, 0.5f, 1f));   // a critical adds its bonus share
            // 18 × 2 = 36.
            Assert.Equal(36f, hit(skeleton, 20f, 2f, 0f, 0f, 2f));     // the move's damage scale
            NetworkManager.Instance.IsPVPEnabled = true;                // player on player: (2 atk - def) / forge lv + 30
            // The PvP flag stays on for the rest of the test. With the player as its own target, 2
            // × 20 − 2 = 38 over the divisor, plus 30, gives 68, so the divisor is 1 here.
            Assert.Equal(68f, hit(player, 20f, 2f, 0f, 0f, 1f));
            Assert.Equal(1f, hit(player, 5f, 10f, 0f, 0f, 1f));        // weaker than the armour: 10 %, at least 1
        }
    }
}
