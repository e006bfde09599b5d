/*
 * Opens the PvP lobby from the main menu with no Play Games sign-in. A "Sign-in Required" popup
 * must appear, PvP must stay off and no PVP_Player_Choice event may be logged.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J47_SocialTests : GameTest
    {
        [Fact]
        public void WithoutPlayGamesTheRankedPvPButtonAsksForSignInAndGoesNoFurther()
        {
            HomeScene.Enter();
            MainMenuController menu = HomeScene.Add<MainMenuController>();

            menu.gotoPvPLobby();

            GeneralPopupControl popup = (GeneralPopupControl)Object.FindObjectOfType(typeof(GeneralPopupControl));
            Assert.Equal("Sign-in Required", popup._message.Text);
            Assert.False(NetworkManager.Instance.IsPVPEnabled);
            // No event name containing PVP_Player_Choice means the flow stopped before a choice
            // was made.
            Assert.DoesNotContain(PluginCalls.Sent, c => c.Contains("PVP_Player_Choice"));
        }
    }
}
