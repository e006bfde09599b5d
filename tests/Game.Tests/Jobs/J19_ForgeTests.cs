/*
 * Forges an item at the home screen's forge and checks what the forge changes. Each test adds an
 * item to the inventory with its rolled attributes and elements of the item's level, selects it on
 * the inventory screen, then taps the upgrade button and the forge's hard currency button. The
 * first test checks one sword forge against the weapon tables: attack gain, forge count, hard
 * currency spent, element used and the weapon upgrade count. The second forges gauntlets three
 * times and looks for the added attribute's line on the success screen.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J19_ForgeTests : GameTest
    {
        [Fact]
        public void AWeaponForgedWithGemsGainsAttackAndUsesItsElements()
        {
            GameManager game = HomeScene.Enter();
            PlayerProfile profile = game.PlayerProfile;
            ItemData sword = game.ItemDatabase["weapon_sword_01"];
            PlayerInventory bag = profile.PlayerInventory;
            ItemInventory item = bag.GetItemInventory(bag.AddItem(sword, bag.CreateItemInfo(), UiUtils.GetAttList(sword)));
            // One element of the sword's level; it is the one checked as used up at the end.
            bag.ChangeElementCount(sword._level, 1);
            // The attack before forging is the first attribute's value.
            float attack = item.EquipAttList._equipAttributes[0].HitValues;

            InventoryController screen;
            EquipmentUpgradeController forge = HomeScene.Forge(out screen);
            screen.OnItemSelected(HomeScene.Add<ItemCardBoxController>(), item);
            EngineHost.Run(6);
            // Hard currency is read after the selection, so only the forge itself is counted.
            int hc = profile.CurrentHardCurrency;

            HomeScene.Tap(screen._buttonUpgrade);
            HomeScene.Tap(forge._upgradeHcButton);
            EngineHost.Run(10);

            // First forge: cost row (level 1, colour 1, forged 0), effect row 1 of the weapon tables.
            Cost cost = game.EquipmentUpdateCostDataBase.GetCostData(sword._level, ((WeaponData)sword)._rareColor, 0);
            // The gain is the old attack scaled by forge row 1's effect plus that row's flat extra
            // attack; for example, attack 20 with a factor of 0.1 and an extra 2 gains 4.
            float gained = attack * CraftManager.GetForgeEffect(1, true, false) + CraftManager.GetForgeExtraAttack(1, true, false);
            Assert.True(gained > 0);
            // The comparison uses 3 decimals, since the gain is float arithmetic.
            Assert.Equal(attack + gained, item.EquipAttList._equipAttributes[0].HitValues, 3);
            Assert.Equal(1, item.GetForgedTime());
            Assert.Equal(hc - cost.HardCurrency, profile.CurrentHardCurrency);
            Assert.Equal(0, bag.GetElementCount(sword._level));
            Assert.Equal(1, profile.UpgradeWeaponTimes);
        }

        [Fact]
        public void GauntletsForgedThriceGainAnArmourAttributeAndReachTheResultScreen()
        {
            GameManager game = HomeScene.Enter();
            PlayerInventory bag = game.PlayerProfile.PlayerInventory;
            ItemData gauntlets = game.ItemDatabase["armor_arm_01"];
            ItemInventory item = bag.GetItemInventory(bag.AddItem(gauntlets, bag.CreateItemInfo(), UiUtils.GetAttList(gauntlets)));
            // Six elements of the gauntlets' level feed the three forges.
            bag.ChangeElementCount(gauntlets._level, 6);

            InventoryController screen;
            EquipmentUpgradeController forge = HomeScene.Forge(out screen);
            for (int i = 0; i < 3; i++)
            {
                // The item is selected again on a fresh card before each forge.
                screen.OnItemSelected(HomeScene.Add<ItemCardBoxController>(), item);
                EngineHost.Run(6);
                HomeScene.Tap(screen._buttonUpgrade);
                HomeScene.Tap(forge._upgradeHcButton);
                EngineHost.Run(10);
            }

            // The third forge adds an attribute from the armour table, and the result screen names it.
            Assert.Equal(3, item.GetForgedTime());
            // The attribute added by the third forge is the last in the list.
            EquipAttributes added = item.EquipAttList._equipAttributes[item.EquipAttList._equipAttributes.Length - 1];
            // The expected line is built like the result screen's, with the value cut to a whole
            // number.
            string line = string.Format(LanguageTextManager.GetString(CraftManager.GetArmorAttName(CraftManager.ReverseParseAttribute(added.HitParames))), (int)added.HitValues);
            Assert.Contains(line, EquipmentUpgradeSuccessUIController.Instance._forgeText.Text);
        }
    }
}
