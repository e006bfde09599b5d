using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>How a level ends (CombatController.MissionFinished and what it hands on to), for the mode the job tests
    /// do not cover: the tutorial level.</summary>
    public class LevelFlowTests : GameTest
    {
        [Fact]
        public void TheTutorialLevelsWinEndsTheTutorialAndOpensTheInventoryLesson()
        {
            CombatController combat = CombatScene.EnterTutorial();
            Assert.True(TutorialManager.Instance.IsTutorialLevel);

            combat.MissionFinished(true, true);                    // its last wave beaten
            SummaryUIController summary = SummaryUIController.Instance;
            PlayerInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory;
            CombatScene.RunUntil(() => inventory.Inventory.Exists(i => i.ItemData._nameId == "AD_warrior_axe1"));
            EngineHost.RunFrame();

            Assert.True(TutorialManager.Instance.IsTutorialLevelFinish);
            // The tutorial's reward, the warrior's axe, is in the inventory; the UI tutorial starts on the summary,
            // whose only live button leads to the inventory.
            Assert.True(inventory.Inventory.Exists(i => i.ItemData._nameId == "AD_warrior_axe1"));
            Assert.True(TutorialManager.Instance.IsTutorialUI);
            Assert.False(summary._middleButton.controlIsEnabled);
            HomeScene.Tap(summary._leftButton);
            CombatScene.RunUntil(() => Application.loadedLevelName == HomeScene.Scene);
            Assert.True(GameManager.Instance.GoToInventory);
        }
    }
}
