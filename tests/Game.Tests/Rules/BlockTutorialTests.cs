using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>While the block tutorial runs (time frozen, waiting for the block), the frame's update keeps
    /// every button but block locked; pressing block ends the tutorial and frees them again.</summary>
    public class BlockTutorialTests : GameTest
    {
        [Fact]
        public void OnlyTheBlockButtonStaysLiveUntilTheBlock()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_02_normal");
            TutorialManager.Instance.IsTutorialBlockFinish = false;          // a player who has not done it yet
            GameObject go = new GameObject("trigger_block");                  // the block tutorial's trigger in the level
            go.SetActive(false);
            go.AddComponent<BoxCollider>();
            go.AddComponent<Trigger>().Type = Trigger.TYPE.TUTORIAL_BLOCK;
            go.SetActive(true);
            EngineHost.RunFrame();
            UIButton[] buttons = combat._buttonInput.btns;

            go.GetComponent<Trigger>().OnTriggerEnter(combat.Player.GetComponent<Collider>());
            EngineHost.RunFrame();
            foreach (ButtonInput.BUTTONID id in new[] { ButtonInput.BUTTONID.ATTACK, ButtonInput.BUTTONID.SKILL1,
                ButtonInput.BUTTONID.POWER, ButtonInput.BUTTONID.PAUSE, ButtonInput.BUTTONID.BAG })
                Assert.False(buttons[(int)id].controlIsEnabled, id + " should be locked");
            Assert.True(buttons[(int)ButtonInput.BUTTONID.SKILL2].controlIsEnabled);

            combat.PressBlockButton();
            EngineHost.RunFrame();
            Assert.True(TutorialManager.Instance.IsTutorialBlockFinish);
            Assert.True(buttons[(int)ButtonInput.BUTTONID.ATTACK].controlIsEnabled);
            Assert.True(buttons[(int)ButtonInput.BUTTONID.PAUSE].controlIsEnabled);
        }
    }
}
