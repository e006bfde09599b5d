using Xunit;

namespace Game.Tests
{
    /// <summary>PvP scoring: the ranked score change of a duel (PvPManager.computeScore through SimCalc, with the
    /// win streak bonus of PvPDataList), the match result from the rounds, and the practice soft-currency bonus.</summary>
    public class PvPScoreTests : GameTest
    {
        [Theory]
        [InlineData(PvPManager.Result.E_WIN, 600, 600, 0, 0, 51, -76)]      // even: high scores lose 1.5x
        [InlineData(PvPManager.Result.E_WIN, 300, 400, 3, 0, 193, -61)]     // low winner gains 3x, +10 for a 3 streak
        [InlineData(PvPManager.Result.E_WIN, 3000, 100, 12, 0, 51, -1)]     // the gap is clamped to 500; +50 streak
        [InlineData(PvPManager.Result.E_LOSE, 50, 40, 0, 5, -1, 181)]       // a loser under 100 loses 1; winner's streak 5: +25
        [InlineData(PvPManager.Result.E_LOSE, 800, 900, 0, 0, -61, 41)]
        [InlineData(PvPManager.Result.E_DRAW, 500, 700, 4, 4, 0, 0)]
        public void ARankedDuelMovesBothScores(PvPManager.Result result, int self, int other, int selfStreak, int otherStreak,
            int selfChange, int otherChange)
        {
            GameManager game = Boot.BehindSignatureCheck();
            PvPManager pvp = PvPManager.Instance;
            pvp.Score = self;
            pvp.OtherRankScore = other;
            pvp.OtherWinningStreak = otherStreak;
            game.PlayerProfile.PvPWinningStreak = selfStreak;

            int selfDelta = 0, otherDelta = 0, selfBonus = 0, otherBonus = 0;
            pvp.SimCalc(result, self, other, ref selfDelta, ref otherDelta, ref selfBonus, ref otherBonus);

            Assert.Equal(selfChange, selfDelta);
            Assert.Equal(otherChange, otherDelta);
        }

        [Fact]
        public void ThePracticeDuelWonOnRoundsPaysThePracticeBonusAndSpendsEnergy()
        {
            GameManager game = Boot.BehindSignatureCheck();
            PvPManager pvp = PvPManager.Instance;
            pvp.IsPractice = true;
            pvp.startBattle();

            pvp.roundWinTimes = 1;
            pvp.roundLoseTimes = 1;
            Assert.Equal(PvPManager.Result.E_DRAW, pvp.matchResult);
            pvp.roundLoseTimes = 2;
            Assert.Equal(PvPManager.Result.E_LOSE, pvp.matchResult);
            pvp.roundWinTimes = 3;
            Assert.Equal(PvPManager.Result.E_WIN, pvp.matchResult);

            int sc = game.PlayerProfile.CurrentSoftCurrency;
            int energy = pvp.LeftTimes;
            pvp.Settle();

            Assert.Equal(sc + game.LateGameConst.pvpPracticeScBonusWin, game.PlayerProfile.CurrentSoftCurrency);
            Assert.Equal(energy - 1, pvp.LeftTimes);
            Assert.False(pvp.IsPvPFighting);
            Assert.True(pvp.settleReady);
        }
    }
}
