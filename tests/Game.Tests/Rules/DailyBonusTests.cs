using System;
using Xunit;

namespace Game.Tests
{
    /// <summary>The daily bonus: one reward a day, the streak grows day by day, breaks after a missed day, and the
    /// last reward repeats once the streak passes the table.</summary>
    public class DailyBonusTests : GameTest
    {
        [Theory]
        [InlineData(1, 0.5, 1, -1)]   // same day: nothing
        [InlineData(1, 1.01, 2, 1)]   // next day: day 2's reward
        [InlineData(3, 3.0, 1, 0)]    // a missed day: back to day 1
        [InlineData(7, 1.01, 8, 6)]   // past the table: its last reward again
        public void TheStreakPicksTheReward(int combo, double daysSinceClaim, int comboAfter, int reward)
        {
            GameManager game = HomeScene.Enter();
            HomeScene.Home();
            HomeScene.Add<DailyBonusUIControler>();
            PlayerProfile profile = game.PlayerProfile;
            profile.DailyBonusCombo = combo;
            profile.LastDailyBonusTime = DateTime.Now.AddDays(-daysSinceClaim);
            int sc = profile.CurrentSoftCurrency, hc = profile.CurrentHardCurrency, items = profile.PlayerInventory.Inventory.Count;

            DailyBonusManager.Instance.CheckDailyBonus();

            Assert.Equal(comboAfter, profile.DailyBonusCombo);
            DailyBonusData data = reward < 0 ? null : DailyBonusManager.Instance.DataList.Items[reward];
            Assert.Equal(sc + (data != null && data._type == DailyBonusRewardType.GOLD ? data._amount : 0), profile.CurrentSoftCurrency);
            Assert.Equal(hc + (data != null && data._type == DailyBonusRewardType.HC ? data._amount : 0), profile.CurrentHardCurrency);
            Assert.Equal(items + (data != null && data._type == DailyBonusRewardType.ITEM ? 1 : 0), profile.PlayerInventory.Inventory.Count);
        }
    }
}
