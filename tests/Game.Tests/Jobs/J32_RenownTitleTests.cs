/*
 * Drives the renown feature through the game's own objects rather than through data alone. The
 * first test builds a title-card prefab by hand, adds the title screen to the home scene, lets
 * frames run and taps cards to check that a reachable title pays its element reward exactly once
 * while an unreachable one stays disabled. The second finishes a lair mission and waits for the
 * payout, then compares it with the game's own award table, the leaderboard report and the
 * unchanged soft currency. Both rely on frames passing through EngineHost.Run or
 * CombatScene.RunUntil before anything is asserted.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J32: the dragon's lair pays renown (dragon points), reported to its leaderboard; the renown screen lists the dragon titles; a title the player's dragon points reach pays its reward once.</summary>
    public class J32_RenownTitleTests : GameTest
    {
        [Fact]
        public void AReachedTitlePaysTheRewardItShowsOnceAndAnUnreachedOneCannotBeClaimed()
        {
            GameManager game = Boot.BehindSignatureCheck();
            // 350 points lies between title_01's 100 and title_03's 800, so the hunter card below
            // must be enabled and the lord card disabled.
            game.PlayerProfile.DragonPoint = 350;
            PlayerInventory inventory = game.PlayerProfile.PlayerInventory;
            // Level-2 element count before any claim; the title_01 reward is measured against this
            // baseline.
            int elements = inventory.GetElementCount(2);

            // The title card prefab (kept out of the scene under an inactive holder).
            GameObject prefabs = new GameObject("prefabs");
            prefabs.SetActive(false);
            GameObject card = new GameObject("DragonTitleCard");
            card.transform.parent = prefabs.transform;
            card.AddComponent<UIListItemContainer>();
            DragonTitleItemController prefab = card.AddComponent<DragonTitleItemController>();
            // Four PackedSprite icons on child objects of the card fill elementIcons before the
            // screen clones the card for each title.
            prefab.elementIcons = new PackedSprite[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject icon = new GameObject("element" + i);
                icon.transform.parent = card.transform;
                prefab.elementIcons[i] = icon.AddComponent<PackedSprite>();
            }
            prefab._iconAnchor = card.transform;
            HomeScene.Fill(prefab, 2);

            // The screen receives the card GameObject as its item prefab, and the list it builds
            // is checked against the title table below.
            DragonTitleUIController screen = HomeScene.Add<DragonTitleUIController>(c => { c._itemPrefab = card; c.handCtrl = null; });
            // Three frames give the screen's startup time to build its scroll list before the
            // assertions read it.
            EngineHost.Run(3);

            // One card per row of the dragon title data table.
            Assert.Equal(game._dragonTitleDataBase._dataTable.Length, screen._scrollList.Count);
            DragonTitleItemController hunter = Card(screen, 1);   // title_01: 100 points, 2 level-2 elements (shown before its 500 SC)
            DragonTitleItemController lord = Card(screen, 3);     // title_03: 800 points
            Assert.True(hunter._actionButton.controlIsEnabled);
            Assert.False(lord._actionButton.controlIsEnabled);

            HomeScene.Tap(hunter._actionButton);

            Assert.Equal(elements + 2, inventory.GetElementCount(2));
            Assert.True(game.IsTitleAwarded("title_01"));
            Assert.False(hunter._actionButton.controlIsEnabled);
            // A second tap on the now disabled button must change nothing, so the count stays at
            // elements + 2 and the reward is paid only once.
            HomeScene.Tap(hunter._actionButton);
            Assert.Equal(elements + 2, inventory.GetElementCount(2));
            Assert.True(game.IsAnyTitleUnAwarded());             // title_02 still waits
        }

        [Fact]
        public void TheDragonsLairPaysRenownInsteadOfCoinsAndReportsItToTheLeaderboard()
        {
            CombatController combat = CombatScene.Enter("dungeon_04_level_01");
            PlayerProfile profile = GameManager.Instance.PlayerProfile;
            GameManager.Instance.MaxComboHit = 50;
            int softCurrency = profile.CurrentSoftCurrency;

            combat.MissionFinished(true, true);
            // The payout arrives over later frames, so the test keeps running until dragon points
            // turn positive instead of asserting right away.
            CombatScene.RunUntil(() => profile.DragonPoint > 0);

            string rank = profile.GetLevelRank("dungeon_04_level_01");
            // The expected award comes from the game's own table for the rank the mission earned,
            // not from a fixed number.
            Assert.Equal(GameManager.Instance.GetDragonPointAward("dungeon_04_level_01", rank, false), profile.DragonPoint);
            // PluginCalls.Sent records plugin calls as strings, and the report must carry the
            // exact new dragon point total.
            Assert.Contains("Social.ReportScore(" + profile.DragonPoint + ", EW2_DRAGON_POINT)", PluginCalls.Sent);
            // Soft currency stays unchanged because the lair pays renown in its place.
            Assert.Equal(softCurrency, profile.CurrentSoftCurrency);
            Assert.True(profile.IsLevelUnLocked("dungeon_04_level_02"));
        }

        /// <summary>
        /// Fetches the controller on the card at a given position in the screen's scroll list.
        /// </summary>
        static DragonTitleItemController Card(DragonTitleUIController screen, int index)
        {
            return screen._scrollList.GetItem(index).gameObject.GetComponent<DragonTitleItemController>();
        }
    }
}
