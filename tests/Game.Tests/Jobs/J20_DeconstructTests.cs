/*
 * Wins a level while the player's gear inventory is full, so the gear in the loot bag is sold
 * instead of moved. Helms fill the inventory until CanAddToInventory says no. The loot bag then
 * gets two swords, a helm and three potions, and the gear's sale value is worked out. After
 * MissionFinished the test waits for the loot bag to empty. It then checks the price total, the
 * coins, the unchanged gear count, and that the potions still reach the inventory.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J20_DeconstructTests : GameTest
    {
        [Fact]
        public void LootThatOverflowsAFullBagIsSoldForCoins()
        {
            CombatController combat = CombatScene.Enter("tower_01_level_01_normal");
            HomeScene.ItemArt();
            if (combat._combatBag._textNumber.GetComponent<SpriteText>() == null)
                combat._combatBag._textNumber.AddComponent<SpriteText>();   // the bag's "x3" count label
            PlayerProfile profile = GameManager.Instance.PlayerProfile;
            ItemDatabase items = GameManager.Instance.ItemDatabase;
            ItemData sword = items["weapon_sword_01"], helm = items["armor_helm_01"], potion = items["potion_hp"];
            while (profile.CanAddToInventory())
                profile.PlayerInventory.AddItem(helm, profile.PlayerInventory.CreateItemInfo(), UiUtils.GetAttList(helm));
            int bag = profile.PlayerInventory.GetWeaponAndArmorCount();

            // The level's loot bag: two pieces of gear and a potion.
            profile.TempInventory.AddItem(sword, profile.TempInventory.CreateItemInfo(), UiUtils.GetAttList(sword), 2);
            profile.TempInventory.AddItem(helm, profile.TempInventory.CreateItemInfo(), UiUtils.GetAttList(helm));
            profile.TempInventory.AddItem(potion, profile.TempInventory.CreateItemInfo(), 3);
            int expected = 0;
            foreach (ItemInventory loot in profile.TempInventory.Inventory)
                if (loot.ItemData != potion) expected += (int)(loot.GetScore() * loot.ItemData._sellPrice) * loot.Amount;
            int sc = profile.CurrentSoftCurrency;
            int potions = profile.PlayerInventory.GetDrugCount((int)ItemData.DrugType.HPPotion);

            // The level is won: the summary shows the loot bag, which no longer fits and is sold.
            combat.MissionFinished(true, true);
            CombatScene.RunUntil(() => profile.TempInventory.Inventory.Count == 0);

            Assert.True(expected > 0);
            Assert.Equal(expected, profile.TotalPrice);
            // At least, not equal, since the win may pay other coins too.
            Assert.True(profile.CurrentSoftCurrency >= sc + expected);
            Assert.Equal(bag, profile.PlayerInventory.GetWeaponAndArmorCount());
            // Potions are not sold; all three join the inventory.
            Assert.Equal(potions + 3, profile.PlayerInventory.GetDrugCount((int)ItemData.DrugType.HPPotion));
            Assert.Empty(profile.TempInventory.Inventory);
        }
    }
}
