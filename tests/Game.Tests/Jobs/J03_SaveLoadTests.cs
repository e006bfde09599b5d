using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J3: progress is saved at the end of the frame in which a change asks for it, and the next launch loads
    /// it (cloud save answers "not signed in" here, so the local file is what holds it).</summary>
    public class J03_SaveLoadTests : GameTest
    {
        [Fact]
        public void ProgressSavedAtTheEndOfTheFrameIsLoadedByTheNextLaunch()
        {
            GameManager game = HomeScene.Enter();
            string file = Path.Combine(AJavaTools.GameInfo.GetFilesPath(), "savegame");
            PlayerProfile profile = game.PlayerProfile;
            ItemData sword = game.ItemDatabase["weapon_sword_02"];
            profile.EquipItem(sword, profile.PlayerInventory.AddItem(sword, null, UiUtils.GetAttList(sword)));
            profile.UnlockLevel("tower_01_level_02_normal", 1);
            profile.AddSoftCurrency(250);                 // a reward: asks GameManager.Save()
            int softCurrency = profile.CurrentSoftCurrency;
            Assert.NotEqual(softCurrency, SavedSoftCurrency(file));

            EngineHost.RunFrame();                        // LateUpdate saves
            Assert.Equal(softCurrency, SavedSoftCurrency(file));

            EngineHost.Reset();                           // the game closes; the next launch reads the file
            profile = Boot.BehindSignatureCheck().PlayerProfile;
            Assert.Equal(softCurrency, profile.CurrentSoftCurrency);
            Assert.True(profile.IsLevelUnLocked("tower_01_level_02_normal"));
            Assert.NotNull(profile.GetEquippedItemInfo(sword._class));
        }

        static int SavedSoftCurrency(string file)
        {
            SaveDocument saved = SaveDocument.Load(file);
            return saved == null ? -1 : (int)((SaveObject)saved.Root["PlayerProfile"])["SoftCurrency"];
        }
    }
}
