/*
 * Puts at least the hard currency cap into the wallet and then asks for the PvP lobby. The profile
 * must be marked invalid, the mode must stay single play and PvP must stay off.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J42_DataValidationTests : GameTest
    {
        [Fact]
        public void AWalletAboveTheHardCurrencyCapFlagsTheProfileAndKeepsThePlayerOutOfPvP()
        {
            GameManager game = HomeScene.Enter();
            HomeUIController home = HomeScene.Add<HomeUIController>();
            EngineHost.Run(2);
            game.PlayerProfile.ServerAreaHaveSelected = true;
            // Adding exactly HcLimited to the starting balance brings the wallet to at least the
            // cap.
            GWalletHelper.AddCurrency(game.LateGameConst.HcLimited, "CREDIT_IN_GAME_AWARD", "test");

            home.DoGotoPVPLobby();

            Assert.False(game.PlayerProfile.IsDataValid);
            Assert.Equal(GameManager.GameMode.SinglePlay, game.SelectedGameMode);
            Assert.False(NetworkManager.Instance.IsPVPEnabled);
        }
    }
}
