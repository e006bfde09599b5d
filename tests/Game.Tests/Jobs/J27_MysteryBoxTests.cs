/*
 * Opens the mystery box with one free spin. It builds the box screen with a two-value promotion, a
 * fly-card prefab, three reward slots and two linear 0.3 s panel moves, then goes to the box from
 * home. Before tapping the free button it records each inventory item's amount by id. After 600
 * frames the free spin must be spent and hard currency unchanged. Exactly one inventory entry may
 * be new or changed, and it must appear in the box's prize list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J27_MysteryBoxTests : GameTest
    {
        [Fact]
        public void AFreeSpinOpensTheBoxAndGrantsOnePrize()
        {
            GameManager game = HomeScene.Enter();
            PlayerProfile profile = game.PlayerProfile;
            profile.FreeMboxTime = 1;
            HomeUIController home = HomeScene.Home();
            MBoxUIController box = HomeScene.Add<MBoxUIController>(b =>
            {
                b._mboxPromotion._promotionID = PromotionManager.MBOX;
                b._mboxPromotion._values = new[] { new PromotionValue(), new PromotionValue() };
                b._flyItemCardPrefab = HomeScene.Prefab<MBoxFlyCardController>().gameObject;
                b._rewardSlot = new[] { b.transform, b.transform, b.transform };
                // The items panel slides in (move 0) and away while the box rolls (move 1).
                b._itemsUI._types = new[] { new UIMoveType(), new UIMoveType() };
                foreach (UIMoveType move in b._itemsUI._types)
                {
                    move._type = UIMoveType.MoveType.linear;
                    move._duration = 0.3f;
                }
            });
            EngineHost.Run(2);
            home.GoToMBox();
            EngineHost.Run(15);
            int hc = profile.CurrentHardCurrency;
            // The record is keyed by item id, so ToDictionary throws if two inventory entries
            // share an id.
            Dictionary<int, int> before = profile.PlayerInventory.Inventory.ToDictionary(i => i.ItemInfo.Id, i => i.Amount);

            HomeScene.Tap(box._freeBtn);
            // 20 * 30 is 600 frames, giving the roll and the panel moves time to run before the
            // asserts.
            EngineHost.Run(20 * 30);

            Assert.Equal(0, profile.FreeMboxTime);
            Assert.Equal(hc, profile.CurrentHardCurrency);
            // The prize is the one entry added, or (a potion) the one whose amount grew.
            ItemInventory prize = Assert.Single(profile.PlayerInventory.Inventory,
                i => !before.ContainsKey(i.ItemInfo.Id) || before[i.ItemInfo.Id] != i.Amount);
            Assert.Contains(MBoxManager.Instance._list._list, p => p._id == prize.ItemData._nameId);
            // A plain draw counts every guaranteed prize one closer.
            Assert.Equal(9, profile.MBoxCountSave["weapon_sword_02"]);
        }
    }
}
