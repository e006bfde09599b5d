using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J08_FightTests : GameTest
    {
        // A finger on the stick's side of the screen slides up: the warrior runs forward. Lifted, then a finger on the
        // attack button: ButtonInput's poll reports the press, the warrior starts its attack.
        [Fact]
        public void TheStickRunsTheWarriorAndPressingAttackPutsItIntoItsAttack()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal");
            PlayerWarrior player = combat.PlayerController;
            Assert.Equal((short)EW_STATE_LIST.STATE_IDLE, player.CurrentState);
            Vector3 start = player.transform.position;
            Touch finger = new Touch();
            finger.position = new Vector2(100f, 100f);
            try
            {
                Input.SetTouches(finger);
                EngineHost.RunFrame();
                finger.position = new Vector2(100f, 200f);
                finger.phase = TouchPhase.Moved;
                Input.SetTouches(finger);
                EngineHost.Run(30);
            }
            finally
            {
                Input.SetTouches();
            }
            Assert.Equal((short)EW_STATE_LIST.STATE_RUN, player.CurrentState);
            Assert.True(Vector3.Distance(start, player.transform.position) > 2f);
            CombatScene.RunUntil(() => player.CurrentState == (short)EW_STATE_LIST.STATE_IDLE);

            combat._buttonInput.btns[(int)ButtonInput.BUTTONID.ATTACK].SetControlState(UIButton.CONTROL_STATE.PRESSED);
            CombatScene.RunUntil(() => player.CurrentState == (short)EW_STATE_LIST.STATE_ATTACK);

            Assert.Equal((short)EW_STATE_LIST.STATE_ATTACK, player.CurrentState);
        }
    }
}
