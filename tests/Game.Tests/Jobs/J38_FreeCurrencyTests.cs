using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J38_FreeCurrencyTests : GameTest
    {
        [Fact]
        public void TapjoyPointsEarnedOnTheOfferWallAreCreditedToTheWalletAndAnnounced()
        {
            GameManager game = HomeScene.Enter();
            StoreUIController store = HomeScene.Store();
            HomeScene.Show(store.handCtrl);
            int before = game.PlayerProfile.CurrentHardCurrency;

            // Back from the offer wall, the plugin calls back by name on the object it was given at init (GameManager's).
            game.gameObject.SendMessage("onTapjoyPointsReceived", "30");

            Assert.Equal(before + 30, game.PlayerProfile.CurrentHardCurrency);
            Assert.Contains("GWalletHelper.AddCurrency(30, CREDIT_TAPJOY_AWARD, Tapjoy)", PluginCalls.Sent);
            GeneralPopupControl popup = (GeneralPopupControl)Object.FindObjectOfType(typeof(GeneralPopupControl));
            Assert.Equal("30 gems awarded!", popup._message.Text);
        }
    }
}
