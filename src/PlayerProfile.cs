using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's model: level and XP, soft currency (hard currency lives in the wallet), the
/// inventory and the loot of the current level, equipped items, skill, level and tower unlocks,
/// mission, daily, boss-rush, PvP and mystery-box counters, and the flags of the store and
/// tutorial tips. It is saved and loaded with the rest of the game through the save document.
/// </summary>
public class PlayerProfile : ISaveable
{
	private const int EQUIP_SLOT_COUNT = (int)EW_EQUIP_TYPE.MAX;

	// mission flag bits
	private const int MISSION_FINISHED = 1;
	private const int MISSION_GET_REWARD = 2;
	private const int MISSION_NEW = 4;

	private GameObject[] _equipmentPrefabs;
	private PlayerLevelConfigDataBase _levelTable;

	public event Action<int> OnLevelUp;
	public event Action<float> OnXpPerCentChange;

	private int _currentLevel;
	private int _currentXp;
	private int _currentSoftCurrency;
	private int _totalSc;

	/// <summary>
	/// Hard currency of saves made before it moved to the wallet. GameManager.Start hands a value
	/// left here to the wallet and clears it.
	/// </summary>
	public int _currentHardCurrency;

	public PlayerInventory PlayerInventory = new PlayerInventory();
	/// <summary>
	/// Loot picked up in the current level; it joins PlayerInventory, or is sold or taken apart,
	/// when the level ends.
	/// </summary>
	public PlayerInventory TempInventory = new PlayerInventory();
	public int BagSize;
	public int TotalPrice;
	public int ElementCount;

	public Dictionary<string, int> SkillUnlock = new Dictionary<string, int>();
	private Dictionary<string, int> _skillUpgradeLevels = new Dictionary<string, int>();

	/// <summary>
	/// Level id to 1 once unlocked; LevelManager marks an endless level 2 once its unlock message
	/// was shown.
	/// </summary>
	public Dictionary<string, int> LevelUnlocked = new Dictionary<string, int>();
	public Dictionary<string, int> TowerUnlocked = new Dictionary<string, int>();
	private Dictionary<string, string> _levelRanks = new Dictionary<string, string>();
	private Dictionary<string, int> _levelEnterTimes = new Dictionary<string, int>();
	/// <summary>
	/// Level id to the number of times it was finished (a rank was given).
	/// </summary>
	public Dictionary<string, int> LevelPlayerTimes = new Dictionary<string, int>();

	// What was unlocked during the current level, shown once it is over; cleared when a level begins.
	public string _tutotialNewTower;
	public string _tutotialNewLevel;
	public string _tutorialNewSkill;
	public Dictionary<string, int> TutorialTip = new Dictionary<string, int>();

	private Dictionary<string, int> _missionFlags = new Dictionary<string, int>();
	public Dictionary<string, int> DailyMissions = new Dictionary<string, int>();
	public DateTime LastDailyMissionRefreshTime;
	public int DailyCombo;
	public int MaxCombo;
	public Dictionary<string, int> KillEnemy = new Dictionary<string, int>();
	private List<string> _dragonBossKilled = new List<string>();
	public int PlayMultiPlayerTimes;
	public int UpgradeSkillTimes;
	public int UpgradeWeaponTimes;
	public int EquipmentUpgradeFailedTimes;

	public DateTime LastDailyBonusTime;
	public int DailyBonusCombo;

	public DateTime LastBossRushRefreshTime;
	private Dictionary<int, int> _bossRushCounts = new Dictionary<int, int>();

	public int DragonPoint;
	public Dictionary<string, int> Titles = new Dictionary<string, int>();

	public int PvPWinningStreak;
	public int PvPTimeThisRank;
	public int DailyPvPTime;
	public int PvPKillCount;
	public int PvPBattleFinishedSinceV420;
	public int AddPowerTimes;
	public int TodayEndTime;
	public bool HasGetPvPDailyReward;
	public bool HasGetPvPTimeReward;
	public bool IsValid;
	public bool IsDataValid;
	public string OpenUDID;
	public int ServerAreaId;
	public bool ServerAreaHaveSelected;

	public int FreeMboxTime;
	public int MBoxHalfTime;
	public int MBox5HalfTime;
	public bool IsMBoxHalf;
	public bool IsMBox5Half;
	public Dictionary<string, int> MBoxCountSave = new Dictionary<string, int>();

	private List<IAPSave> _iapRecords = new List<IAPSave>();
	public bool IsIapRecommendBought;
	public string IapRecommendId;
	public string IapRecommendStartTime;
	public string IapPromotionEndTime;
	public bool IsHideStoreItemByPower;

	public bool UseRreeHcToRevive;
	public int ShowHardModePopup;
	public bool Rate;
	public bool HavePopupGuangnum;
	public int FeaturedAppCount;
	public float PlayTime;
	public int PlayTimeStep;

	public PlayerProfile(GameObject[] equipmentPrefabs, PlayerLevelConfigDataBase levelTable)
	{
		_equipmentPrefabs = equipmentPrefabs;
		_levelTable = levelTable;
		// The bag size is the game constant's; the inventory cheat changes both together.
		if( GameManager.Instance != null )
			BagSize = GameManager.Instance.LateGameConst.InventorySize;
		Reset();
	}

	#region level and xp

	public int CurrentLevel
	{
		get { return _currentLevel; }
	}

	/// <summary>
	/// Share of the current level's XP gathered, from 0 to 1; 1 at the top of the level table.
	/// </summary>
	public float CurrentXpPercent
	{
		get
		{
			int xpToNextLevel = GetXpToNextLevel();
			if( xpToNextLevel <= 0 )
				return 1.0f;
			return (float)_currentXp / xpToNextLevel;
		}
	}

	/// <summary>
	/// The level table's _xp of a level is the XP that takes the player from it to the next one;
	/// what is left over carries on into the new level, so one gain can cross several levels.
	/// OnLevelUp is raised for each level reached, then OnXpPerCentChange once.
	/// </summary>
	public void AddXP(int xp)
	{
		_currentXp += xp;

		int xpToNextLevel = GetXpToNextLevel();
		while( xpToNextLevel > 0 && _currentXp >= xpToNextLevel )
		{
			_currentXp -= xpToNextLevel;
			_currentLevel++;

			if( OnLevelUp != null )
				OnLevelUp(_currentLevel);
			if( PluginManager.Instance != null )
				PluginManager.Instance.trackLevelUp();

			xpToNextLevel = GetXpToNextLevel();
		}

		// At the top of the table no more XP is gathered.
		if( xpToNextLevel <= 0 )
			_currentXp = 0;

		if( OnXpPerCentChange != null )
			OnXpPerCentChange(CurrentXpPercent);
	}

	/// <summary>
	/// Drops the level-up and XP listeners (the combat objects that listened are going away).
	/// </summary>
	public void ClearAction()
	{
		OnLevelUp = null;
		OnXpPerCentChange = null;
	}

	public float GetCurrentLevelHp()
	{
		PlayerLevelConfigData config = GetLevelConfig(_currentLevel);
		return config != null ? config._hp : 0;
	}

	public int GetReviveHc()
	{
		PlayerLevelConfigData config = GetLevelConfig(_currentLevel);
		return config != null ? config._reviveHcCost : 0;
	}

	public float getCurrentThreshold()
	{
		PlayerLevelConfigData config = GetLevelConfig(_currentLevel);
		return config != null ? config._threshold : 0;
	}

	private PlayerLevelConfigData GetLevelConfig(int level)
	{
		if( _levelTable == null || _levelTable._dataTable == null )
			return null;

		foreach( PlayerLevelConfigData config in _levelTable._dataTable )
		{
			if( config._level == level )
				return config;
		}
		return null;
	}

	/// <summary>
	/// 0 when there is no next level in the table.
	/// </summary>
	private int GetXpToNextLevel()
	{
		PlayerLevelConfigData config = GetLevelConfig(_currentLevel);
		if( config == null || GetLevelConfig(_currentLevel + 1) == null )
			return 0;
		return config._xp;
	}

	#endregion

	#region currency

	public int CurrentSoftCurrency
	{
		get { return _currentSoftCurrency; }
	}

	/// <summary>
	/// Hard currency is kept by the wallet.
	/// </summary>
	public int CurrentHardCurrency
	{
		get { return GWalletHelper.LocalHardCurrency; }
	}

	/// <summary>
	/// All soft currency ever gained (spending does not lower it).
	/// </summary>
	public int TotalSc
	{
		get { return _totalSc; }
	}

	public void AddSoftCurrency(int softCurrency)
	{
		AddSoftCurrency(softCurrency, true);
	}

	/// <summary>
	/// A negative amount spends. With save false no save is asked for, as for the many small gains
	/// during a level (the level's end saves).
	/// </summary>
	public void AddSoftCurrency(int softCurrency, bool save)
	{
		_currentSoftCurrency += softCurrency;
		if( softCurrency > 0 )
			_totalSc += softCurrency;

		if( save && GameManager.Instance != null )
			GameManager.Instance.Save();
	}

	/// <summary>
	/// Applies the cost only when the player has both its soft and its hard currency part, and
	/// tells whether it was applied. The soft part is taken from the profile and reported to the
	/// wallet under scDescription, the hard part is taken from the wallet with hcReason and
	/// hcDescription.
	/// </summary>
	public bool TryApplyCost(Cost buyCost, string scDescription, string hcReason, string hcDescription)
	{
		int softCurrency = buyCost.SoftCurrency;
		int hardCurrency = buyCost.HardCurrency;

		if( softCurrency > CurrentSoftCurrency || hardCurrency > CurrentHardCurrency )
			return false;

		if( softCurrency > 0 )
		{
			GWalletHelper.SubtractSoftCurrency(softCurrency, "DEBIT_SC", scDescription);
			AddSoftCurrency(-softCurrency);
		}
		if( hardCurrency > 0 )
		{
			GWalletHelper.SubtractCurrency(hardCurrency, hcReason, hcDescription);
		}
		return true;
	}

	/// <summary>
	/// Keeps a record of a purchase made in the store (saved with the profile).
	/// </summary>
	public void BuyIAP(string productId, string moneyType, float moneyNumber, float hcCount, float scCount)
	{
		IAPSave record = new IAPSave();
		record._id = productId;
		record._moneyType = moneyType;
		record._moneyNumber = moneyNumber;
		record._hc = (int)hcCount;
		record._sc = (int)scCount;
		record._level = _currentLevel;
		record._maxUnlockLevel = GameManager.Instance.LevelManager.GetLastLockedLevel();
		DateTime now = DateTime.Now;
		record._year = now.Year;
		record._month = now.Month;
		record._day = now.Day;
		_iapRecords.Add(record);
	}

	public void AddFreeSpins(int spinCount)
	{
		FreeMboxTime += spinCount;
	}

	#endregion

	#region equipment

	/// <summary>
	/// Equips the item in the slot of its class; whatever was equipped there is taken off.
	/// </summary>
	public void EquipItem(ItemData item_data, ItemInfo item_info)
	{
		foreach( ItemInventory item in PlayerInventory.Inventory )
		{
			if( item.ItemData._class == item_data._class && item.ItemInfo.IsEquiped )
				item.ItemInfo.IsEquiped = false;
		}
		item_info.IsEquiped = true;
		RefreshEquipmentPrefabs();
	}

	/// <summary>
	/// The info of the item equipped in the slot of the given class, or null.
	/// </summary>
	public ItemInfo GetEquippedItemInfo(int itemClass)
	{
		ItemInventory item = GetEquippedItemInventory(itemClass);
		return item != null ? item.ItemInfo : null;
	}

	public void RemoveItemInventory(ItemInfo itemInfo)
	{
		PlayerInventory.RemoveItemInventory(itemInfo);
		RefreshEquipmentPrefabs();
	}

	/// <summary>
	/// Fills each slot with a new instance of the equipped item's model (null for an empty slot),
	/// carrying the item's attributes and, for a weapon, its forge level.
	/// </summary>
	public void GetEquipmentInstance(GameObject[] equipments)
	{
		for( int i = 0; i < equipments.Length && i < EQUIP_SLOT_COUNT; i++ )
		{
			equipments[i] = null;
			ItemInventory item = GetEquippedItemInventory(i);
			if( item == null || _equipmentPrefabs[i] == null )
				continue;

			GameObject instance = UnityEngine.Object.Instantiate(_equipmentPrefabs[i]) as GameObject;
			EquipBase equip = instance.GetComponent<EquipBase>();
			if( equip != null && item.EquipAttList != null )
				equip._attributeList = item.EquipAttList;
			Attacker weapon = instance.GetComponent<Attacker>();
			if( weapon != null )
				weapon.WeaponCraftLvl = item.GetForgedTime();
			equipments[i] = instance;
		}
	}

	/// <summary>
	/// Same for another player's equipment, known only by item ids (empty for an empty slot) and
	/// the forge level of its weapon.
	/// </summary>
	public void GetEquipmentInstanceWithIds(GameObject[] equipments, string[] equipmentIds, int weaponLv)
	{
		for( int i = 0; i < equipments.Length && i < equipmentIds.Length; i++ )
		{
			equipments[i] = null;
			if( string.IsNullOrEmpty(equipmentIds[i]) )
				continue;

			ItemData itemData = GameManager.Instance.ItemDatabase[equipmentIds[i]];
			if( itemData == null || itemData.InstancePrefab == null )
				continue;

			GameObject instance = UnityEngine.Object.Instantiate(itemData.InstancePrefab) as GameObject;
			Attacker weapon = instance.GetComponent<Attacker>();
			if( weapon != null )
				weapon.WeaponCraftLvl = weaponLv;
			equipments[i] = instance;
		}
	}

	/// <summary>
	/// Item id of the equipped item in each slot, empty for an empty slot.
	/// </summary>
	public void GetEquipmentItemIds(string[] equipmentIds)
	{
		for( int i = 0; i < equipmentIds.Length && i < EQUIP_SLOT_COUNT; i++ )
		{
			ItemInventory item = GetEquippedItemInventory(i);
			equipmentIds[i] = item != null ? item.ItemData._nameId : string.Empty;
		}
	}

	public string getEquipmentWeaponId()
	{
		ItemInventory weapon = GetEquippedItemInventory((int)EW_EQUIP_TYPE.WEAPON_1_1);
		return weapon != null ? weapon.ItemData._nameId : string.Empty;
	}

	/// <summary>
	/// The highest forge level among the equipped weapons.
	/// </summary>
	public int getEquippedWeaponMaxForgeLv()
	{
		int maxForgeLv = 0;
		for( int i = (int)EW_EQUIP_TYPE.WEAPON_1_1; i <= (int)EW_EQUIP_TYPE.WEAPON_SP; i++ )
		{
			ItemInventory weapon = GetEquippedItemInventory(i);
			if( weapon != null && weapon.GetForgedTime() > maxForgeLv )
				maxForgeLv = weapon.GetForgedTime();
		}
		return maxForgeLv;
	}

	/// <summary>
	/// Score of the equipped main weapon, 0 without one.
	/// </summary>
	public int GetEquippedWeaponScore()
	{
		ItemInventory weapon = GetEquippedItemInventory((int)EW_EQUIP_TYPE.WEAPON_1_1);
		return weapon != null ? weapon.GetScore() : 0;
	}

	/// <summary>
	/// The main weapon's score and the sum of the equipped armor pieces' scores.
	/// </summary>
	public void getEquippedItemScore(out int weaponScore, out int armorScore)
	{
		weaponScore = GetEquippedWeaponScore();
		armorScore = 0;
		for( int i = (int)EW_EQUIP_TYPE.HELM; i <= (int)EW_EQUIP_TYPE.LEG; i++ )
		{
			ItemInventory armor = GetEquippedItemInventory(i);
			if( armor != null )
				armorScore += armor.GetScore();
		}
	}

	/// <summary>
	/// The armor slot whose equipped piece scores lowest below armorScore (an empty slot scores 0),
	/// or MAX when every slot reaches it.
	/// </summary>
	public EW_EQUIP_TYPE GetArmorTypeNeedImproveMost(int armorScore)
	{
		EW_EQUIP_TYPE result = EW_EQUIP_TYPE.MAX;
		int lowestScore = armorScore;
		for( int i = (int)EW_EQUIP_TYPE.HELM; i <= (int)EW_EQUIP_TYPE.LEG; i++ )
		{
			ItemInventory armor = GetEquippedItemInventory(i);
			int score = armor != null ? armor.GetScore() : 0;
			if( score < lowestScore )
			{
				lowestScore = score;
				result = (EW_EQUIP_TYPE)i;
			}
		}
		return result;
	}

	/// <summary>
	/// False when the item in the slot goes past its data's validation value; an empty slot is
	/// valid.
	/// </summary>
	public bool IsEquipedItemDataValid(EW_EQUIP_TYPE type)
	{
		ItemInventory item = GetEquippedItemInventory((int)type);
		return item == null || IsItemDataValid(item);
	}

	/// <summary>
	/// Marks the profile's data invalid when the item goes past its data's validation value.
	/// </summary>
	public void CheckEquipmentDataValid(ItemInventory item)
	{
		if( !IsItemDataValid(item) )
			IsDataValid = false;
	}

	/// <summary>
	/// An item's greatest reachable value may not pass the validation value of its data; a value
	/// of 0 (not set) checks nothing.
	/// </summary>
	private bool IsItemDataValid(ItemInventory item)
	{
		if( item.MaxValueValidation <= 0 )
			return true;
		return CraftManager.GetInventoryItemMaxValue(item) <= item.MaxValueValidation;
	}

	private ItemInventory GetEquippedItemInventory(int slot)
	{
		foreach( ItemInventory item in PlayerInventory.Inventory )
		{
			ItemData.ItemType type = ItemData.GetItemType(item.ItemData);
			if( (type == ItemData.ItemType.Weapon || type == ItemData.ItemType.Armor) &&
				item.ItemData._class == slot && item.ItemInfo.IsEquiped )
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Keeps the slot prefabs (the array GameManager handed over) in step with what is equipped.
	/// </summary>
	private void RefreshEquipmentPrefabs()
	{
		for( int i = 0; i < _equipmentPrefabs.Length && i < EQUIP_SLOT_COUNT; i++ )
		{
			ItemInventory item = GetEquippedItemInventory(i);
			_equipmentPrefabs[i] = item != null ? item.ItemData.InstancePrefab : null;
		}
	}

	#endregion

	#region inventory and level loot

	/// <summary>
	/// Room in the bag for one more weapon or armor piece.
	/// </summary>
	public bool CanAddToInventory()
	{
		return PlayerInventory.GetWeaponAndArmorCount() < BagSize;
	}

	public bool TemInventoryCanAllAddToInventory()
	{
		return PlayerInventory.GetWeaponAndArmorCount() + TempInventory.GetWeaponAndArmorCount() <= BagSize;
	}

	public void TempInventoryAddToInventory()
	{
		PlayerInventory.AddPlayerInventory(TempInventory);
		TempInventory.Reset();
	}

	/// <summary>
	/// Sells the level's weapons and armor (score times the item's sell price each, as in the
	/// inventory) and keeps the rest; TotalPrice tells what was earned.
	/// </summary>
	public void TempInventoryDoSell()
	{
		TotalPrice = 0;
		foreach( ItemInventory item in TempInventory.Inventory )
		{
			if( IsWeaponOrArmor(item) )
				TotalPrice += (int)(item.GetScore() * item.ItemData._sellPrice) * item.Amount;
			else
				MoveToInventory(item);
		}
		TempInventory.Reset();

		if( TotalPrice > 0 )
			AddSoftCurrency(TotalPrice);
	}

	/// <summary>
	/// Takes the level's weapons and armor apart into one element each (its level rolled by the
	/// deconstruct table for the item's level) and keeps the rest; ElementCount tells how many.
	/// </summary>
	public void TempInventoryDoDisassemble()
	{
		ElementCount = 0;
		foreach( ItemInventory item in TempInventory.Inventory )
		{
			if( IsWeaponOrArmor(item) )
			{
				int elementLevel = DeconstructManager.Instance.GetDeconstructElement(item.ItemData._level);
				PlayerInventory.ChangeElementCount(elementLevel, 1);
				ElementCount++;
			}
			else
			{
				MoveToInventory(item);
			}
		}
		TempInventory.Reset();
	}

	private static bool IsWeaponOrArmor(ItemInventory item)
	{
		ItemData.ItemType type = ItemData.GetItemType(item.ItemData);
		return type == ItemData.ItemType.Weapon || type == ItemData.ItemType.Armor;
	}

	private void MoveToInventory(ItemInventory item)
	{
		PlayerInventory.AddItem(item.ItemData, PlayerInventory.CreateItemInfo(), item.EquipAttList, item.Amount);
	}

	#endregion

	#region skills

	/// <summary>
	/// A newly unlocked skill is also kept as the tip to show after the level.
	/// </summary>
	public void UnlockSkill(string skillId)
	{
		if( SkillUnlock.ContainsKey(skillId) )
			return;
		SkillUnlock[skillId] = 1;
		_tutorialNewSkill = skillId;
	}

	/// <summary>
	/// Upgrade level of one route of a skill (key "skill_route"), 0 before any upgrade.
	/// </summary>
	public int GetSkillUpgradLevel(string upgradeKey)
	{
		int level;
		_skillUpgradeLevels.TryGetValue(upgradeKey, out level);
		return level;
	}

	public void GetSkillUpgradLevel(string skillType, out int attr_damage_lv, out int attr_rage_lv, out int attr_special_lv)
	{
		attr_damage_lv = GetSkillUpgradLevel(skillType + "_" + EW_CONST.SKILL_UPGRADE_ROUTE_DAMAGE);
		attr_rage_lv = GetSkillUpgradLevel(skillType + "_" + EW_CONST.SKILL_UPGRADE_ROUTE_RAGE);
		attr_special_lv = GetSkillUpgradLevel(skillType + "_" + EW_CONST.SKILL_UPGRADE_ROUTE_SPECIAL);
	}

	public void SetSkillUpgradeLevel(string upgradeKey, int level)
	{
		_skillUpgradeLevels[upgradeKey] = level;
	}

	/// <summary>
	/// Sum of the upgrade levels of every skill route.
	/// </summary>
	public float getAllSkillLevel()
	{
		int total = 0;
		foreach( int level in _skillUpgradeLevels.Values )
			total += level;
		return total;
	}

	#endregion

	#region levels and towers

	public bool IsLevelUnLocked(string levelId)
	{
		return LevelUnlocked.ContainsKey(levelId);
	}

	public bool IsTowerUnLocked(string towerId)
	{
		return TowerUnlocked.ContainsKey(towerId);
	}

	/// <summary>
	/// Unlocks the level with the given value; an unlocked level keeps its value. A newly unlocked
	/// level of a dungeon is also kept as the tip to show after the level, and a level with an
	/// unlock offer ("unlock_" + id in the promotion table) starts that offer.
	/// </summary>
	public void UnlockLevel(string levelId, int value)
	{
		if( LevelUnlocked.ContainsKey(levelId) )
			return;
		LevelUnlocked[levelId] = value;
		if( PromotionManager.Instance != null && PromotionManager.Instance.GetPromotionIAPData(PromotionManager.IAP_PROMOTION_UNLOCK + levelId) != null )
			PromotionManager.Instance.ActivePromotionIAPData(PromotionManager.IAP_PROMOTION_UNLOCK + levelId);

		LevelData levelData = FindLevelData(levelId);
		if( levelData != null )
		{
			TowerData towerData = GameManager.Instance.GetTowerData(levelData._towerId);
			if( towerData != null && towerData._isDungeon )
				_tutotialNewLevel = levelId;
		}
	}

	/// <summary>
	/// Unlocks the tower and its first floor; a newly unlocked tower is also kept as the tip to
	/// show after the level.
	/// </summary>
	public void UnlockTower(string towerId)
	{
		if( TowerUnlocked.ContainsKey(towerId) )
			return;
		TowerUnlocked[towerId] = 1;
		_tutotialNewTower = towerId;
		UnlockFirstFloor(towerId);
	}

	/// <summary>
	/// Once hard mode opens, the first hard floor of every unlocked tower is unlocked.
	/// </summary>
	public void FixUnlockTower()
	{
		List<string> towers = new List<string>(TowerUnlocked.Keys);
		foreach( string towerId in towers )
		{
			if( !LevelManager.isHardLevel(towerId) )
				UnlockFirstFloor(towerId + "_h");
		}
	}

	public string GetLevelRank(string levelId)
	{
		string rank;
		if( _levelRanks.TryGetValue(levelId, out rank) )
			return rank;
		return string.Empty;
	}

	/// <summary>
	/// Counts the level as finished once more and keeps the better of its old and new rank.
	/// </summary>
	public void ChangeLevelRank(string levelId, string rank)
	{
		int times;
		LevelPlayerTimes.TryGetValue(levelId, out times);
		LevelPlayerTimes[levelId] = times + 1;

		string oldRank;
		if( !_levelRanks.TryGetValue(levelId, out oldRank) || GetRankOrder(rank) < GetRankOrder(oldRank) )
			_levelRanks[levelId] = rank;
	}

	public int GetLevelEnterTime(string stageId)
	{
		int times;
		_levelEnterTimes.TryGetValue(stageId, out times);
		return times;
	}

	public void AddLevelEnterTime(string stageId)
	{
		_levelEnterTimes[stageId] = GetLevelEnterTime(stageId) + 1;
	}

	/// <summary>
	/// A random unlocked level that is not a hard one, or empty when there is none.
	/// </summary>
	public string GetRandomUnlockedLevel()
	{
		List<string> levels = new List<string>();
		foreach( string levelId in LevelUnlocked.Keys )
		{
			if( !LevelManager.isHardLevel(levelId) && FindLevelData(levelId) != null )
				levels.Add(levelId);
		}
		if( levels.Count == 0 )
			return string.Empty;
		return levels[UnityEngine.Random.Range(0, levels.Count)];
	}

	/// <summary>
	/// Clears what was unlocked during the previous level.
	/// </summary>
	public void ResetTutorialTip()
	{
		_tutotialNewTower = null;
		_tutotialNewLevel = null;
		_tutorialNewSkill = null;
	}

	private void UnlockFirstFloor(string towerId)
	{
		// A dungeon's floors are all endless ones; a story tower's endless floor waits for its last floor.
		TowerData towerData = GameManager.Instance.GetTowerData(LevelManager.changeToNormalLevel(towerId));
		bool isDungeon = towerData != null && towerData._isDungeon;
		foreach( LevelData levelData in GameManager.Instance.LevelManager )
		{
			string difficulty = levelData._difficulty.ToUpper();
			if( levelData._towerId.ToUpper() == towerId.ToUpper() && levelData._floor_Id == 1 &&
				(isDungeon || difficulty != "ENDLESS") && difficulty != "TUTORIAL" )
			{
				UnlockLevel(levelData._levelId, 1);
			}
		}
	}

	private static LevelData FindLevelData(string levelId)
	{
		foreach( LevelData levelData in GameManager.Instance.LevelManager )
		{
			if( levelData._levelId == levelId )
				return levelData;
		}
		return null;
	}

	/// <summary>
	/// Place of a rank from the best (GS_RANK_1) on; an unknown or empty rank comes last.
	/// </summary>
	private static int GetRankOrder(string rank)
	{
		GameConst gameConst = GameManager.Instance.LateGameConst;
		string[] ranks = { gameConst.GS_RANK_1, gameConst.GS_RANK_2, gameConst.GS_RANK_3,
			gameConst.GS_RANK_4, gameConst.GS_RANK_5, gameConst.GS_RANK_6 };
		int order = Array.IndexOf(ranks, rank);
		return order >= 0 ? order : ranks.Length;
	}

	#endregion

	#region missions, kills, boss rush

	public bool MissionIsFinished(string id)
	{
		return HasMissionFlag(id, MISSION_FINISHED);
	}

	public bool MissionHasGetReward(string id)
	{
		return HasMissionFlag(id, MISSION_GET_REWARD);
	}

	public bool MissionIsNew(string id)
	{
		return HasMissionFlag(id, MISSION_NEW);
	}

	public void SetMissionFinishedFlag(string id, bool finished)
	{
		SetMissionFlag(id, MISSION_FINISHED, finished);
	}

	public void SetMissionGetRewardFlag(string id, bool getReward)
	{
		SetMissionFlag(id, MISSION_GET_REWARD, getReward);
	}

	public void SetMissionNewFlag(string id, bool isNew)
	{
		SetMissionFlag(id, MISSION_NEW, isNew);
	}

	/// <summary>
	/// Forgets every flag of the mission.
	/// </summary>
	public void removeMission(string id)
	{
		_missionFlags.Remove(id);
	}

	private bool HasMissionFlag(string id, int flag)
	{
		int flags;
		_missionFlags.TryGetValue(id, out flags);
		return (flags & flag) != 0;
	}

	private void SetMissionFlag(string id, int flag, bool value)
	{
		int flags;
		_missionFlags.TryGetValue(id, out flags);
		_missionFlags[id] = value ? (flags | flag) : (flags & ~flag);
	}

	/// <summary>
	/// One more kill of an enemy of the given class.
	/// </summary>
	public void AddKill(string enemyClass)
	{
		int count;
		KillEnemy.TryGetValue(enemyClass, out count);
		KillEnemy[enemyClass] = count + 1;
	}

	public void MarkDragonBossKilled(string id)
	{
		if( !_dragonBossKilled.Contains(id) )
			_dragonBossKilled.Add(id);
	}

	public bool IsDragonBossKilled(string requireDragonBossKilled)
	{
		return _dragonBossKilled.Contains(requireDragonBossKilled);
	}

	public int getBossRushCount(int index)
	{
		int count;
		_bossRushCounts.TryGetValue(index, out count);
		return count;
	}

	public void addBossRushCount(int index)
	{
		_bossRushCounts[index] = getBossRushCount(index) + 1;
	}

	/// <summary>
	/// Starts a new boss-rush day at refreshPoint: every count back to 0.
	/// </summary>
	public void resetBossRush(DateTime refreshPoint)
	{
		LastBossRushRefreshTime = refreshPoint;
		_bossRushCounts.Clear();
	}

	#endregion

	#region save and load

	public void Save(SaveObject playerObject, SaveDocument document)
	{
		playerObject["Level"] = _currentLevel;
		playerObject["Xp"] = _currentXp;
		playerObject["SoftCurrency"] = _currentSoftCurrency;
		playerObject["TotalSc"] = _totalSc;
		playerObject["CurrentHardCurrency"] = _currentHardCurrency;

		SaveObject inventoryObject = new SaveObject();
		PlayerInventory.Save(inventoryObject, document);
		playerObject["PlayerInventory"] = inventoryObject;

		SaveDictionary(playerObject, "SkillUnlock", SkillUnlock);
		SaveDictionary(playerObject, "SkillUpgradeLevels", _skillUpgradeLevels);
		SaveDictionary(playerObject, "LevelUnlocked", LevelUnlocked);
		SaveDictionary(playerObject, "TowerUnlocked", TowerUnlocked);
		SaveObject ranksObject = new SaveObject();
		foreach( KeyValuePair<string, string> pair in _levelRanks )
			ranksObject[pair.Key] = pair.Value;
		playerObject["LevelRanks"] = ranksObject;
		SaveDictionary(playerObject, "LevelEnterTimes", _levelEnterTimes);
		SaveDictionary(playerObject, "LevelPlayerTimes", LevelPlayerTimes);
		SaveDictionary(playerObject, "TutorialTip", TutorialTip);

		SaveDictionary(playerObject, "MissionFlags", _missionFlags);
		SaveDictionary(playerObject, "DailyMissions", DailyMissions);
		playerObject["LastDailyMissionRefreshTime"] = LastDailyMissionRefreshTime.ToBinary();
		playerObject["DailyCombo"] = DailyCombo;
		playerObject["MaxCombo"] = MaxCombo;
		SaveDictionary(playerObject, "KillEnemy", KillEnemy);
		SaveArray bossesArray = new SaveArray();
		foreach( string id in _dragonBossKilled )
			bossesArray.Add(id);
		playerObject["DragonBossKilled"] = bossesArray;
		playerObject["PlayMultiPlayerTimes"] = PlayMultiPlayerTimes;
		playerObject["UpgradeSkillTimes"] = UpgradeSkillTimes;
		playerObject["UpgradeWeaponTimes"] = UpgradeWeaponTimes;
		playerObject["EquipmentUpgradeFailedTimes"] = EquipmentUpgradeFailedTimes;

		playerObject["LastDailyBonusTime"] = LastDailyBonusTime.ToBinary();
		playerObject["DailyBonusCombo"] = DailyBonusCombo;

		playerObject["LastBossRushRefreshTime"] = LastBossRushRefreshTime.ToBinary();
		SaveObject bossRushObject = new SaveObject();
		foreach( KeyValuePair<int, int> pair in _bossRushCounts )
			bossRushObject[pair.Key.ToString()] = pair.Value;
		playerObject["BossRushCounts"] = bossRushObject;

		playerObject["DragonPoint"] = DragonPoint;
		SaveDictionary(playerObject, "Titles", Titles);

		playerObject["PvPWinningStreak"] = PvPWinningStreak;
		playerObject["PvPTimeThisRank"] = PvPTimeThisRank;
		playerObject["DailyPvPTime"] = DailyPvPTime;
		playerObject["PvPKillCount"] = PvPKillCount;
		playerObject["PvPBattleFinishedSinceV420"] = PvPBattleFinishedSinceV420;
		playerObject["AddPowerTimes"] = AddPowerTimes;
		playerObject["TodayEndTime"] = TodayEndTime;
		playerObject["HasGetPvPDailyReward"] = HasGetPvPDailyReward;
		playerObject["HasGetPvPTimeReward"] = HasGetPvPTimeReward;
		playerObject["IsValid"] = IsValid;
		playerObject["IsDataValid"] = IsDataValid;
		playerObject["OpenUDID"] = OpenUDID;
		playerObject["ServerAreaId"] = ServerAreaId;
		playerObject["ServerAreaHaveSelected"] = ServerAreaHaveSelected;

		playerObject["FreeMboxTime"] = FreeMboxTime;
		playerObject["MBoxHalfTime"] = MBoxHalfTime;
		playerObject["MBox5HalfTime"] = MBox5HalfTime;
		playerObject["IsMBoxHalf"] = IsMBoxHalf;
		playerObject["IsMBox5Half"] = IsMBox5Half;
		SaveDictionary(playerObject, "MBoxCountSave", MBoxCountSave);

		SaveArray iapArray = new SaveArray();
		foreach( IAPSave record in _iapRecords )
		{
			SaveObject recordObject = new SaveObject();
			record.Save(recordObject, document);
			iapArray.Add(recordObject);
		}
		playerObject["IAPRecords"] = iapArray;
		playerObject["IsIapRecommendBought"] = IsIapRecommendBought;
		playerObject["IapRecommendId"] = IapRecommendId;
		playerObject["IapRecommendStartTime"] = IapRecommendStartTime;
		playerObject["IapPromotionEndTime"] = IapPromotionEndTime;
		playerObject["IsHideStoreItemByPower"] = IsHideStoreItemByPower;

		playerObject["UseRreeHcToRevive"] = UseRreeHcToRevive;
		playerObject["ShowHardModePopup"] = ShowHardModePopup;
		playerObject["Rate"] = Rate;
		playerObject["HavePopupGuangnum"] = HavePopupGuangnum;
		playerObject["FeaturedAppCount"] = FeaturedAppCount;
		playerObject["PlayTime"] = PlayTime;
		playerObject["PlayTimeStep"] = PlayTimeStep;
	}

	/// <summary>
	/// Replaces the whole profile with the saved one; a value missing from the save keeps its
	/// new-game default, and no save at all gives a new profile.
	/// </summary>
	public void Load(SaveObject playerObject, SaveDocument document)
	{
		Reset();
		if( playerObject == null )
			return;

		_currentLevel = ReadInt(playerObject, "Level", _currentLevel);
		_currentXp = ReadInt(playerObject, "Xp", _currentXp);
		_currentSoftCurrency = ReadInt(playerObject, "SoftCurrency", _currentSoftCurrency);
		_totalSc = ReadInt(playerObject, "TotalSc", _totalSc);
		_currentHardCurrency = ReadInt(playerObject, "CurrentHardCurrency", _currentHardCurrency);

		if( playerObject["PlayerInventory"] != null )
			PlayerInventory.Load((SaveObject)playerObject["PlayerInventory"], document);

		LoadDictionary(playerObject, "SkillUnlock", SkillUnlock);
		LoadDictionary(playerObject, "SkillUpgradeLevels", _skillUpgradeLevels);
		LoadDictionary(playerObject, "LevelUnlocked", LevelUnlocked);
		LoadDictionary(playerObject, "TowerUnlocked", TowerUnlocked);
		SaveObject ranksObject = playerObject["LevelRanks"] as SaveObject;
		if( ranksObject != null )
		{
			foreach( KeyValuePair<string, object> pair in ranksObject.Values )
				_levelRanks[pair.Key] = (string)pair.Value;
		}
		LoadDictionary(playerObject, "LevelEnterTimes", _levelEnterTimes);
		LoadDictionary(playerObject, "LevelPlayerTimes", LevelPlayerTimes);
		LoadDictionary(playerObject, "TutorialTip", TutorialTip);

		LoadDictionary(playerObject, "MissionFlags", _missionFlags);
		LoadDictionary(playerObject, "DailyMissions", DailyMissions);
		LastDailyMissionRefreshTime = ReadDateTime(playerObject, "LastDailyMissionRefreshTime", LastDailyMissionRefreshTime);
		DailyCombo = ReadInt(playerObject, "DailyCombo", DailyCombo);
		MaxCombo = ReadInt(playerObject, "MaxCombo", MaxCombo);
		LoadDictionary(playerObject, "KillEnemy", KillEnemy);
		SaveArray bossesArray = playerObject["DragonBossKilled"] as SaveArray;
		if( bossesArray != null )
		{
			foreach( string id in bossesArray )
				_dragonBossKilled.Add(id);
		}
		PlayMultiPlayerTimes = ReadInt(playerObject, "PlayMultiPlayerTimes", PlayMultiPlayerTimes);
		UpgradeSkillTimes = ReadInt(playerObject, "UpgradeSkillTimes", UpgradeSkillTimes);
		UpgradeWeaponTimes = ReadInt(playerObject, "UpgradeWeaponTimes", UpgradeWeaponTimes);
		EquipmentUpgradeFailedTimes = ReadInt(playerObject, "EquipmentUpgradeFailedTimes", EquipmentUpgradeFailedTimes);

		LastDailyBonusTime = ReadDateTime(playerObject, "LastDailyBonusTime", LastDailyBonusTime);
		DailyBonusCombo = ReadInt(playerObject, "DailyBonusCombo", DailyBonusCombo);

		LastBossRushRefreshTime = ReadDateTime(playerObject, "LastBossRushRefreshTime", LastBossRushRefreshTime);
		SaveObject bossRushObject = playerObject["BossRushCounts"] as SaveObject;
		if( bossRushObject != null )
		{
			foreach( KeyValuePair<string, object> pair in bossRushObject.Values )
				_bossRushCounts[int.Parse(pair.Key)] = Convert.ToInt32(pair.Value);
		}

		DragonPoint = ReadInt(playerObject, "DragonPoint", DragonPoint);
		LoadDictionary(playerObject, "Titles", Titles);

		PvPWinningStreak = ReadInt(playerObject, "PvPWinningStreak", PvPWinningStreak);
		PvPTimeThisRank = ReadInt(playerObject, "PvPTimeThisRank", PvPTimeThisRank);
		DailyPvPTime = ReadInt(playerObject, "DailyPvPTime", DailyPvPTime);
		PvPKillCount = ReadInt(playerObject, "PvPKillCount", PvPKillCount);
		PvPBattleFinishedSinceV420 = ReadInt(playerObject, "PvPBattleFinishedSinceV420", PvPBattleFinishedSinceV420);
		AddPowerTimes = ReadInt(playerObject, "AddPowerTimes", AddPowerTimes);
		TodayEndTime = ReadInt(playerObject, "TodayEndTime", TodayEndTime);
		HasGetPvPDailyReward = ReadBool(playerObject, "HasGetPvPDailyReward", HasGetPvPDailyReward);
		HasGetPvPTimeReward = ReadBool(playerObject, "HasGetPvPTimeReward", HasGetPvPTimeReward);
		IsValid = ReadBool(playerObject, "IsValid", IsValid);
		IsDataValid = ReadBool(playerObject, "IsDataValid", IsDataValid);
		OpenUDID = ReadString(playerObject, "OpenUDID", OpenUDID);
		ServerAreaId = ReadInt(playerObject, "ServerAreaId", ServerAreaId);
		ServerAreaHaveSelected = ReadBool(playerObject, "ServerAreaHaveSelected", ServerAreaHaveSelected);

		FreeMboxTime = ReadInt(playerObject, "FreeMboxTime", FreeMboxTime);
		MBoxHalfTime = ReadInt(playerObject, "MBoxHalfTime", MBoxHalfTime);
		MBox5HalfTime = ReadInt(playerObject, "MBox5HalfTime", MBox5HalfTime);
		IsMBoxHalf = ReadBool(playerObject, "IsMBoxHalf", IsMBoxHalf);
		IsMBox5Half = ReadBool(playerObject, "IsMBox5Half", IsMBox5Half);
		LoadDictionary(playerObject, "MBoxCountSave", MBoxCountSave);

		SaveArray iapArray = playerObject["IAPRecords"] as SaveArray;
		if( iapArray != null )
		{
			foreach( SaveObject recordObject in iapArray )
			{
				IAPSave record = new IAPSave();
				record.Load(recordObject, document);
				_iapRecords.Add(record);
			}
		}
		IsIapRecommendBought = ReadBool(playerObject, "IsIapRecommendBought", IsIapRecommendBought);
		IapRecommendId = ReadString(playerObject, "IapRecommendId", IapRecommendId);
		IapRecommendStartTime = ReadString(playerObject, "IapRecommendStartTime", IapRecommendStartTime);
		IapPromotionEndTime = ReadString(playerObject, "IapPromotionEndTime", IapPromotionEndTime);
		IsHideStoreItemByPower = ReadBool(playerObject, "IsHideStoreItemByPower", IsHideStoreItemByPower);

		UseRreeHcToRevive = ReadBool(playerObject, "UseRreeHcToRevive", UseRreeHcToRevive);
		ShowHardModePopup = ReadInt(playerObject, "ShowHardModePopup", ShowHardModePopup);
		Rate = ReadBool(playerObject, "Rate", Rate);
		HavePopupGuangnum = ReadBool(playerObject, "HavePopupGuangnum", HavePopupGuangnum);
		FeaturedAppCount = ReadInt(playerObject, "FeaturedAppCount", FeaturedAppCount);
		PlayTime = ReadFloat(playerObject, "PlayTime", PlayTime);
		PlayTimeStep = ReadInt(playerObject, "PlayTimeStep", PlayTimeStep);

		RefreshEquipmentPrefabs();
	}

	/// <summary>
	/// The new-game state: level 1, nothing owned, unlocked or counted, data valid. Listeners of
	/// the level-up and XP events stay.
	/// </summary>
	private void Reset()
	{
		_currentLevel = 1;
		_currentXp = 0;
		_currentSoftCurrency = 0;
		_totalSc = 0;
		_currentHardCurrency = 0;

		PlayerInventory.Reset();
		TempInventory.Reset();
		TotalPrice = 0;
		ElementCount = 0;

		SkillUnlock.Clear();
		_skillUpgradeLevels.Clear();
		LevelUnlocked.Clear();
		TowerUnlocked.Clear();
		_levelRanks.Clear();
		_levelEnterTimes.Clear();
		LevelPlayerTimes.Clear();
		ResetTutorialTip();
		TutorialTip.Clear();

		_missionFlags.Clear();
		DailyMissions = new Dictionary<string, int>();
		LastDailyMissionRefreshTime = DateTime.MinValue;
		DailyCombo = 0;
		MaxCombo = 0;
		KillEnemy.Clear();
		_dragonBossKilled.Clear();
		PlayMultiPlayerTimes = 0;
		UpgradeSkillTimes = 0;
		UpgradeWeaponTimes = 0;
		EquipmentUpgradeFailedTimes = 0;

		LastDailyBonusTime = DateTime.MinValue;
		DailyBonusCombo = 0;

		LastBossRushRefreshTime = DateTime.MinValue;
		_bossRushCounts.Clear();

		DragonPoint = 0;
		Titles.Clear();

		PvPWinningStreak = 0;
		PvPTimeThisRank = 0;
		DailyPvPTime = 0;
		PvPKillCount = 0;
		PvPBattleFinishedSinceV420 = 0;
		AddPowerTimes = 0;
		TodayEndTime = 0;
		HasGetPvPDailyReward = false;
		HasGetPvPTimeReward = false;
		IsValid = true;
		IsDataValid = true;
		OpenUDID = string.Empty;
		ServerAreaId = 0;
		ServerAreaHaveSelected = false;

		FreeMboxTime = 0;
		MBoxHalfTime = 0;
		MBox5HalfTime = 0;
		IsMBoxHalf = false;
		IsMBox5Half = false;
		MBoxCountSave.Clear();

		_iapRecords.Clear();
		IsIapRecommendBought = false;
		IapRecommendId = string.Empty;
		IapRecommendStartTime = string.Empty;
		IapPromotionEndTime = string.Empty;
		IsHideStoreItemByPower = false;

		UseRreeHcToRevive = false;
		ShowHardModePopup = 0;
		Rate = false;
		HavePopupGuangnum = false;
		FeaturedAppCount = 0;
		PlayTime = 0;
		PlayTimeStep = 0;

		RefreshEquipmentPrefabs();
	}

	private static void SaveDictionary(SaveObject parent, string name, Dictionary<string, int> dictionary)
	{
		SaveObject dictionaryObject = new SaveObject();
		foreach( KeyValuePair<string, int> pair in dictionary )
			dictionaryObject[pair.Key] = pair.Value;
		parent[name] = dictionaryObject;
	}

	private static void LoadDictionary(SaveObject parent, string name, Dictionary<string, int> dictionary)
	{
		SaveObject dictionaryObject = parent[name] as SaveObject;
		if( dictionaryObject == null )
			return;
		foreach( KeyValuePair<string, object> pair in dictionaryObject.Values )
			dictionary[pair.Key] = Convert.ToInt32(pair.Value);
	}

	private static int ReadInt(SaveObject saveObject, string name, int defaultValue)
	{
		object value = saveObject[name];
		return value != null ? Convert.ToInt32(value) : defaultValue;
	}

	private static float ReadFloat(SaveObject saveObject, string name, float defaultValue)
	{
		object value = saveObject[name];
		return value != null ? Convert.ToSingle(value) : defaultValue;
	}

	private static bool ReadBool(SaveObject saveObject, string name, bool defaultValue)
	{
		object value = saveObject[name];
		return value != null ? (bool)value : defaultValue;
	}

	private static string ReadString(SaveObject saveObject, string name, string defaultValue)
	{
		object value = saveObject[name];
		return value != null ? (string)value : defaultValue;
	}

	private static DateTime ReadDateTime(SaveObject saveObject, string name, DateTime defaultValue)
	{
		object value = saveObject[name];
		return value != null ? DateTime.FromBinary(Convert.ToInt64(value)) : defaultValue;
	}

	#endregion
}
