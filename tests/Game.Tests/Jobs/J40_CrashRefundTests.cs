using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J40_CrashRefundTests : GameTest
    {
        [Fact]
        public void HardCurrencySpentInAFightThatCrashedIsRefundedAtTheNextLaunch()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal");
            GWalletHelper.AddCurrency(GameManager.Instance.LateGameConst.AttackBuffPrice, "CREDIT_IN_GAME_AWARD", "test");
            int before = GWalletHelper.LocalHardCurrency;

            combat._pauseWindow.OnBuyAttackBuff();
            Assert.True(GWalletHelper.LocalHardCurrency < before);

            // The app dies in the fight: nothing else runs; the next launch boots from what was stored.
            EngineHost.Reset();
            Boot.BehindSignatureCheck();

            Assert.Equal(before, GWalletHelper.LocalHardCurrency);
            Assert.Equal(0, PlayerPrefs.GetInt("CrashHc", 0));
        }
    }
}
