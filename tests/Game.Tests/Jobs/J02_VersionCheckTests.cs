using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J2: with bundles on, the way to a lobby first reads the version file; a newer app that must be
    /// installed stops it and offers the update, whose Yes relaunches the game.</summary>
    public class J02_VersionCheckTests : GameTest
    {
        [Fact]
        public void ARequiredNewerAppStopsTheWayToTheLobbyAndOffersTheUpdate()
        {
            GameManager game = HomeScene.Enter();
            HomeUIController home = HomeScene.Add<HomeUIController>();
            EngineHost.RunFrame();
            // The bundle server's version file (its address in the PlayerPrefs that GameConst fills) says 1.1.0 is
            // out and required; this build is 1.0.0. The bootstrap's AppManager runs with bundles on.
            File.WriteAllText(Path.Combine(PersistentDir, "version_android_1.0.0.json"), "{\"app_version\": \"1.1.0\", \"app_required\": true}");
            PlayerPrefs.SetString("_versionUrl", Path.Combine(PersistentDir, "version_{0}_{1}{2}.json"));
            PlayerPrefs.SetInt("_useVersionUrl", 1);
            AppManager.Instance.BundlesEnabled = true;

            home.gotoPvPLobby();
            GeneralPopupControl popup = Object.FindObjectOfType(typeof(GeneralPopupControl)) as GeneralPopupControl;
            Assert.Equal(LanguageTextManager.GetString("IDS_MULTI_CHECK_NETWORK"), popup._message.Text);
            HomeScene.RunUntil(() => popup._message.Text != LanguageTextManager.GetString("IDS_MULTI_CHECK_NETWORK"));

            Assert.True(AppManager.Instance.RestartNeeded);
            Assert.Equal(LanguageTextManager.GetString("IDS_MULTI_NEW_UPDATE"), popup._message.Text);
            Assert.NotEqual(GameManager.GameMode.SinglePlay, game.SelectedGameMode);
            HomeScene.Tap(popup._leftButton);       // Yes
            Assert.Contains("AJavaTools.Util.RelaunchGame()", PluginCalls.Sent);
        }
    }
}
