/*
 * Checks BossRushManager's stage lookup and rewards, then checks its daily run count. getIndex
 * finds a stage's slot, and a hard mode id ending in "_h" maps to the same slot. getReward returns
 * an amount and whether it is paid in hard currency. finishLevel counts runs up to the daily
 * maximum. After checkReset, the runs are restored only when the server time has passed the
 * refresh hour since the last refresh.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Boss rush stages, rewards and daily runs (BossRushManager on data/BossRushLevelDataList: refresh at 05:00).</summary>
    public class BossRushTests : GameTest
    {
        [Fact]
        public void RunsCountUpToTheDailyMaximumAndResetAfterTheRefreshHour()
        {
            GameManager game = Boot.BehindSignatureCheck();
            BossRushManager rush = BossRushManager.Instance;

            // A tower level that is not a boss rush stage gives -1.
            Assert.Equal(1, rush.getIndex("dungeon_05_level_02"));
            Assert.Equal(-1, rush.getIndex("tower_01_level_01_normal"));
            bool isHc;
            // Slot 1 pays 1500 in soft currency, and slot 2 pays 10 in hard currency.
            Assert.Equal(1500, rush.getReward(out isHc, 1));
            Assert.False(isHc);
            Assert.Equal(10, rush.getReward(out isHc, 2));
            Assert.True(isHc);
            game.SelectedTowerId = "dungeon_05";
            game.IsHardMode = true;
            // With hard mode on, getLevelId adds "_h" to the stage id.
            Assert.Equal("dungeon_05_level_02_h", rush.getLevelId(1));
            Assert.Equal(1, rush.getIndex("dungeon_05_level_02_h"));
            game.IsHardMode = false;

            // Three finishes still count as two, because the count stops at the daily maximum.
            for (int i = 0; i < 3; i++) rush.finishLevel(1);   // two runs a day on this stage
            Assert.Equal(2, rush.getFinishCount(1));
            Assert.Equal(0, rush.getRemainTimes(1));

            // Server time (seconds since 1970) at 12:00 local time: past today's 05:00, so the runs reset once.
            DateTime noon = DateTime.Today.AddHours(12);
            // Local noon is converted to UTC and then to seconds since the Unix epoch, which is
            // the form ServerTime takes.
            game.ServerTime = (int)(noon.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            // Pairs the new ServerTime with the current realtime, so GameManager's current server
            // time starts from noon.
            game.RealtimeSinceStartupForServerTime = Mathf.FloorToInt(Time.realtimeSinceStartup);
            rush.checkReset();
            Assert.Equal(2, rush.getRemainTimes(1));
            // The last refresh is recorded as today's 05:00, not as the time of the check.
            Assert.Equal(DateTime.Today.AddHours(5), game.PlayerProfile.LastBossRushRefreshTime);

            rush.finishLevel(1);
            // One hour later is still past the same 05:00, so checkReset leaves the run used after
            // the reset in place.
            game.ServerTime += 3600;
            rush.checkReset();
            Assert.Equal(1, rush.getRemainTimes(1));
        }
    }
}
