/*
 * Tests the PvP lobby's reward parts. The first test sets the day's duel count one short of the
 * target and then to it, refreshing the lobby each time. The reward button must enable only at the
 * target, pay the daily hard currency once, and be disabled afterwards. The second test starts a
 * local game server with its clock moved to a Wednesday, enters the lobby and accepts the bind
 * popup. After a score arrives it opens the rank screen and checks the top reward, the first
 * reward row and the pad focus.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J29: the PvP lobby's reward list pays the daily hard-currency reward once the day's duels reach the
    /// target, and only once; the rank screen opens with the top 1 reward and the reward rows.</summary>
    public class J29_PvPRewardTests : GameTest
    {
        [Fact]
        public void TheDailyRewardOpensAfterTheDaysDuelsAndPaysOnce()
        {
            GameManager game = HomeScene.Enter();
            HomeScene.Add<HomeStatesBarController>();
            PvPRewardListController rewards = HomeScene.Add<PvPRewardListController>(r => r._nextObj = Child(r.gameObject, "next"));
            PvPUIController lobby = HomeScene.Add<PvPUIController>(l =>
            {
                l._lobbyObj = Child(l.gameObject, "lobby");
                l._practiceObj = Child(l.gameObject, "practice");
            });
            EngineHost.Run(2);
            PvPManager pvp = PvPManager.Instance;

            // One duel short of DailyRewardTimes, so the button must stay disabled after show.
            game.PlayerProfile.DailyPvPTime = pvp.DailyRewardTimes - 1;
            lobby.show();
            Assert.False(rewards._dailyRewardBtn.controlIsEnabled);

            game.PlayerProfile.DailyPvPTime = pvp.DailyRewardTimes;      // the day's last counted duel
            // With the count at the target, onSetDaily is called and the lobby's reward button
            // tapped; with a target of 5 the progress text must then read 5/5.
            lobby.onSetDaily();
            HomeScene.Tap(lobby._rewardBtn);
            Assert.True(rewards._dailyRewardBtn.controlIsEnabled);
            Assert.Equal(pvp.DailyRewardTimes + "/" + pvp.DailyRewardTimes, rewards._dailyRewardProcess.Text);

            int hc = game.PlayerProfile.CurrentHardCurrency;
            HomeScene.Tap(rewards._dailyRewardBtn);
            Assert.Equal(hc + pvp.DailyReward, game.PlayerProfile.CurrentHardCurrency);
            Assert.True(game.PlayerProfile.HasGetPvPDailyReward);

            // A second refresh after payment, with HasGetPvPDailyReward now set, must leave the
            // button disabled.
            lobby.onSetDaily();
            Assert.False(rewards._dailyRewardBtn.controlIsEnabled);
        }

        [Fact]
        public void TheRankScreenOpensWithTheTopRewardAndTheRewardRows()
        {
            GameServer.Start(GameServer.DefaultPort);
            // A Wednesday on the server: this week's ranking is open (it settles from Monday 00:00 UTC for 20 minutes).
            GameServer.ClockOffset = System.TimeSpan.FromDays(((int)System.DayOfWeek.Wednesday - (int)System.DateTime.UtcNow.DayOfWeek + 7) % 7);
            // The finally block stops the server even when an assertion fails, so a later test can
            // start it again on the default port.
            try
            {
                GameManager game = HomeScene.Enter();
                game.PlayerProfile.ServerAreaHaveSelected = true;
                HttpManager.Instance.GCID = "player-29";          // a signed-in player
                HomeScene.Add<HomeUIController>();
                HomeScene.Add<HomeStatesBarController>();
                HomeScene.Add<PlayerSimple>();
                HomeScene.Add<StoreUIController>();
                HomeScene.Add<PvPRewardListController>(r => r._nextObj = Child(r.gameObject, "next"));
                PvPRankController rank = HomeScene.Add<PvPRankController>(r =>
                {
                    // Each rank row prefab gets a name child with a mesh renderer, and the screen
                    // gets ten name materials for its rows.
                    PvPRankItemController row = HomeScene.Prefab<PvPRankItemController>();
                    row._name = Child(row.gameObject, "name");
                    row._name.AddComponent<MeshRenderer>();
                    r._itemPrefab = row.gameObject;
                    r._nameMats = new Material[10];
                    PvPRankRewardItem reward = HomeScene.Prefab<PvPRankRewardItem>();
                    reward.gameObject.AddComponent<UIListItemContainer>();
                    r._listItemPrefab = reward.gameObject;
                    r._back.gameObject.AddComponent<ButtonLink>();
                    r._rewardWeek = Child(r.gameObject, "week");
                    r._rewardAllTime = Child(r.gameObject, "all time");
                    r._rewardCongrats = Child(r.gameObject, "congrats");
                    // The chain runs from the list to the last-week tab to the this-week tab
                    // through _prevHandCtrl; the last assertion expects the this-week tab to hold
                    // the pad focus once the screen opens.
                    r.handCtrl._prevHandCtrl = Pad(r._lastWeekTab.gameObject);      // the pad's chain: this week, last week, the list
                    r.handCtrl._prevHandCtrl._prevHandCtrl = Pad(r._thisWeekTab.gameObject);
                });
                PvPUIController lobby = HomeScene.Add<PvPUIController>(l =>
                {
                    l._lobbyObj = Child(l.gameObject, "lobby");
                    l._practiceObj = Child(l.gameObject, "practice");
                });
                EngineHost.Run(2);

                HomeScene.Show(lobby.handCtrl);
                PvPManager.Instance.enterPvPLobby();             // into the lobby, bound, with the day's score
                Http.RunUntil(() => GeneralPopup()._leftButton.controlIsEnabled);
                HomeScene.Tap(GeneralPopup()._leftButton);
                // A positive score shows the lobby has the server's record before the rank button
                // is tapped.
                Http.RunUntil(() => PvPManager.Instance.Score > 0);
                HomeScene.Tap(lobby._rankBtn);
                Http.RunUntil(() => rank.isShow());
                EngineHost.Run(1);

                // The top 1 reward: rank 1's hard currency and free boxes, and the server's top item.
                Assert.Equal("500", rank._top1Hc.Text);
                Assert.Equal(string.Format(LanguageTextManager.GetString("IDS_PVP_RANK_MBOX_FREE"), 3), rank._top1FreeMbox.Text);
                Assert.NotNull(rank._iconAnchor.Find("icon"));
                PvPRankRewardItem rows = rank._rewardList.GetItem(0).gameObject.GetComponent<PvPRankRewardItem>();
                // Read from these strings, the first reward row covers ranks 2 to 10 and hard
                // currency from 300 down to 200.
                Assert.Equal("# 2 - 10", rows._rank.Text);
                Assert.Equal("300 - 200", rows._hc.Text);
                Assert.Same(rank._thisWeekTab.GetComponent<HandControl>(), IGMPadCtrlManager.Instance.CurPadCtrl);
            }
            finally
            {
                GameServer.Stop();
            }
        }

        static GeneralPopupControl GeneralPopup()
        {
            return (GeneralPopupControl)Object.FindObjectOfType(typeof(GeneralPopupControl));
        }

        /// <summary>
        /// Adds a pad control to the object, passes it through HomeScene.Fill with 1, and returns
        /// it for linking into the chain.
        /// </summary>
        static HandControl Pad(GameObject go)
        {
            HandControl pad = go.AddComponent<HandControl>();
            HomeScene.Fill(pad, 1);
            return pad;
        }

        /// <summary>
        /// Makes an empty named object under the given parent, used for the lobby, practice, next
        /// and rank screen sub-objects.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }
    }
}
