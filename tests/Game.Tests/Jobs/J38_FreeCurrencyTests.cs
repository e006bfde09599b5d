using System.Reflection;
using UnityEngine;
using Zenmetor.Plugins.AAds;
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

            // A watched video ad: the plugin raises its award event, which GameManager's Awake subscribed to.
            VideoAdsAwardEventArgs award = new VideoAdsAwardEventArgs();
            award.Sum = 5;
            award.Rewards.Add(new VideoAdsReward { Network = "adcolony", Currency = "gems", Amount = 5 });
            object awarded = typeof(VideoAds).GetField("VideoAdsAwarded", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            ((System.EventHandler<VideoAdsAwardEventArgs>)awarded)(null, award);

            Assert.Equal(before + 35, game.PlayerProfile.CurrentHardCurrency);
            Assert.Contains("GWalletHelper.AddCurrency(5, CREDIT_AD_COLONY_AWARD, Video ad: network='adcolony', currency='gems')", PluginCalls.Sent);
            Assert.Equal("5 gems awarded!", popup._message.Text);
        }
    }
}
