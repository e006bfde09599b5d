/*
 * Sends resume messages to GameManager and checks when the game_launch interstitial is requested.
 * No request may be made below the configured level, one is made once the player is past that
 * level, and no further request is made while a gamepad is enabled.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AdsTests : GameTest
    {
        [Fact]
        public void OnResumeTheLaunchInterstitialIsAskedForOnlyPastItsLevelAndWithoutAGamepad()
        {
            GameManager game = HomeScene.Enter();
            const string ad = "Advertising.ShowInterstitial(game_launch)";

            // Sending false imitates the app coming back from the background.
            game.gameObject.SendMessage("OnApplicationPause", false);
            Assert.DoesNotContain(ad, PluginCalls.Sent);

            // XP is added 1000 at a time until the level is strictly above PlayHavenLevel.
            while (game.PlayerProfile.CurrentLevel <= game.LateGameConst.PlayHavenLevel)
                game.PlayerProfile.AddXP(1000);
            game.gameObject.SendMessage("OnApplicationPause", false);
            Assert.Single(PluginCalls.Sent, c => c == ad);

            GamePadManager.Instance.GamePadEnabled = true;
            game.gameObject.SendMessage("OnApplicationPause", false);
            // The request count must still be one, so the resume with a gamepad added no request.
            Assert.Single(PluginCalls.Sent, c => c == ad);
        }
    }
}
