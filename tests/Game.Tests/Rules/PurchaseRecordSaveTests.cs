/*
 * Checks that a purchase made through PlayerProfile.BuyIAP is saved, read back by Load and saved
 * again. It then opens the save file directly and checks that it holds exactly one record with the
 * same fields.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Purchase records kept by PlayerProfile.BuyIAP survive GameManager's save and load.</summary>
    public class PurchaseRecordSaveTests : GameTest
    {
        [Fact]
        public void PurchaseRecordsSurviveSaveAndLoad()
        {
            Boot.BehindSignatureCheck();
            GameManager game = GameManager.Instance;
            // The record keeps the product id, the price string under "type", 120 under "hc" and
            // the profile's current level.
            game.PlayerProfile.BuyIAP("com.zenmetor.ewarriors2.hc_20", "$4.99", 4.99f, 120, 0);
            Assert.True(game.SaveImmediately());

            // Loading reads the record back into the profile; saving again writes it out again.
            Assert.True(game.Load());
            Assert.True(game.SaveImmediately());

            SaveDocument saved = SaveDocument.Load(Path.Combine(Application.persistentDataPath, "savegame"));
            SaveArray records = ((SaveObject)saved.Root["PlayerProfile"])["IAPRecords"] as SaveArray;
            Assert.NotNull(records);
            int count = 0;
            foreach (SaveObject record in records)
            {
                count++;
                Assert.Equal("com.zenmetor.ewarriors2.hc_20", (string)record["ID"]);
                Assert.Equal("$4.99", (string)record["type"]);
                Assert.Equal(120, (int)record["hc"]);
                Assert.Equal(game.PlayerProfile.CurrentLevel, (int)record["level"]);
            }
            // Exactly one record, so loading and saving again must not duplicate it.
            Assert.Equal(1, count);
        }
    }
}
