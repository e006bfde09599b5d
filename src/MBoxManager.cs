/*
 * Runs a mystery-box reward table. On start it resolves each configured MBoxData entry to store
 * data, restores each entry's counter from the player profile and builds a shuffled display order.
 * Each open goes through randomReward, which either makes a guaranteed pick among the lowest-level
 * entries whose counter has reached zero, or makes a weighted pick over all entries and counts
 * every counted entry down. Counters live on the MBoxData entries and are copied into
 * PlayerProfile.MBoxCountSave whenever they change. Start must run before any open or receive
 * call, because the lists are created there.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MBoxManager : MonoBehaviour {
    /// <summary>
    /// Configuration asset. Its _list entries drive the rewards and its _tipItems ids feed
    /// getTipItems.
    /// </summary>
    public MBoxDataList _list;
	private static MBoxManager _instance;
    /// <summary>
    /// Holds the same StoreData objects as _storeList, shuffled once in Start. The indexes returned
    /// by the open methods and taken by receiveReward refer to this order.
    /// </summary>
    private List<StoreData> _randomList;
    /// <summary>
    /// One StoreData per entry, in the same order as _list._list.
    /// </summary>
    private List<StoreData> _storeList;
    /// <summary>
    /// The sum of all entry weights plus 0.1. Only randomByWeight reads it.
    /// </summary>
    private float _totalWeight;
    /// <summary>
    /// Lazy cache, filled on the first getTipItems call.
    /// </summary>
    private StoreData[] _storeDatas;

	public static MBoxManager Instance {
		get { return _instance; }		
	}

    public List<StoreData> StoreList {
        get { return _storeList; }
    }

    public List<StoreData> RandomList {
        get { return _randomList; }
    }

    void Awake()
    {
        // Assigned in Awake rather than Start, so Instance is already set when other objects'
        // Start methods run.
        _instance = this;
    }

	// Use this for initialization
	void Start () {
        _storeList = new List<StoreData>();
        _randomList = new List<StoreData>();
        Dictionary<string, int> saves = GameManager.Instance.PlayerProfile.MBoxCountSave;

        // Starts at 0.1 before the weights are added. randomByWeight truncates the total, so
        // weights 3 and 5 give 8.1 and a roll from 0 to 7.
        _totalWeight = 0.1f;
        foreach (MBoxData data in _list._list)
        {
            StoreData storeData = StoreDataManager.Instance.GetStoreData(data._id);
            _storeList.Add(storeData);
            _randomList.Add(storeData);
            _totalWeight += data._weight;
            // A saved count takes precedence over the configured _count, so counters carry across
            // sessions. Entries without a save start at _count.
            if (saves.ContainsKey(data._id)) {
                data.CurrentCount = saves[data._id];
            } else {
                data.CurrentCount = data._count;
            }
        }

        // Each position is swapped with a random position from 0 to Count-1, because the upper
        // bound of the int Range is exclusive.
        int randSeed = _randomList.Count;
        for (int i = 0; i < randSeed; i++)
        {
            int rand = UnityEngine.Random.Range(0, randSeed);
            StoreData temp = _randomList[i];
            _randomList[i] = _randomList[rand];
            _randomList[rand] = temp;
        }

        // Re-swaps the first slot until it no longer holds the last configured entry. With a
        // single entry there is no other slot, so the loop is skipped.
        while (randSeed > 1 && _randomList[0] == _storeList[randSeed - 1]) {
            int rand2 = UnityEngine.Random.Range(0, randSeed);
            StoreData temp2 = _randomList[0];
            _randomList[0] = _randomList[rand2];
            _randomList[rand2] = temp2;
        }
	}

    /// <summary>
    /// Counted entries (non-negative _count) at or above the given level are reset to _count and
    /// their saves are dropped. Counted entries below that level with a positive counter lose one
    /// and are saved. Entries with a negative _count are never touched.
    /// </summary>
    private void clearByLevel(int level)
    {
        Dictionary<String, int> saves = GameManager.Instance.PlayerProfile.MBoxCountSave;
        foreach (MBoxData data in _list._list)
        {
            if (data._level >= level)
            {
                if (data._count >= 0)
                {
                    saves.Remove(data._id);
                    data.CurrentCount = data._count;
                }
            }
            else {
                if(data._count >= 0 && data.CurrentCount > 0){
                    data.CurrentCount--;
                    saves[data._id] = data.CurrentCount;
                }
            }
        }
    }

    /// <summary>
    /// Resolved only once; later calls return the cached array as it is.
    /// </summary>
    public StoreData[] getTipItems()
    {
        if (_storeDatas == null)
        {
            _storeDatas = new StoreData[_list._tipItems.Length];
            for (int i = 0; i < _list._tipItems.Length; i++)
            {
                _storeDatas[i] = StoreDataManager.Instance.GetStoreData(_list._tipItems[i]);
            }
        }

        return _storeDatas;
    }

    /// <summary>
    /// Adds up each attribute's HitValues times the value CraftManager gives for that parameter at
    /// the item's level. Items that are neither armor nor weapon score 0.
    /// </summary>
    public int GetStoreItemScore(EquipAttList attList, ItemData data)
    {
        float res = 0;
        if (ItemData.GetItemType(data) == ItemData.ItemType.Armor)
        {
            foreach (EquipAttributes value in attList._equipAttributes)
            {
                res += value.HitValues * CraftManager.GetArmorAttValue(value.HitParames, data._level);
            }
        }
        else if (ItemData.GetItemType(data) == ItemData.ItemType.Weapon)
        {
            foreach (EquipAttributes value in attList._equipAttributes)
            {
                res += value.HitValues * CraftManager.GetWeaponAttValue(value.HitParames, data._level);
            }
        }
        // The float total is truncated toward zero, so 12.9 becomes 12.
        return (int)res;
    }

	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Returns a position in _randomList, or -1 when the chosen id is not there. Every pick changes
    /// the counters, so consecutive calls depend on each other.
    /// </summary>
    private int randomReward()
    {
        // With random boxes switched off, a shared pointer walks the entries in order and wraps to
        // 0 at the end. The value it returns is an index into _list._list and skips the
        // _randomList lookup below.
        if (!CheatManager._isRandomMBox)
        {
            int num = CheatManager._mBoxPointer++;
            if (CheatManager._mBoxPointer >= _list._list.Count) CheatManager._mBoxPointer = 0;
            return num;
        }

        List<int> indexs = new List<int>();
        int minLevel = 1000000;
        MBoxData data = null;
        // Gathers the entries whose counter is exactly 0, keeping only those at the lowest level
        // seen; finding a lower level discards the earlier candidates. For entries at levels 3, 1
        // and 1, all at zero, the candidates end as the two level-1 entries.
        for (int i = 0; i < _list._list.Count; i++)
        {
            data = _list._list[i];
            if (data.CurrentCount == 0)
            {
                if (data._level < minLevel)
                {
                    indexs = new List<int>();
                    minLevel = data._level;
                }
                indexs.Add(i);
            }
        }

        if (indexs.Count > 0)
        {
            // The level reset runs before the pick, so it puts the chosen candidate's own counter
            // back to _count.
            clearByLevel(minLevel);
            int totalWeight = 0;
            foreach (int tIndex in indexs)
            {
                totalWeight += _list._list[tIndex]._weight;
            }

            // Weighted draw among the candidates. With weights 3 and 5 the total is 8: a roll of 0
            // to 2 picks the first, and 3 to 7 picks the second.
            int rand = UnityEngine.Random.Range(0, totalWeight);
            int weight = 0;

            foreach (int tIndex in indexs)
            {
                if (rand >= weight && rand < weight + _list._list[tIndex]._weight)
                {
                    data = _list._list[tIndex];
                    break;
                }
                weight += _list._list[tIndex]._weight;
            }
        }
        else
        {
            // No counter has reached zero, so an entry is drawn over all weights. Every counted
            // entry then moves one step closer to a guaranteed drop.
            data = _list._list[randomByWeight()];
            subAllCount();
        }

        // Maps the chosen entry back to its shuffled position by id. The first matching id wins.
        for (int i = 0; i < _randomList.Count; i++)
        {
            if (_randomList[i]._id == data._id)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Decrements and saves every entry with a non-negative _count. Entries with a negative _count
    /// are uncounted and stay unchanged.
    /// </summary>
    private void subAllCount()
    {
        foreach (MBoxData tIndex in _list._list)
        {
            if (tIndex._count >= 0)
            {
                tIndex.CurrentCount--;
                GameManager.Instance.PlayerProfile.MBoxCountSave[tIndex._id] = tIndex.CurrentCount;
            }
        }
    }

    /// <summary>
    /// Returns an index into _list._list by accumulating weights until the roll falls inside one
    /// entry's band.
    /// </summary>
    private int randomByWeight()
    {
        int rand = UnityEngine.Random.Range(0, (int) _totalWeight);
        int weight = 0;
        int id = 0;
        foreach (MBoxData data in _list._list)
        {
            if (rand >= weight && rand < weight + data._weight) return id;
            weight += data._weight;
            id++;
        }
        // Reached only when no band holds the roll, as when every weight is 0 and the roll is 0.
        // The last entry is then used.
        return _list._list.Count - 1;
    }

    public int getOpenReward()
    {
        int rand = randomReward();
        return rand;
    }

    /// <summary>
    /// Same as calling getOpenReward number times in a row, so each roll sees the counter changes
    /// made by the one before. A number of 0 gives an empty array.
    /// </summary>
    public int[] getOpenAllRewards(int number)
    {
        int[] indexs = new int[number];
        for (int i = 0; i < number; i++)
        {
            indexs[i] = randomReward();
        }
        return indexs;
    }

    /// <summary>
    /// Get the store item type. In mbox we only support hardware (weapon, armor, element, drug), packs, and softcurrency bank item.
    /// </summary>
    public EW_STORE_ITEM_TYPE GetStoreItemType(StoreData data, ItemData itemData)
    {
        EW_STORE_ITEM_TYPE type = EW_STORE_ITEM_TYPE.STORE_ITEM_NONE;
        // IAP data counts as a bank item before anything else is checked, and more than one item
        // makes a pack. Only single-item, non-IAP data is classified by its item type; other types
        // stay NONE.
        if (data._isIap)
        {
            type = EW_STORE_ITEM_TYPE.STORE_ITEM_BANK;
        }
        else if (data.Items.Length > 1) // a pack
        {
            type = EW_STORE_ITEM_TYPE.STORE_ITEM_PACK;
        }
        else
        {
            switch (ItemData.GetItemType(itemData))
            {
                case ItemData.ItemType.Weapon:
                    type = EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON;
                    break;
                case ItemData.ItemType.Armor:
                    type = EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR;
                    break;
                case ItemData.ItemType.Element:
                    type = EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT;
                    break;
                case ItemData.ItemType.Drug:
                    type = EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG;
                    break;
                default:
                    break;
            }
        }
        return type;
    }

    /// <summary>
    /// Builds a new EquipAttList on each call, holding the base value and up to three extra
    /// attributes at their minimum values. For any other type the list comes back empty. The item
    /// must really be WeaponData or ArmorData to match the type, because the cast throws otherwise.
    /// </summary>
    public EquipAttList GetAttList(ItemData data, EW_STORE_ITEM_TYPE type)
    {
        EquipAttList attList = ScriptableObject.CreateInstance<EquipAttList>();
        attList.name = "CreateAttForPurchaseStoreItem";
        switch (type)
        {
            case EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON:
                WeaponData weaponData = (WeaponData)data;
                int attMin = weaponData._basicAttMin;   // damage
                attList.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, attMin, true);

                // An id of null or "0" marks an unused attribute slot, and that slot adds nothing.
                if (weaponData._attrId1 != null && weaponData._attrId1 != "0") {  // is valid
                    EW_HIT_PARAMS attr = CraftManager.ParseAttribute(weaponData._attrId1);
                    attList.AddParam(attr, weaponData._attrMin1, true);
                }

                if (weaponData._attrId2 != null && weaponData._attrId2 != "0") {  // is valid
                    EW_HIT_PARAMS attr = CraftManager.ParseAttribute(weaponData._attrId2);
                    attList.AddParam(attr, weaponData._attrMin2, true);
                }
                
                if (weaponData._attrId3 != null && weaponData._attrId3 != "0") {  // is valid
                    EW_HIT_PARAMS attr = CraftManager.ParseAttribute(weaponData._attrId3);
                    attList.AddParam(attr, weaponData._attrMin3, true);
                }
                break;

            case EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR:
                // Armor mirrors the weapon case, with base defense added as physical resist.
                ArmorData armorData = (ArmorData)data;
                int defMin = armorData._basicDefMin;   // defense
                attList.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, defMin, true);

                if (armorData._attrId1 != null && armorData._attrId1 != "0") {  // is valid
                    EW_HIT_PARAMS attr = CraftManager.ParseAttribute(armorData._attrId1);
                    attList.AddParam(attr, armorData._attrMin1, true);
                }

                if (armorData._attrId2 != null && armorData._attrId2 != "0") {  // is valid
                    EW_HIT_PARAMS attr = CraftManager.ParseAttribute(armorData._attrId2);
                    attList.AddParam(attr, armorData._attrMin2, true);
                }

                if (armorData._attrId3 != null && armorData._attrId3 != "0") {  // is valid
                    EW_HIT_PARAMS attr = CraftManager.ParseAttribute(armorData._attrId3);
                    attList.AddParam(attr, armorData._attrMin3, true);
                }
                break;

            default:
                break;
        }

        return attList;

    }

    /// <summary>
    /// Receives the reward. The index param should be multiple indexs
    /// </summary>
    /// <param name="indexs">Indexs.</param>
    public void receiveReward(int[] indexs)
    {
        // Grants each position in array order through the single-index overload.
        foreach (int index in indexs)
        {
            receiveReward(index);
        }
    }
    public void receiveReward(int index)
    {
        // The index is a position in _randomList, as returned by the open methods. The first item
        // of the store data decides the type, even for packs.
        StoreData data = _randomList[index];
        ItemData itemData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
        EW_STORE_ITEM_TYPE storeType = GetStoreItemType(data, itemData);

        if (storeType == EW_STORE_ITEM_TYPE.STORE_ITEM_BANK)
        {
            // Hard currency goes through the wallet helper when any is set. Otherwise the soft
            // currency amount is added, even when it is 0.
            if (data.IapCost._hcCount > 0)
            {
                GWalletHelper.AddCurrency(data.IapCost._hcCount, "CREDIT_IN_GAME_AWARD", "Quest Reward");
            }
            else
            {
                GameManager.Instance.PlayerProfile.AddSoftCurrency(data.IapCost._scCount);
            }
        }
        else if (storeType == EW_STORE_ITEM_TYPE.STORE_ITEM_DRUG || storeType == EW_STORE_ITEM_TYPE.STORE_ITEM_ELEMENT)
        {
            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, data.Items[0].Count);
        }
        else if (storeType == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR || storeType == EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON)
        {
            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
            // Weapons and armor come with an attribute list built from their data's minimum
            // values.
            EquipAttList attList = GetAttList(itemData, storeType);
            // The NONE type falls through these branches, so nothing is granted for it.
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, attList, data.Items[0].Count);
        }
        else if (storeType == EW_STORE_ITEM_TYPE.STORE_ITEM_PACK)
        {
            // Each pack item is looked up and granted separately. Weapons and armor get their own
            // attribute list; all other items are added with a count only.
            foreach (var packItem in data.Items)
            {
                ItemData packItemData = GameManager.Instance.ItemDatabase[packItem.ItemID];
                ItemData.ItemType packItemType = ItemData.GetItemType(packItemData);
                ItemInfo packItemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                if (packItemType == ItemData.ItemType.Weapon || packItemType == ItemData.ItemType.Armor)
                {
                    EW_STORE_ITEM_TYPE packStoreType = packItemType == ItemData.ItemType.Weapon ? EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON : EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR;
                    EquipAttList packAttList = GetAttList(packItemData, packStoreType);
                    GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(packItemData, packItemInfo, packAttList, packItem.Count);
                }
                else
                {
                    GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(packItemData, packItemInfo, packItem.Count);
                }
            }
        }
    }

}
