using Xunit;

namespace Game.Tests
{
    public class J08_FightTests : GameTest
    {
        // A finger on the attack button: ButtonInput's poll reports the press, the warrior starts its attack.
        [Fact]
        public void PressingAttackPutsTheWarriorIntoItsAttack()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal");
            PlayerWarrior player = combat.PlayerController;
            Assert.Equal((short)EW_STATE_LIST.STATE_IDLE, player.CurrentState);

            combat._buttonInput.btns[(int)ButtonInput.BUTTONID.ATTACK].SetControlState(UIButton.CONTROL_STATE.PRESSED);
            CombatScene.RunUntil(() => player.CurrentState == (short)EW_STATE_LIST.STATE_ATTACK);

            Assert.Equal((short)EW_STATE_LIST.STATE_ATTACK, player.CurrentState);
        }
    }
}
