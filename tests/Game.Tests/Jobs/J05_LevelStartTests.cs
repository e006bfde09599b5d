using System;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J5: story mode, a tower's tap and an unlocked floor's tap start that floor: the stage is chosen, its
    /// entry counted, and the game loads the floor's map. Once tower_01's floors are won, the level select shows the
    /// hard-mode popup and switch, whose hard floors load their own (_h) levels.</summary>
    public class J05_LevelStartTests : GameTest
    {
        [Fact]
        public void TappingATowerThenAnUnlockedFloorLoadsThatFloor()
        {
            GameManager game = HomeScene.Enter();
            game.PlayerProfile.UnlockLevel("tower_01_level_02_normal", 1);
            game.PlayerProfile.PlayerInventory.AddItem(game.ItemDatabase["potion_hp"], 2);      // a returning player's potions
            game.PlayerProfile.PlayerInventory.AddItem(game.ItemDatabase["potion_rage"], 1);
            HomeUIController home;
            StageSelectController stages;
            LevelSelectController levels;
            TowerScreens.Build(out home, out stages, out levels);
            EngineHost.RunFrame();

            home.GoToSinglePlay();                                              // the main menu's story button
            HomeScene.Tap(stages._towerSelectButtonControllers[0]._selectButton);
            Assert.Equal("tower_01", game.SelectedTowerId);
            UIButton floor2 = levels._levelSelectButtons[1];
            UIButton floor3 = levels._levelSelectButtons[2];
            Assert.Equal("tower_01_level_02_normal", floor2.Data);
            Assert.False(floor3.controlIsEnabled);                              // still locked

            HomeScene.Tap(floor2);
            Assert.Equal("tower_01_level_02_normal", game.SelectedStageId);
            Assert.Equal(1, game.PlayerProfile.GetLevelEnterTime("tower_01_level_02_normal"));
            HomeScene.RunUntil(() => Application.loadedLevelName == "tower_01_scene_02");
            Assert.Equal(GameManager.State.COMBAT, game.CurrentState);
            Assert.Equal("tower_01_level_02_normal", game.CombatConfig._level._levelId);
        }

        [Fact]
        public void WinningTowerOnesFloorsOpensHardModeWhoseFloorLoadsItsHardLevel()
        {
            // A new game's tower_01 floors won in turn, before the return HOME: each win opens the floor GetNextLevel
            // gives (as CombatController.MissionFinished does).
            GameManager game = CombatScene.Home(p =>
            {
                for (string floor = "tower_01_level_01_normal", next; (next = GameManager.Instance.LevelManager.GetNextLevel(floor)) != floor; floor = next)
                    p.UnlockLevel(next, 1);
            });
            HomeUIController home;
            StageSelectController stages;
            LevelSelectController levels;
            TowerScreens.Build(out home, out stages, out levels);
            EngineHost.RunFrame();

            home.GoToSinglePlay();
            HomeScene.Tap(stages._towerSelectButtonControllers[0]._selectButton);
            GeneralPopupControl popup = (GeneralPopupControl)Boot.Get(PopupManager.Instance, "_generalControl");
            Assert.Equal(LanguageTextManager.GetString("IDS_HARD_MODE_UNLOCK"), popup._message.Text);
            HomeScene.Tap(popup._actionButton);
            Assert.False(levels._changeMode.IsHidden());                       // the hard-mode switch

            // The switch's fades (the screen fades out and in, the bonus texts slide up): short linear moves here.
            foreach (UIMove move in new[] { levels._uiMove, levels._uiTextMove })
            {
                move._types = new[] { new UIMoveType(), new UIMoveType() };
                foreach (UIMoveType fade in move._types) { fade._type = UIMoveType.MoveType.linear; fade._duration = 0.1f; fade.setInter(); }
            }
            HomeScene.Tap(levels._changeMode);
            HomeScene.RunUntil(() => !levels.BlockButton);
            Assert.True(game.IsHardMode);
            home.GoToLevelSelect();                                            // back to the floors in hard mode
            Assert.True(levels._changeMode.IsHidden());                        // only the switch back shows
            Assert.False(levels._changeModeEasy.IsHidden());
            UIButton hardFloor1 = levels._levelSelectButtons[0];
            Assert.Equal("tower_01_level_01_normal_h", hardFloor1.Data);
            HomeScene.Tap(hardFloor1);
            HomeScene.RunUntil(() => Application.loadedLevelName == "tower_01_scene_01");
            Assert.Equal("tower_01_level_01_normal_h", game.CombatConfig._level._levelId);
        }
    }

    /// <summary>The HOME scene's way to a level (tests of J4 and J5): the home screens' manager, the menu's player,
    /// the store's tables, the camera's tower anchors, the tower select with tower_01's button and
    /// the level select with its rows, each as the scene holds it.</summary>
    static class TowerScreens
    {
        public static void Build(out HomeUIController home, out StageSelectController stages, out LevelSelectController levels)
        {
            home = HomeScene.Home();
            AnimationClip towardTowers = new AnimationClip();                   // the camera's move to the towers
            towardTowers.name = "moveToTower";
            home._moveToTowerAnimClip = towardTowers;
            home._moveToTowerAnimation.AddClip(towardTowers, towardTowers.name);
            HomeScene.MenuPlayer();
            HomeScene.Store();
            GameObject anchors = new GameObject("CameraAnchors");
            Screen<TowerViewAnimation>(anchors, "towerSelection");
            stages = HomeScene.Add<StageSelectController>(s =>
            {
                TowerSelectButtonController tower = Screen<TowerSelectButtonController>(s.gameObject, "tower_01");
                tower._towerId = "tower_01";
                s._towerSelectButtonControllers = new[] { tower };
            });
            levels = HomeScene.Add<LevelSelectController>(l =>
            {
                Rows(l, 10);
                foreach (FieldInfo f in l.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    // Each button carries its gamepad link.
                    UIButton one = f.GetValue(l) as UIButton;
                    UIButton[] row = f.GetValue(l) as UIButton[];
                    foreach (UIButton button in one != null ? new[] { one } : row ?? new UIButton[0])
                        if (button.GetComponent<ButtonLink>() == null) button.gameObject.AddComponent<ButtonLink>();
                }
            });
        }

        // A screen part as the scene holds it: a child object with T, filled.
        static T Screen<T>(GameObject parent, string name) where T : MonoBehaviour
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            T part = go.AddComponent<T>();
            HomeScene.Fill(part, 2);
            return part;
        }

        // The level select's rows: each array of screen parts gets its count of filled children.
        static void Rows(MonoBehaviour screen, int count)
        {
            foreach (FieldInfo f in screen.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type part = f.FieldType.GetElementType();
                if (!f.FieldType.IsArray || !typeof(Component).IsAssignableFrom(part) || ((Array)f.GetValue(screen)).Length > 0) continue;
                Array rows = Array.CreateInstance(part, count);
                for (int i = 0; i < count; i++)
                {
                    GameObject go = new GameObject(f.Name + "_" + i);
                    go.transform.parent = screen.transform;
                    Component c = go.AddComponent(part.IsAbstract ? typeof(PackedSprite) : part);
                    if (c is MonoBehaviour && part.Assembly == typeof(GameManager).Assembly) HomeScene.Fill(c, 2);
                    rows.SetValue(c, i);
                }
                f.SetValue(screen, rows);
            }
        }
    }
}
