using Xunit;

namespace Game.Tests
{
    /// <summary>The level-end score and rank (GameManager.CountFinalScore) and the best rank kept per stage.</summary>
    public class ScoreRankTests : GameTest
    {
        // GameConst: 10 a second under the time goal (full marks at half of it), 10 a combo hit (50 counted for the
        // rank's full marks), -2 a hit taken; rank S above 90 %, A 75, B 60, C 45, D 30, else E.
        [Theory]
        [InlineData("tower_01_level_01_normal", 75f, 50, 0, 2200, "S")]   // goal 150 s, reward 200: all full marks
        [InlineData("tower_01_level_01_normal", 100f, 20, 10, 1630, "B")] // 1250 + 200 + 200 - 20 of 2200
        [InlineData("tower_01_level_01_normal", 300f, 0, 100, 0, "E")]    // late and beaten: never below 0
        [InlineData("dungeon_01_level_03", 240f, 0, 0, 4800, "B")]         // dungeon floor 3 is loop 2: time and reward doubled
        public void FinalScoreAndRank(string stageId, float playTime, int maxCombo, int hitsTaken, int total, string rank)
        {
            GameManager game = Boot.BehindSignatureCheck();
            game.SelectedStageId = stageId;
            game.LevelPlayTime = playTime;
            game.MaxComboHit = maxCombo;
            game.DamageTotal = hitsTaken;

            int timeScore, combatScore, levelScore, comboScore, totalScore, passTime;
            string gotRank;
            game.CountFinalScore(out timeScore, out combatScore, out levelScore, out comboScore, out totalScore, out gotRank, out passTime);

            Assert.Equal(total, totalScore);
            Assert.Equal(rank, gotRank);
            Assert.Equal((int)playTime, passTime);
        }

        [Fact]
        public void EachFinishIsCountedAndTheBestRankKept()
        {
            PlayerProfile profile = Boot.BehindSignatureCheck().PlayerProfile;

            profile.ChangeLevelRank("tower_01_level_02_normal", "C");
            profile.ChangeLevelRank("tower_01_level_02_normal", "A");
            profile.ChangeLevelRank("tower_01_level_02_normal", "E");

            Assert.Equal("A", profile.GetLevelRank("tower_01_level_02_normal"));
            Assert.Equal(3, profile.LevelPlayerTimes["tower_01_level_02_normal"]);
            Assert.Equal(string.Empty, profile.GetLevelRank("tower_01_level_03_normal"));
        }
    }
}
