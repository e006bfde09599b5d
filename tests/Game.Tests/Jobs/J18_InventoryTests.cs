using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J18_InventoryTests : GameTest
    {
        [Fact]
        public void PickedGearIsEquippedOrSoldFromTheInventoryScreen()
        {
            GameManager game = HomeScene.Enter();
            PlayerProfile profile = game.PlayerProfile;
            ItemData sword = game.ItemDatabase["weapon_sword_01"], axe = game.ItemDatabase["weapon_axe_01"];
            PlayerInventory bag = profile.PlayerInventory;
            ItemInfo swordInfo = bag.AddItem(sword, bag.CreateItemInfo(), UiUtils.GetAttList(sword));
            ItemInfo axeInfo = bag.AddItem(axe, bag.CreateItemInfo(), UiUtils.GetAttList(axe));

            HomeScene.Home();
            HomeScene.OfferScreen();
            HomeScene.MenuPlayer();
            HomeScene.Store();
            InventoryController screen = HomeScene.Add<InventoryController>(s =>
            {
                s._buttonEquip.scriptWithMethodToInvoke = s;
                s._buttonEquip.methodToInvoke = "Equip";
                s._buttonSell.scriptWithMethodToInvoke = s;
                s._buttonSell.methodToInvoke = "Sell";
            });
            HomeScene.Show(screen.handCtrl);
            EngineHost.RunFrame();
            ItemCardBoxController card = HomeScene.Add<ItemCardBoxController>();

            // Pick the sword (a card's tap) and equip it; the axe needs a higher level than the player's.
            screen.OnItemSelected(card, bag.GetItemInventory(axeInfo));
            EngineHost.Run(6);
            HomeScene.Tap(screen._buttonEquip);
            Assert.False(axeInfo.IsEquiped);
            screen.OnItemSelected(card, bag.GetItemInventory(swordInfo));
            EngineHost.Run(6);
            HomeScene.Tap(screen._buttonEquip);
            Assert.True(swordInfo.IsEquiped);
            Assert.Same(swordInfo, profile.GetEquippedItemInfo(sword._class));

            // Pick the axe and sell it: its score times its sell price.
            EngineHost.Run(6);
            ItemInventory axeItem = bag.GetItemInventory(axeInfo);
            int price = (int)(axeItem.GetScore() * axe._sellPrice);
            int sc = profile.CurrentSoftCurrency;
            screen.OnItemSelected(card, axeItem);
            EngineHost.Run(6);
            HomeScene.Tap(screen._buttonSell);

            Assert.True(price > 0);
            Assert.Equal(sc + price, profile.CurrentSoftCurrency);
            Assert.Null(bag.GetItemInventory(axeInfo));
            Assert.Null(screen.SelectItemInventory);

            // A chest piece with fire resistance, compared from its card with the one worn: its line is the armour attribute's.
            ItemData mail = game.ItemDatabase["armor_breast_02"];
            ItemInventory mailItem = bag.GetItemInventory(bag.AddItem(mail, bag.CreateItemInfo(), UiUtils.GetAttList(mail)));
            ItemDetailController detail = HomeScene.Add<ItemDetailController>(d =>
                d._currentAttributeText = new[] { new GameObject("att").AddComponent<SpriteText>() });
            card.FillData(ItemCardBoxController.CardMode.INVENTORY, mailItem, null);
            card.ShowDetail();
            Assert.Equal(string.Format(LanguageTextManager.GetString(CraftManager.GetArmorAttName("fire_resist")), 3), detail._currentForgeDesc.Text);

            // A card further down the list showing a store entry of one sword: the sword's icon sits on the card's
            // icon spot.
            card.transform.position = new Vector3(0f, -3f, 0f);
            StoreData entry = new StoreData();
            entry._displayName = "sword";
            entry._items = new[] { new ItemPack { _itemID = "weapon_sword_01", _count = 1 } };
            card.FillData(ItemCardBoxController.CardMode.STORE, mailItem, entry);
            Transform icon = card._itemIconAnchor.GetChild(card._itemIconAnchor.childCount - 1);
            Assert.Equal(new Vector3(0f, 0f, -1f), icon.localPosition);
        }
    }
}
