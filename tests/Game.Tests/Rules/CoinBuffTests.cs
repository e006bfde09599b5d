/*
 * Checks how GameManager decides the coin buff. The buff is on only inside its configured window
 * and while the config switch is on, and outside it the effect falls back to 100. A subscription
 * flag forces the buff on at 200. A second test seeds a recorded subscription flag and restore
 * time in PlayerPrefs. On boot, forceDoubleCoin stays set only when the restore time is recent
 * enough, and the stored flag is rewritten to match.
 */
using System;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CoinBuffTests : GameTest
    {
        [Fact]
        public void TheBuffFollowsItsWindowAndSwitchAndTheSubscriptionForcesDoubleCoins()
        {
            GameManager game = Boot.BehindSignatureCheck();
            GameConst c = game.LateGameConst;
            DateTime now = DateTime.Now;

            // A window from an hour ago to an hour ahead contains now, so the configured effect
            // applies.
            Window(game, now.AddHours(-1), now.AddHours(1));
            Assert.True(game.IsCoinBuffOn);
            Assert.Equal(c.coinBuffEffect, game.CoinBuffEffect);

            Window(game, now.AddHours(-2), now.AddHours(-1));
            Assert.False(game.IsCoinBuffOn);
            // 100 is the effect with no buff, meaning normal coins.
            Assert.Equal(100, game.CoinBuffEffect);

            // With the switch off, the buff stays off even inside a window that contains now.
            c.isCoinBuffOn = false;
            Window(game, now.AddHours(-1), now.AddHours(1));
            Assert.False(game.IsCoinBuffOn);

            // A running subscription doubles coins whatever the configured buff says.
            game.forceDoubleCoin = true;
            // Only CheckCoinBuff is called here, so the forced flag alone turns the buff on at
            // 200.
            game.CheckCoinBuff();
            Assert.True(game.IsCoinBuffOn);
            Assert.Equal(200, game.CoinBuffEffect);
        }

        [Theory]
        [InlineData(2, true)]
        [InlineData(8, false)]
        public void ARecordedSubscriptionKeepsDoubleCoinsForSevenDays(int daysAgo, bool doubled)
        {
            // Two earlier launches, each ended at the signature check: this one is not the first.
            for (int i = 0; i < 2; i++)
            {
                // Each loop creates the entry scene and resets the engine, recording one earlier
                // launch that stopped at the signature check.
                EnterPointScene.Create();
                EngineHost.Reset();
            }
            PlayerPrefs.SetString("AndroidLastRecordedDoubleCoinFlag", "true");
            // The restore time is written with DateTime.ToString, 2 or 8 days back, to land on
            // either side of the seven-day limit.
            PlayerPrefs.SetString("AndroidLastRestoreTransactionRequestTime", DateTime.Now.AddDays(-daysAgo).ToString());

            GameManager game = Boot.BehindSignatureCheck();
            EngineHost.Run(2);

            Assert.Equal(doubled, game.forceDoubleCoin);
            // A subscription older than seven days clears the flag to "false" in PlayerPrefs as
            // well as in memory.
            Assert.Equal(doubled ? "true" : "false", PlayerPrefs.GetString("AndroidLastRecordedDoubleCoinFlag"));
        }

        /// <summary>
        /// Writes the window bounds into the config in TimeUtils' split string form, then calls
        /// InitCoinBuff and CheckCoinBuff in turn, so each assertion reflects the window just
        /// written.
        /// </summary>
        static void Window(GameManager game, DateTime start, DateTime end)
        {
            game.LateGameConst.coinBuffStartTime = TimeUtils.ConvertTimeDataToSplitString(start);
            game.LateGameConst.coinBuffEndTime = TimeUtils.ConvertTimeDataToSplitString(end);
            game.InitCoinBuff();
            game.CheckCoinBuff();
        }
    }
}
