using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Quest progress: a daily quest counts from the baseline kept when the day's set was drawn, a quest chain
    /// counts the player's totals.</summary>
    public class DailyMissionTests : GameTest
    {
        [Fact]
        public void DailyQuestsCountFromTheirBaselineChainsFromTotals()
        {
            GameManager game = Boot.BehindSignatureCheck();
            PlayerProfile profile = game.PlayerProfile;
            // Today's set was drawn when the player had killed 5 skeletons.
            profile.DailyMissions = new Dictionary<string, int> { { "daily_kill_20", 5 } };
            profile.LastDailyMissionRefreshTime = BossRushManager.Instance.getRefreashTime();
            for (int i = 0; i < 24; i++) profile.AddKill("skeleton");
            MissionManager missions = MissionManager.Instance;
            missions.checkRefreash();
            MissionData daily = Assert.Single(missions.getDailyMissionList());

            missions.CheckMission();
            Assert.Equal(19, missions.getDailyMissionTargetNumber(daily));
            Assert.False(profile.MissionIsFinished("daily_kill_20"));
            Assert.True(profile.MissionIsFinished("kill_skeleton_1"));     // 10 in total
            Assert.False(profile.MissionIsFinished("kill_skeleton_2"));    // 50 in total

            profile.AddKill("skeleton");
            missions.CheckMission();
            Assert.True(profile.MissionIsFinished("daily_kill_20"));
            Assert.Equal(20, missions.getDailyMissionTargetNumber(daily));
        }
    }
}
