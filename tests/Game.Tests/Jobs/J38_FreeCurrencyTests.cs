using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J38_FreeCurrencyTests : GameTest
    {
        [Fact]
        public void TapjoyPointsEarnedOnTheOfferWallAreCreditedToTheWallet()
        {
            GameManager game = Boot.BehindSignatureCheck();
            EngineHost.Run(5);
            int before = GWalletHelper.LocalHardCurrency;

            // The offer-wall plugin calls back by name on the object it was given at init (GameManager's).
            game.gameObject.SendMessage("onTapjoyPointsReceived", "30");

            Assert.Equal(before + 30, GWalletHelper.LocalHardCurrency);
            Assert.Equal(before + 30, game.PlayerProfile.CurrentHardCurrency);
            Assert.Contains("GWalletHelper.AddCurrency(30, CREDIT_TAPJOY_AWARD, Tapjoy)", PluginCalls.Sent);
        }
    }
}
