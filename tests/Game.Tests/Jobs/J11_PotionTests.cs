using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J11_PotionTests : GameTest
    {
        // A warrior wounded below 20% HP with 3 health potions is shown the low HP tip and taps the potion button: one
        // potion is drunk, half of the 500 HP comes back and the fight goes on.
        [Fact]
        public void TheHealthPotionButtonDrinksAPotion()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal", profile =>
                profile.PlayerInventory.AddItem(GameManager.Instance.ItemDatabase["potion_hp"], 3));
            PlayerWarrior player = combat.PlayerController;
            player.ReduceHp(420f, "Skeleton_01", false, EW_HIT_DOT_TYPE_SET.UNVALID);
            Assert.Equal(80f, player.HitPoint);
            // Below 20%: the low HP tip pauses the fight and points at the potion.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Your health is low! Use a health potion.", GameObject.Find("hpTipText(Clone)/Text").GetComponent<SpriteText>().Text);

            HomeScene.Tap(combat._buttonInput.btns[(int)ButtonInput.BUTTONID.POWER]);

            Assert.Equal(330f, player.HitPoint);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(2, GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0));
            Assert.Equal(2, combat._hpPotionAmount);
        }
    }
}
