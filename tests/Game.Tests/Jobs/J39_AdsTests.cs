using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J39_AdsTests : GameTest
    {
        [Fact]
        public void EveryEighthFeaturedAppCallbackAsksForAFullScreenAdThatNeverShowsHere()
        {
            GameManager game = Boot.BehindSignatureCheck();
            EngineHost.Run(5);

            // The ad plugin calls back by name on GameManager's object each time a featured app is shown.
            for (int i = 0; i < 7; i++)
                game.gameObject.SendMessage("showFeaturedApp");
            Assert.Equal(7, game.PlayerProfile.FeaturedAppCount);
            Assert.DoesNotContain("AAds.Tapjoy.ShowFullScreenAd()", PluginCalls.Sent);

            game.gameObject.SendMessage("showFeaturedApp");

            Assert.Equal(0, game.PlayerProfile.FeaturedAppCount);
            Assert.Single(PluginCalls.Sent, c => c == "AAds.Tapjoy.ShowFullScreenAd()");
        }
    }
}
