/*
 * Checks deconstruction two ways. Statistically, it draws 3000 element levels for every gear level
 * of the table and compares each level's frequency with its weight share. End to end, it
 * disassembles a temporary inventory holding two swords and two potions.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Deconstructing gear rolls the element's level from the deconstruct table row of the gear's level.</summary>
    public class DeconstructRollTests : GameTest
    {
        [Fact]
        public void ElementLevelsFollowTheRowsWeights()
        {
            Boot.BehindSignatureCheck();
            // A fixed seed keeps the draws, and so the test, repeatable.
            Random.seed = 7;
            DeconstructData[] rows = DeconstructManager.Instance._deconstructDataBase._dataTable;
            const int draws = 3000;
            for (int level = 1; level <= rows.Length; level++)
            {
                int[] weights = rows[level - 1]._weight;
                int total = 0;
                foreach (int w in weights) total += w;
                // Counts are indexed by element level, and level 0 must never be drawn.
                int[] got = new int[weights.Length + 2];
                for (int i = 0; i < draws; i++) got[DeconstructManager.Instance.GetDeconstructElement(level)]++;

                Assert.Equal(0, got[0]);
                for (int e = 1; e <= weights.Length; e++)
                {
                    // A zero weight must never be drawn, and the others must land within 0.04 of
                    // their share; for example, weights 3 and 1 put element 1 between 0.71 and
                    // 0.79.
                    if (weights[e - 1] == 0) Assert.Equal(0, got[e]);
                    else Assert.InRange((double)got[e] / draws, (double)weights[e - 1] / total - 0.04, (double)weights[e - 1] / total + 0.04);
                }
            }
        }

        [Fact]
        public void DisassembledLootBecomesOneElementAPiece()
        {
            GameManager game = Boot.BehindSignatureCheck();
            PlayerProfile profile = game.PlayerProfile;
            ItemData sword = game.ItemDatabase["weapon_sword_01"], potion = game.ItemDatabase["potion_hp"];
            profile.TempInventory.AddItem(sword, profile.TempInventory.CreateItemInfo(), UiUtils.GetAttList(sword));
            profile.TempInventory.AddItem(sword, profile.TempInventory.CreateItemInfo(), UiUtils.GetAttList(sword));
            profile.TempInventory.AddItem(potion, profile.TempInventory.CreateItemInfo(), 2);
            // Counted before disassembly, so the check after it shows the swords did not join the
            // gear.
            int gear = profile.PlayerInventory.GetWeaponAndArmorCount();          // the starter outfit

            profile.TempInventoryDoDisassemble();

            // Each sword gives one element of tier 1 or 2, the potions move to the main inventory,
            // and the temporary inventory ends empty.
            Assert.Equal(2, profile.ElementCount);
            Assert.Equal(2, profile.PlayerInventory.GetElementCount(1) + profile.PlayerInventory.GetElementCount(2));
            Assert.Equal(2, profile.PlayerInventory.GetDrugCount((int)ItemData.DrugType.HPPotion));
            Assert.Equal(gear, profile.PlayerInventory.GetWeaponAndArmorCount());
            Assert.Empty(profile.TempInventory.Inventory);
        }
    }
}
