/*
 * Two boot tests: an unsigned copy requests a quit during Awake, while a game started behind the
 * signature check keeps running, writes its save file and holds some soft currency.
 */
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J01_LaunchTests : GameTest
    {
        [Fact]
        public void BootRunsUpToTheSignatureCheckAndTheGameQuits()
        {
            EnterPointScene.Create();

            // The unsigned copy fails the check and quits; Awake still ends, as Unity's Quit takes effect after it.
            Assert.True(EngineHost.QuitRequested);
            Assert.Equal(1, GameManager.Instance.PlayerProfile.CurrentLevel);
            Assert.Equal(0, EngineHost.Run(30));
        }

        [Fact]
        public void BehindTheCheckANewGameIsSavedAndTheGameGoesOn()
        {
            GameManager game = Boot.BehindSignatureCheck();
            // The save file and currency are checked only after these sixty frames have run.
            EngineHost.Run(60);

            Assert.False(EngineHost.QuitRequested);
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(AJavaTools.GameInfo.GetFilesPath(), "savegame")));
            Assert.True(game.PlayerProfile.CurrentSoftCurrency > 0);
        }
    }
}
