using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>XP and level-up on the player level table of data/ (PlayerProfile.AddXP), and what a level sets.</summary>
    public class PlayerLevelTests : GameTest
    {
        [Fact]
        public void XpCarriesOverLevelsAndStopsAtTheTopOfTheTable()
        {
            PlayerLevelConfigDataBase table = (PlayerLevelConfigDataBase)EngineHost.LoadAsset(typeof(PlayerLevelConfigDataBase), "PlayerLevelConfigDataBase");
            PlayerProfile profile = new PlayerProfile(new GameObject[11], table);
            List<int> levelUps = new List<int>();
            profile.OnLevelUp += levelUps.Add;

            profile.AddXP(99);                  // level 1 needs 100
            Assert.Equal(1, profile.CurrentLevel);

            profile.AddXP(1 + 160 + 140);       // 100 to level 2, 160 to level 3, 140 of the 280 of level 3
            Assert.Equal(3, profile.CurrentLevel);
            Assert.Equal(new[] { 2, 3 }, levelUps);
            Assert.Equal(0.5f, profile.CurrentXpPercent);
            Assert.Equal(620f, profile.GetCurrentLevelHp());
            Assert.Equal(1, profile.GetReviveHc());

            profile.AddXP(1000000);             // the table ends at level 20
            Assert.Equal(20, profile.CurrentLevel);
            Assert.Equal(1f, profile.CurrentXpPercent);
            Assert.Equal(5, profile.GetReviveHc());
        }
    }
}
