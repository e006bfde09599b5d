/*
 * Sets the last daily bonus one day and one minute back with a combo of 1, then builds the home
 * screen and runs one frame. The second entry of the bonus list must be paid in gold, the combo
 * must reach 2, and the last bonus time must equal the refresh time from the boss rush manager.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J25_DailyBonusTests : GameTest
    {
        [Fact]
        public void ArrivingHomeTheNextDayPaysTheSecondDaysReward()
        {
            GameManager game = HomeScene.Enter();
            PlayerProfile profile = game.PlayerProfile;
            profile.DailyBonusCombo = 1;
            profile.LastDailyBonusTime = DateTime.Now.AddDays(-1).AddMinutes(-1);
            game.FirstEnterMainMenu = false;
            int sc = profile.CurrentSoftCurrency;

            HomeScene.Add<HomeStatesBarController>();
            HomeScene.Add<DailyBonusUIControler>();
            HomeUIController home = HomeScene.Add<HomeUIController>();
            EngineHost.RunFrame();

            DailyBonusData day2 = DailyBonusManager.Instance.DataList.Items[1];
            Assert.Equal(DailyBonusRewardType.GOLD, day2._type);
            Assert.Equal(2, profile.DailyBonusCombo);
            Assert.Equal(sc + day2._amount, profile.CurrentSoftCurrency);
            Assert.Equal(BossRushManager.Instance.getRefreashTime(), profile.LastDailyBonusTime);
            Assert.True(home.isShowingDailyBonus);
        }
    }
}
