using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J28: entering the ranked PvP lobby binds the signed-in account to this device on the PvP server,
    /// then shows the server's record: energy, rank and the daily score.</summary>
    public class J28_PvPLobbyTests : GameTest
    {
        [Fact]
        public void TheFirstEntryBindsTheAccountAndShowsTheServersRecord()
        {
            GameServer.Start(GameServer.DefaultPort);
            try
            {
                GameManager game = HomeScene.Enter();
                game.PlayerProfile.ServerAreaHaveSelected = true;
                HttpManager.Instance.GCID = "player-28";          // the Play Games id a signed-in player has
                HomeScene.Add<HomeUIController>();
                HomeScene.Add<HomeStatesBarController>();
                HomeScene.Add<PlayerSimple>();
                HomeScene.Add<StoreUIController>();
                HomeScene.Add<PvPRewardListController>(r => r._nextObj = Child(r.gameObject, "next"));
                HomeScene.Add<PvPRankController>();
                PvPUIController lobby = HomeScene.Add<PvPUIController>(l =>
                {
                    l._lobbyObj = Child(l.gameObject, "lobby");
                    l._practiceObj = Child(l.gameObject, "practice");
                });
                EngineHost.Run(2);

                HomeScene.Show(lobby.handCtrl);
                PvPManager.Instance.enterPvPLobby();             // the main menu's PvP button, once signed in
                Http.RunUntil(() => GeneralPopup()._leftButton.controlIsEnabled);
                HomeScene.Tap(GeneralPopup()._leftButton);       // "bind this account?" yes
                Http.RunUntil(() => lobby.IsShowing);
                Http.RunUntil(() => PvPManager.Instance.Score > 0, 100);   // the daily score, while the week's ranking is open

                Assert.True(PvPManager.Instance.HasEnterPvP);
                Assert.False(string.IsNullOrEmpty(PvPManager.Instance.UserID));
                Assert.Equal(PvPManager.Instance.MaxTimes, PvPManager.Instance.LeftTimes);
                Assert.Equal(PvPManager.Instance.Score + "", lobby._scoreNum.Text);
                Assert.InRange(PvPManager.Instance.Score, 0, 50);
            }
            finally
            {
                GameServer.Stop();
            }
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        static GeneralPopupControl GeneralPopup()
        {
            return (GeneralPopupControl)Object.FindObjectOfType(typeof(GeneralPopupControl));
        }
    }
}
