using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player's progress through the save document's bytes (PlayerProfile.Save/Load, as the file and the
    /// cloud blob hold it).</summary>
    public class SaveRoundTripTests : GameTest
    {
        [Fact]
        public void ProgressComesBackFromTheSavedBytes()
        {
            GameManager game = Boot.BehindSignatureCheck();
            PlayerProfile saved = game.PlayerProfile;
            saved.AddXP(150);
            saved.AddSoftCurrency(-300, false);
            saved.UnlockTower("tower_02");
            saved.ChangeLevelRank("tower_01_level_01_normal", "B");
            saved.AddLevelEnterTime("tower_01_level_01_normal");
            saved.UnlockSkill("IDS_SKILL_DEFENSE");
            saved.SetSkillUpgradeLevel("IDS_SKILL_DASH_1", 2);
            saved.addBossRushCount(1);
            saved.LastBossRushRefreshTime = new DateTime(2024, 3, 10, 5, 0, 0);
            saved.SetMissionFinishedFlag("mission_kill_01", true);
            saved.UseRreeHcToRevive = true;
            EquipAttList attributes = ScriptableObject.CreateInstance<EquipAttList>();
            attributes.AddParam(EW_HIT_PARAMS.CRITICAL_STRIKE_CHANCE, 12.5f, false);
            ItemData sword = game.ItemDatabase["weapon_sword_02"];
            ItemInfo swordInfo = saved.PlayerInventory.AddItem(sword, null, attributes);
            saved.EquipItem(sword, swordInfo);
            saved.PlayerInventory.AddItem(game.ItemDatabase["potion_hp"], 3);

            SaveDocument document = new SaveDocument();
            saved.Save(document.Root, document);
            SaveDocument read = SaveDocument.FromRawBytes(document.ToRawBytes());
            PlayerProfile loaded = new PlayerProfile(new GameObject[11], game._levelTable);
            loaded.Load(read.Root, read);

            Assert.Equal(2, loaded.CurrentLevel);
            Assert.Equal(saved.CurrentXpPercent, loaded.CurrentXpPercent);
            Assert.Equal(saved.CurrentSoftCurrency, loaded.CurrentSoftCurrency);
            Assert.True(loaded.IsTowerUnLocked("tower_02") && loaded.IsLevelUnLocked("tower_02_level_01_normal"));
            Assert.Equal("B", loaded.GetLevelRank("tower_01_level_01_normal"));
            Assert.Equal(1, loaded.GetLevelEnterTime("tower_01_level_01_normal"));
            Assert.True(loaded.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE"));
            Assert.Equal(2, loaded.GetSkillUpgradLevel("IDS_SKILL_DASH_1"));
            Assert.Equal(1, loaded.getBossRushCount(1));
            Assert.Equal(saved.LastBossRushRefreshTime, loaded.LastBossRushRefreshTime);
            Assert.True(loaded.MissionIsFinished("mission_kill_01"));
            Assert.True(loaded.UseRreeHcToRevive);

            ItemInfo equipped = loaded.GetEquippedItemInfo(sword._class);
            Assert.NotNull(equipped);
            ItemInventory weapon = loaded.PlayerInventory.Inventory.Find(i => i.ItemInfo.Id == equipped.Id);
            Assert.Equal("weapon_sword_02", weapon.ItemData._nameId);
            Assert.Equal(EW_HIT_PARAMS.CRITICAL_STRIKE_CHANCE, weapon.EquipAttList._equipAttributes[0].HitParames);
            Assert.Equal(12.5f, weapon.EquipAttList._equipAttributes[0].HitValues);
            Assert.Equal(3, loaded.PlayerInventory.Inventory.Find(i => i.ItemData._nameId == "potion_hp").Amount);
        }
    }
}
