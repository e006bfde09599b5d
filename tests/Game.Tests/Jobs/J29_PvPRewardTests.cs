using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J29: the PvP lobby's reward list pays the daily hard-currency reward once the day's duels reach the
    /// target, and only once.</summary>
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

            game.PlayerProfile.DailyPvPTime = pvp.DailyRewardTimes - 1;
            lobby.show();
            Assert.False(rewards._dailyRewardBtn.controlIsEnabled);

            game.PlayerProfile.DailyPvPTime = pvp.DailyRewardTimes;      // the day's last counted duel
            lobby.onSetDaily();
            HomeScene.Tap(lobby._rewardBtn);
            Assert.True(rewards._dailyRewardBtn.controlIsEnabled);
            Assert.Equal(pvp.DailyRewardTimes + "/" + pvp.DailyRewardTimes, rewards._dailyRewardProcess.Text);

            int hc = game.PlayerProfile.CurrentHardCurrency;
            HomeScene.Tap(rewards._dailyRewardBtn);
            Assert.Equal(hc + pvp.DailyReward, game.PlayerProfile.CurrentHardCurrency);
            Assert.True(game.PlayerProfile.HasGetPvPDailyReward);

            lobby.onSetDaily();
            Assert.False(rewards._dailyRewardBtn.controlIsEnabled);
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }
    }
}
