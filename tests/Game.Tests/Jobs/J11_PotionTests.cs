using Xunit;

namespace Game.Tests
{
    public class J11_PotionTests : GameTest
    {
        // A wounded warrior with 3 health potions taps the potion button: one potion is drunk and half of the
        // 500 HP comes back.
        [Fact]
        public void TheHealthPotionButtonDrinksAPotion()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal", profile =>
                profile.PlayerInventory.AddItem(GameManager.Instance.ItemDatabase["potion_hp"], 3));
            PlayerWarrior player = combat.PlayerController;
            player.ReduceHp(300f, "Skeleton_01", false, EW_HIT_DOT_TYPE_SET.UNVALID);
            Assert.Equal(200f, player.HitPoint);

            HomeScene.Tap(combat._buttonInput.btns[(int)ButtonInput.BUTTONID.POWER]);

            Assert.Equal(450f, player.HitPoint);
            Assert.Equal(2, GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0));
            Assert.Equal(2, combat._hpPotionAmount);
        }
    }
}
