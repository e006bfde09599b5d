/*
 * Buys two pause-window buffs in a fight and checks that their hard-currency cost is kept under
 * PlayerPrefs "CrashHc". Leaving by BackHome zeroes that record, and after a restart the spend
 * stands with nothing given back.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CrashRefundTests : GameTest
    {
        [Fact]
        public void SpendsAddUpInTheLedgerAndLeavingTheLevelNormallyClearsIt()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal");
            Assert.Equal(0, PlayerPrefs.GetInt("CrashHc", 0));
            // The extra 20 makes sure both buffs can be paid for.
            GWalletHelper.AddCurrency(20, "CREDIT_IN_GAME_AWARD", "test");
            int before = GWalletHelper.LocalHardCurrency;

            combat._pauseWindow.OnBuyAttackBuff();
            combat._pauseWindow.OnBuyDefendBuff();
            int spent = before - GWalletHelper.LocalHardCurrency;
            Assert.True(spent > 0);
            Assert.Equal(spent, PlayerPrefs.GetInt("CrashHc", 0));

            combat.BackHome(); // the pause window's main-menu button
            Assert.Equal(0, PlayerPrefs.GetInt("CrashHc", 0));

            EngineHost.Reset();
            Boot.BehindSignatureCheck();
            Assert.Equal(before - spent, GWalletHelper.LocalHardCurrency);
        }
    }
}
