/*
 * Checks dragon-point awards for three stage and rank pairs, the points at which titles change,
 * and whether a title is unlocked and awarded.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>Renown: dragon points from lair ranks, and the title they reach.</summary>
    public class DragonTitleTests : GameTest
    {
        [Fact]
        public void LairRanksAwardPointsAndPointsReachTitles()
        {
            GameManager game = Boot.BehindSignatureCheck();

            Assert.Equal(100, game.GetDragonPointAward("dungeon_04_level_02_h", "a", false));
            Assert.Equal(68, game.GetDragonPointAward("dungeon_04_level_02", "A", true));
            Assert.Equal(0, game.GetDragonPointAward("tower_01_level_01_normal", "S", false));

            // 99 points still give title_00 and 100 give title_01, so 100 is title_01's threshold.
            Assert.Equal("title_00", game.GetDragonTitleData(99)._id);
            Assert.Equal("title_01", game.GetDragonTitleData(100)._id);
            Assert.Equal("title_03", game.GetDragonTitleData(5000)._id);

            // At 90 points, 10 more reach title_01's 100 and 9 do not. Once a title is reached, it
            // counts as unawarded until it is marked.
            game.PlayerProfile.DragonPoint = 90;
            Assert.False(game.IsNewTitleUnlocked(9));
            Assert.True(game.IsNewTitleUnlocked(10));
            Assert.False(game.IsAnyTitleUnAwarded());
            game.PlayerProfile.DragonPoint = 100;
            Assert.True(game.IsAnyTitleUnAwarded());
            game.MarkTitleBeAwarded("title_01");
            Assert.False(game.IsAnyTitleUnAwarded());
        }
    }
}
