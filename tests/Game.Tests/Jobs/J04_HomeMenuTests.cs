using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J4: the home menu takes up on its first frames the screen a level asked for (here the level select,
    /// after a won floor's Next), its back button leads to the tower select, and the back key leads on to the menu and
    /// its exit prompt.</summary>
    public class J04_HomeMenuTests : GameTest
    {
        [Fact]
        public void TheMenuOpensTheScreenALevelAskedForAndBackLeadsToTheTowers()
        {
            GameManager game = HomeScene.Enter();
            game.PlayerProfile.PlayerInventory.AddItem(game.ItemDatabase["potion_hp"], 2);
            game.PlayerProfile.PlayerInventory.AddItem(game.ItemDatabase["potion_rage"], 1);
            game.SelectedTowerId = "tower_01";                        // as a won floor's Next leaves it
            game.SelectedStageId = "tower_01_level_01_normal";
            game.GoToLevelSelect = true;
            HomeUIController home;
            StageSelectController stages;
            LevelSelectController levels;
            TowerScreens.Build(out home, out stages, out levels);
            MainMenuController menu = HomeScene.Menu();

            EngineHost.Run(2);                                       // Start takes the redirect, Update opens it
            Assert.False(game.GoToLevelSelect);
            Assert.Equal("[Sign In]", menu.transform.Find("optionPanel/gPlusSignInBtn(Clone)/label").GetComponent<SpriteText>().Text);
            Assert.True(home.isShowingStageSelect);
            Assert.Equal("tower_01_level_01_normal", levels._levelSelectButtons[0].Data);
            Assert.Same(levels.handCtrl, IGMPadCtrlManager.Instance.CurPadCtrl);

            HomeScene.Tap(levels._backButton);
            Assert.True(home.isShowingTowerSelect);
            Assert.False(home.isShowingStageSelect);
            Assert.Null(game.SelectedTowerId);                       // a tower is to be picked again
            Assert.Same(stages.handCtrl, IGMPadCtrlManager.Instance.CurPadCtrl);

            // The back key: from the towers to the menu, then the exit prompt, whose Yes quits.
            Input.PressKey(KeyCode.Escape);
            EngineHost.RunFrame();
            Assert.False(home.isShowingTowerSelect);
            Assert.False(home.isShowingAnyPopUp);
            Input.PressKey(KeyCode.Escape);
            EngineHost.RunFrame();
            Assert.True(home.isShowingAnyPopUp);
            HomeScene.Tap(((GeneralPopupControl)Boot.Get(PopupManager.Instance, "_generalControl"))._leftButton);
            EngineHost.Run(30);
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
