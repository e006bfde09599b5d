/*
 * Checks two ways to earn free gems from the home screen: rating the game, and the offer wall
 * behind the store's free-gems button.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FreeCurrencyTests : GameTest
    {
        [Fact]
        public void RatingTheGameOnAGooglePlayBuildEarnsFiveGemsAndOpensTheStorePage()
        {
            HomeScene.Enter();
            SummaryUIController summary = HomeScene.Add<SummaryUIController>();
            int before = GWalletHelper.LocalHardCurrency;

            // Rating pays 5 hard currency and opens only the rate page.
            summary.DoRate(); // the rate prompt's OK button

            Assert.Equal(before + 5, GWalletHelper.LocalHardCurrency);
            Assert.Equal(new[] { LocalizationHelper.getRateGameURL }, EngineHost.OpenedUrls);
        }

        [Fact]
        public void TheFreeGemsOfferWallOpensOnlyWhileAThousandMoreGemsStayUnderTheCap()
        {
            GameManager game = HomeScene.Enter();
            StoreUIController store = HomeScene.Add<StoreUIController>();
            HomeScene.Show(store.handCtrl);
            const string wall = "Advertising.LaunchGetFreeCredits()";

            // At cap − 999, another 1000 would pass HcLimited, so the wall stays shut. At cap −
            // 1000 it would land exactly on the cap, so the wall opens.
            GWalletHelper.LocalHardCurrency = game.LateGameConst.HcLimited - 999;
            store.FreeGemsTapped();
            Assert.DoesNotContain(wall, PluginCalls.Sent);

            GWalletHelper.LocalHardCurrency = game.LateGameConst.HcLimited - 1000;
            store.FreeGemsTapped();
            Assert.Contains(wall, PluginCalls.Sent);
        }
    }
}
