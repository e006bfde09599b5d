/*
 * Turns a dropped pickup into a reward when a player-type object touches its trigger. Start sets
 * two timers: a delay before non-money loot can be picked up, and a lifetime after which the loot
 * removes itself. OnCollect branches on LootType: money goes to the profile's soft currency,
 * equipment and elements go into the profile's TempInventory, and a message or popup reports the
 * pickup. The static OnCollectWeapon and OnCollectArmor build a rolled attribute list from item
 * data before storing the item.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Collection depends on OnTriggerEnter, which Unity only calls when this object or the other one
/// has a collider set as a trigger.
/// </summary>
public class LootObject : MonoBehaviour {

    /// <summary>
    /// Seconds the loot stays in the scene uncollected; DestroySelf reads it once, when Start
    /// begins that coroutine.
    /// </summary>
    public int _lifeTime = 30;

    /// <summary>
    /// Key into GameManager.ItemDatabase; unused for money, which needs only LootObjCount.
    /// </summary>
    private string _lootObjId;
    public string LootObjId
    {
        get { return _lootObjId; }
        set { _lootObjId = value; }
    }

    private int _lootObjCount;
    public int LootObjCount
    {
        get { return _lootObjCount; }
        set { _lootObjCount = value; }
    }

    /// <summary>
    /// Must be set before Start runs, because Start reads it once to decide whether the pickup
    /// delay applies.
    /// </summary>
    private EW_LOOT_OBJ_TYPE _lootType;
    public EW_LOOT_OBJ_TYPE LootType
    {
        get { return _lootType; }
        set { _lootType = value; }
    }

    /// <summary>
    /// Seconds that non-money loot keeps its BoxCollider disabled after Start.
    /// </summary>
    private float _enableTriggerTime = 1.0f;
    private BoxCollider _collider;
    private Rigidbody _body;

    // private //
    void Start () {
        // Money skips the delay and can be collected at once; every other type needs a BoxCollider
        // on this object or GetComponent returns null here.
        if (EW_LOOT_OBJ_TYPE.LOOT_MONEY != _lootType)
        {
            _collider = GetComponent<BoxCollider>();
            _collider.enabled = false;
            StartCoroutine(EnableTrigger());
        }        
        // Runs for all loot types; OnCollect stops it with StopAllCoroutines before destroying the
        // object.
        StartCoroutine(DestroySelf());
	}

    private void Awake()
    {
    }

    void Update () {
    }

    private void OnTriggerEnter(Collider other)
    {
        // Objects with no IObjectEW component, or any object type other than OBJ_PLAYER, are
        // ignored.
        IObjectEW obj = other.gameObject.GetComponent<IObjectEW>();
        if (null != obj && EW_OBJECT_TYPE.OBJ_PLAYER == obj.ObjectType)
        {
            OnCollect();
        }
    }

    // private //
    void OnCollect()
    {
        // LootObjCount is used as the coin amount, and any promotion scaling is applied before the
        // hard-mode multiplier.
        if(_lootType == EW_LOOT_OBJ_TYPE.LOOT_MONEY)
        {
            // When the coin promotion is active, its scaleInt result replaces the raw count.
            int softCurrency = _lootObjCount;
            // PromotionManager
            if (PromotionManager.Instance.CoinPromotion.isInTime()) {
                softCurrency = PromotionManager.Instance.CoinPromotion.scaleInt(softCurrency);
            }
            
            // The float product is truncated toward zero by the int cast, e.g. 25 coins with a
            // factor of 1.5 gives 37.5 and then 37.
            if (GameManager.Instance.IsHardMode) {
                softCurrency = (int)((float)softCurrency*GameManager.Instance._gameConst.HARD_MODE_REWARD_TIMES);
            }
            // The same final amount is both credited and shown in the pickup popup.
            GameManager.Instance.PlayerProfile.AddSoftCurrency(softCurrency, false);
            SoundManager.Instance.PlaySoundEffect("money_loot");
            TutorialManager.Instance.OnPickupMoeny();
            CombatController.Instance.PopupPickupSc(softCurrency);
        }
        else if (_lootType == EW_LOOT_OBJ_TYPE.LOOT_EQUIPMENT)
        {
            SoundManager.Instance.PlaySoundEffect("item_loot");
            TutorialManager.Instance.OnPickupWeapon();

            GameManager gm = GameManager.Instance;
            // LootObjId must be a key in ItemDatabase for equipment and element loot.
            ItemData itemData = gm.ItemDatabase[_lootObjId];
            // A fresh ItemInfo from TempInventory is filled in by whichever collect method matches
            // the item type.
            ItemInfo itemInfo = gm.PlayerProfile.TempInventory.CreateItemInfo();

            ItemData.ItemType type = ItemData.GetItemType(itemData);
            if (type == ItemData.ItemType.Weapon) {
                OnCollectWeapon(itemData, itemInfo);
            } 
            else if (type == ItemData.ItemType.Armor) {
                OnCollectArmor(itemData, itemInfo);
            }        

            ItemData.ItemType campType = ItemData.GetItemType(itemData);
            // Stays 0 for items that are neither weapons nor armor, selecting the first color tag.
            int rareLevel = 0;
            if (campType == ItemData.ItemType.Weapon) {
                rareLevel = ((WeaponData)itemData)._rareColor - 1;
            } else if (campType == ItemData.ItemType.Armor) {
                rareLevel = ((ArmorData)itemData)._rareColor - 1;
            }
            // _rareColor counts from 1, so a rare color of 1 maps to tag index 0 and 3 maps to
            // index 2.
            string rareColorTag = MessageController.Instance._equipmentRareColorTags[rareLevel];
            
            MessageController.Instance.ShowMessage("IDS_LOOT", rareColorTag, itemData._displayName, "[#FFFFFF]");
        }
        else if (_lootType == EW_LOOT_OBJ_TYPE.LOOT_ELEMENT)
        {
            GameManager gm = GameManager.Instance;
            ItemData itemData = gm.ItemDatabase[_lootObjId];
            ElementData elementData = (ElementData)itemData;
            gm.PlayerProfile.TempInventory.ChangeElementCount(elementData._level, 1);

            // Elements pass empty color tags, so their message uses no rarity coloring.
            MessageController.Instance.ShowMessage("IDS_LOOT", string.Empty, itemData._displayName, string.Empty);
        }
        // Stops the pending lifetime and trigger coroutines so neither runs after collection.
        StopAllCoroutines();
        // When the loot sits under a parent, the whole parent object is destroyed; DestroySelf
        // removes only this object.
        if (transform.parent != null) {
            Destroy(transform.parent.gameObject);
        } else {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Builds attributes in three stages: base physical damage, then fixed attributes 1 to 3, then
    /// random crafted ones. It hands the result to TempInventory.AddItem with the given data and
    /// info. data must be a WeaponData, or the casts throw.
    /// </summary>
    public static void OnCollectWeapon(ItemData data, ItemInfo info)
    {
        GameManager gm = GameManager.Instance;

        // Created with ScriptableObject.CreateInstance and named so it can be identified; AddItem
        // takes it along with data and info.
        EquipAttList attList = ScriptableObject.CreateInstance<EquipAttList>();
        attList.name = "LootWeaponAttList";
        List<EquipAttributes> arrAttributes = new List<EquipAttributes>();
        List<string> arrAttributeIds = new List<string>();       

        {
            WeaponData weaponData = (WeaponData)data;
            // The int overload of Random.Range excludes the maximum, so a min of 10 and max of 15
            // rolls 10 to 14, while the stage-build cheat sets exactly 15.
            int attVal = Random.Range(weaponData._basicAttMin, weaponData._basicAttMax);
            if (AppManager._isStageBuild && CheatManager._EquipMaxValueEnabled) {
                attVal = weaponData._basicAttMax;
            }
            EquipAttributes att = new EquipAttributes();
            att.HitParames = EW_HIT_PARAMS.PHYSICAL_DAMAGE;
            att.HitValues = attVal;
            arrAttributes.Add(att);
        }

        {
            WeaponData weaponData = (WeaponData)data;
            // "0" marks an empty attribute slot; each filled slot adds both an attribute and its
            // id.
            if(weaponData._attrId1 != "0"){
                EW_HIT_PARAMS hitParam = CraftManager.ParseAttribute(weaponData._attrId1);
                int attVal = Random.Range((int)weaponData._attrMin1, (int)weaponData._attrMax1);
                if (AppManager._isStageBuild && CheatManager._EquipMaxValueEnabled) {
                    attVal = weaponData._attrMax1;
                }
                EquipAttributes att = new EquipAttributes();
                att.HitParames = hitParam;
                att.HitValues = attVal;
                arrAttributes.Add(att);
                arrAttributeIds.Add(weaponData._attrId1);
            }

            if (weaponData._attrId2 != "0") {
                EW_HIT_PARAMS hitParam = CraftManager.ParseAttribute(weaponData._attrId2);
                int attVal = Random.Range((int)weaponData._attrMin2, (int)weaponData._attrMax2);
                if (AppManager._isStageBuild && CheatManager._EquipMaxValueEnabled) {
                    attVal = weaponData._attrMax2;
                }
                EquipAttributes att = new EquipAttributes();
                att.HitParames = hitParam;
                att.HitValues = attVal;
                arrAttributes.Add(att);
                arrAttributeIds.Add(weaponData._attrId2);
            }

            if (weaponData._attrId3 != "0") {
                EW_HIT_PARAMS hitParam = CraftManager.ParseAttribute(weaponData._attrId3);
                int attVal = Random.Range((int)weaponData._attrMin3, (int)weaponData._attrMax3);
                if (AppManager._isStageBuild && CheatManager._EquipMaxValueEnabled) {
                    attVal = weaponData._attrMax3;
                }
                EquipAttributes att = new EquipAttributes();
                att.HitParames = hitParam;
                att.HitValues = attVal;
                arrAttributes.Add(att);
                arrAttributeIds.Add(weaponData._attrId3);
            }
        }

        {
            WeaponData weaponData = (WeaponData)data;

            // Each random slot runs only while fewer ids exist than its threshold. With no fixed
            // attributes, slot 1 adds one (count 1), slot 2 sees 1 < 2 and adds (count 2), and
            // slot 3 sees 2 < 1 fail. With two fixed ones, only slot 1 can add.
            if (weaponData._randomRate1 > 0.0f && arrAttributeIds.Count < 3)
            {
                EquipAttributes att = CraftManager.GenerateWeaponCraft(data._level, arrAttributeIds, weaponData._isDragon);
                if (null != att) {
                    arrAttributes.Add(att);
                    // Appending an id after each successful craft raises the count that the later
                    // thresholds test, and is included in the list passed to the next
                    // GenerateWeaponCraft call.
                    arrAttributeIds.Add(((WeaponData)data)._attrId3);
                }
            }

            if (weaponData._randomRate2 > 0.0f && arrAttributeIds.Count < 2)
            {
                EquipAttributes att = CraftManager.GenerateWeaponCraft(data._level, arrAttributeIds, weaponData._isDragon);
                if (null != att) {
                    arrAttributes.Add(att);
                    arrAttributeIds.Add(((WeaponData)data)._attrId3);
                }
            }

            if (weaponData._randomRate3 > 0.0f && arrAttributeIds.Count < 1)
            {
                EquipAttributes att = CraftManager.GenerateWeaponCraft(data._level, arrAttributeIds, weaponData._isDragon);
                if (null != att) {
                    arrAttributes.Add(att);
                    arrAttributeIds.Add(((WeaponData)data)._attrId3);
                }
            }
        }

        // Copies the list into the fixed-size array that EquipAttList stores, keeping the order
        // base, fixed, random.
        attList._equipAttributes = new EquipAttributes[arrAttributes.Count];
        for(int i = 0; i < arrAttributes.Count; ++i) {
            attList._equipAttributes[i] = arrAttributes[i];
        }
        gm.PlayerProfile.TempInventory.AddItem(data, info, attList);
    }

    /// <summary>
    /// Same three-stage build as OnCollectWeapon but for ArmorData: defense ranges,
    /// GenerateArmorCraft without a dragon flag, and a list named for armor.
    /// </summary>
    public static void OnCollectArmor(ItemData data, ItemInfo info) {
        GameManager gm = GameManager.Instance;

        EquipAttList attList = ScriptableObject.CreateInstance<EquipAttList>();
        attList.name = "LootArmorAttList";
        List<EquipAttributes> arrAttributes = new List<EquipAttributes>();
        List<string> arrAttributeIds = new List<string>();

        {
            ArmorData armorData = (ArmorData)data;
            int attVal = Random.Range(armorData._basicDefMin, armorData._basicDefMax);
            if (AppManager._isStageBuild && CheatManager._EquipMaxValueEnabled) {
                attVal = armorData._basicDefMax;
            }
            EquipAttributes att = new EquipAttributes();
            // The base roll becomes physical resistance, where weapons use physical damage.
            att.HitParames = EW_HIT_PARAMS.PHYSICAL_RESIST;
            att.HitValues = attVal;
            arrAttributes.Add(att);
        }

        {
            ArmorData armorData = (ArmorData)data;
            if (armorData._attrId1 != "0") {
                EW_HIT_PARAMS hitParam = CraftManager.ParseAttribute(armorData._attrId1);
                int attVal = Random.Range((int)armorData._attrMin1, (int)armorData._attrMax1);
                if (AppManager._isStageBuild && CheatManager._EquipMaxValueEnabled) {
                    attVal = armorData._attrMax1;
                }
                EquipAttributes att = new EquipAttributes();
                att.HitParames = hitParam;
                att.HitValues = attVal;
                arrAttributes.Add(att);
                arrAttributeIds.Add(armorData._attrId1);
            }

            if (armorData._attrId2 != "0") {
                EW_HIT_PARAMS hitParam = CraftManager.ParseAttribute(armorData._attrId2);
                int attVal = Random.Range((int)armorData._attrMin2, (int)armorData._attrMax2);
                if (AppManager._isStageBuild && CheatManager._EquipMaxValueEnabled) {
                    attVal = armorData._attrMax2;
                }
                EquipAttributes att = new EquipAttributes();
                att.HitParames = hitParam;
                att.HitValues = attVal;
                arrAttributes.Add(att);
                arrAttributeIds.Add(armorData._attrId2);
            }

            if (armorData._attrId3 != "0") {
                EW_HIT_PARAMS hitParam = CraftManager.ParseAttribute(armorData._attrId3);
                int attVal = Random.Range((int)armorData._attrMin3, (int)armorData._attrMax3);
                if (AppManager._isStageBuild && CheatManager._EquipMaxValueEnabled) {
                    attVal = armorData._attrMax3;
                }
                EquipAttributes att = new EquipAttributes();
                att.HitParames = hitParam;
                att.HitValues = attVal;
                arrAttributes.Add(att);
                arrAttributeIds.Add(armorData._attrId3);
            }
        }

        {
            ArmorData armorData = (ArmorData)data;

            // Uses the same declining thresholds of 3, 2 and 1 as the weapon version, so each
            // success can block the later slots.
            if (armorData._randomRate1 > 0.0f && arrAttributeIds.Count < 3) {
                EquipAttributes att = CraftManager.GenerateArmorCraft(data._level, arrAttributeIds);
                if (null != att) {
                    arrAttributes.Add(att);
                    arrAttributeIds.Add(((ArmorData)data)._attrId3);
                }
            }

            if (armorData._randomRate2 > 0.0f && arrAttributeIds.Count < 2) {
                EquipAttributes att = CraftManager.GenerateArmorCraft(data._level, arrAttributeIds);
                if (null != att) {
                    arrAttributes.Add(att);
                    arrAttributeIds.Add(((ArmorData)data)._attrId3);
                }
            }

            if (armorData._randomRate3 > 0.0f && arrAttributeIds.Count < 1) {
                EquipAttributes att = CraftManager.GenerateArmorCraft(data._level, arrAttributeIds);
                if (null != att) {
                    arrAttributes.Add(att);
                    arrAttributeIds.Add(((ArmorData)data)._attrId3);
                }
            }
        }

        attList._equipAttributes = new EquipAttributes[arrAttributes.Count];
        for (int i = 0; i < arrAttributes.Count; ++i) {
            attList._equipAttributes[i] = arrAttributes[i];
        }
        gm.PlayerProfile.TempInventory.AddItem(data, info, attList);
    }

    IEnumerator DestroySelf() {
        // Destroys only this object, even when OnCollect would have removed its parent.
        yield return new WaitForSeconds(_lifeTime);
        Destroy(this.gameObject);
    }

    IEnumerator EnableTrigger() {
        // _collider was cached in Start; only non-money loot starts this coroutine, so it is never
        // null here.
        yield return new WaitForSeconds(_enableTriggerTime);
        _collider.enabled = true;
    }
}
