using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J30: in a co-op room the host's Start button starts the room's level for the match: the game goes
    /// into combat on that level's map.</summary>
    public class J30_CoopRoomTests : GameTest
    {
        [Fact]
        public void TheHostStartsTheRoomsLevel()
        {
            GameManager game = HomeScene.Enter();
            RoomController room = HomeScene.Add<RoomController>(r =>
            {
                // The scene's Start button calls the room's StartLevel.
                r._startButton = new GameObject("StartButton");
                r._startButton.transform.parent = r.transform;
                UIButton start = r._startButton.AddComponent<UIButton>();
                start.scriptWithMethodToInvoke = r;
                start.methodToInvoke = "StartLevel";
            });
            EngineHost.Run(2);

            // The match found, the room creator keeps the room's information (VALMELORNetworkManager.LevelIsUnlocked).
            string stage = "tower_01_level_02_normal";
            game.SelectedGameMode = GameManager.GameMode.Multiplay;
            game.SelectedTowerId = "tower_01";
            game.SelectedStageId = stage;
            VALMELORNetworkManager.Instance.SetRoomInfo();
            room.Show();
            LevelData level = game.LevelManager[stage];
            Assert.Equal(LanguageTextManager.GetString(level._name), room._stageNameText.Text);

            HomeScene.Tap(room._startButton.GetComponent<UIButton>());
            string map = game.MapManager[level._mapGroup[0]]._sceneId;
            HomeScene.RunUntil(() => Application.loadedLevelName == map);

            Assert.Equal(GameManager.State.COMBAT, game.CurrentState);
            Assert.Equal(stage, game.SelectedStageId);
            Assert.Equal(VALMELORNetworkManager.Lobby_Status.IN_A_MATCH, VALMELORNetworkManager.Instance.MP_Lobby_Status);
        }

        // A room on a level this device does not have (the creator's game is newer) sends the player back towards
        // the lobby; the room screen it leaves keeps its labels.
        [Fact]
        public void ARoomOnALevelThisDeviceLacksGoesBackToTheLobby()
        {
            HomeScene.Enter();
            HomeUIController home = HomeScene.Add<HomeUIController>();
            RoomController room = HomeScene.Add<RoomController>(r => r._startButton = new GameObject("StartButton"));
            EngineHost.Run(2);
            room._stageNameText.Text = "stage";
            home.isShowingMultiplayerRoom = true;

            VALMELORNetworkManager.Instance.RoomInfo[NetworkManager.RoomCustomPropertiesType.LevelID.ToString()] = "tower_09_level_01_normal";
            room.Show();

            Assert.False(home.isShowingMultiplayerRoom);
            Assert.Equal("stage", room._stageNameText.Text);
        }
    }
}
