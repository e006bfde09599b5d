/*
 * Builds static lookup tables from the assigned data assets when Start runs, then answers static
 * queries. The queries roll new equipment attributes, measure attribute value ranges, check stored
 * values and compute an item's score after all forge steps. Start first fills two mirror maps
 * between attribute name strings and EW_HIT_PARAMS, then builds dictionaries keyed by attribute id
 * from each craft asset, then the forge cost and effect arrays. Attribute rolls hand entries and
 * weights to RollUtility.GetRollResult, map the chosen id through ParseAttribute and draw a value
 * from the content row for the item's star. Every static table stays null until some instance's
 * Start has run, and a later instance's Start replaces the shared tables.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 装备属性管理器
/// </summary>
public class CraftManager : MonoBehaviour
{
    // 武器合成数据
    public ForgeAttributeDataBase _weaponCraftDic;
    /// <summary>
    /// Filled by LoadCraftFile from _weaponCraftDic, keyed by each entry's _attributeId. It is read
    /// by non-dragon weapon rolls and range queries, and by weapon worth, validation and name
    /// lookups.
    /// </summary>
    private static Dictionary<string, ForgeAttributeData> _weaponCraftData; // 武器属性数据

    // 盔甲合成数据
    public ForgeAttributeDataBase _armorCraftDic;
    /// <summary>
    /// Keyed by _attributeId and read by GenerateArmorCraft, GetArmorAttValue and GetArmorAttName.
    /// </summary>
    private static Dictionary<string, ForgeAttributeData> _armorCraftData; // 盔甲属性数据

    public ForgeAttributeDataBase _armorUpgradeCraftDic;
    /// <summary>
    /// Read by the non-dragon branches of GetArmorUpgradeAttRange, GenerateArmorUpgradeCraft and
    /// IsArmorAttrDataValid.
    /// </summary>
    private static Dictionary<string, ForgeAttributeData> _armorUpgradeCraftData; // 盔甲强化属性数据

    public ForgeAttributeDataBase _dragonWeaponUpgradeCraftDic;
    /// <summary>
    /// Read by the dragon branches of GetWeaponUpgradeAttRange, GenerateWeaponCraft and
    /// IsWeaponAttrDataValid.
    /// </summary>
    private static Dictionary<string, ForgeAttributeData> _dragonWeaponUpgradeCraftData; // 龙武器强化属性数据

    public ForgeAttributeDataBase _dragonArmorUpgradeCraftDic;
    /// <summary>
    /// Read by the dragon branches of GetArmorUpgradeAttRange, GenerateArmorUpgradeCraft and
    /// IsArmorAttrDataValid.
    /// </summary>
    private static Dictionary<string, ForgeAttributeData> _dragonArmorUpgradeCraftData; // 龙盔甲强化属性数据

    // 反转译属性参数
    private static Dictionary<string, EW_HIT_PARAMS> _attributeParseData;
    /// <summary>
    /// Mirror of _attributeParseData in the other direction, with the same 19 pairs. A name added
    /// to one map must be added to the other, or lookups that go from a parameter back to a craft
    /// table entry will throw.
    /// </summary>
    private static Dictionary<EW_HIT_PARAMS, string> _attReverseParseData;

    // 武器锻造配置数据
    public ForgeCostDataBase _forgeCostDataBase;
    /// <summary>
    /// The forge arrays are indexed by a 1-based forge count or level minus one. The accessors
    /// further down return null, 0 or false for any position outside an array instead of throwing.
    /// </summary>
    private static ForgeCostData[] _forgeCostDataList;
    public ForgeCostDataBase _armorForgeCostDataBase;
    private static ForgeCostData[] _armorForgeCostDataList;
    public ForgeEffectDataBase _forgeEffectDataBase;
    private static ForgeEffectData[] _forgeEffectDataList;
    public ForgeEffectDataBase _dragonForgeEffectDataBase;
    private static ForgeEffectData[] _dragonForgeEffectDataList;
    public ForgeEffectDataBase _armorForgeEffectDataBase;
    private static ForgeEffectData[] _armorForgeEffectDataList;
    public ForgeEffectDataBase _dragonArmorForgeEffectDataBase;
    private static ForgeEffectData[] _dragonArmorForgeEffectDataList;
    // 兵器锻造特性数据
    public ElementConstructionDataBase _elementConstructionDataBase;
    /// <summary>
    /// Keyed by _elementId; GetElementConstructionData returns null for ids missing here.
    /// </summary>
    private static Dictionary<string, ElementConstructionData> _elementConstructionDataDictionary;


    //	//////////////////////////////////////////////////
    //	     public methods                               
    public static string _attStr = string.Empty;

    /// <summary>
    /// 生成llist方便rand方法使用
    /// </summary>
    private void GenerateForgeList()
    {
        // Cost arrays exist only in weapon and armor forms, while effect arrays are split into
        // plain and dragon forms for each.
        _forgeCostDataList = _forgeCostDataBase._dataTable;
        _forgeEffectDataList = _forgeEffectDataBase._dataTable;
        _armorForgeCostDataList = _armorForgeCostDataBase._dataTable;
        _armorForgeEffectDataList = _armorForgeEffectDataBase._dataTable;
        _dragonForgeEffectDataList = _dragonForgeEffectDataBase._dataTable;
        _dragonArmorForgeEffectDataList = _dragonArmorForgeEffectDataBase._dataTable;
    }

    /// <summary>
    /// Each dictionary is created anew, so a second call replaces the tables rather than adding to
    /// them. Add throws ArgumentException on a duplicate _attributeId or _elementId within one
    /// asset; that stops Start before GenerateForgeList runs and leaves any table not yet built
    /// unset.
    /// </summary>
    private void LoadCraftFile()
    {
        _weaponCraftData = new Dictionary<string, ForgeAttributeData>();
        foreach (ForgeAttributeData data in _weaponCraftDic.dataTable)
        {
            _weaponCraftData.Add(data._attributeId, data);
        }

        _armorCraftData = new Dictionary<string, ForgeAttributeData>();
        foreach (ForgeAttributeData data in _armorCraftDic.dataTable)
        {
            _armorCraftData.Add(data._attributeId, data);
        }

        _armorUpgradeCraftData = new Dictionary<string, ForgeAttributeData>();
        foreach (ForgeAttributeData data in _armorUpgradeCraftDic.dataTable)
        {
            _armorUpgradeCraftData.Add(data._attributeId, data);
        }

        // 兵器锻造特性数据
        _elementConstructionDataDictionary = new Dictionary<string, ElementConstructionData>();
        foreach (ElementConstructionData constructionData in _elementConstructionDataBase._dataTable)
        {
            _elementConstructionDataDictionary.Add(constructionData._elementId, constructionData);
        }

        _dragonWeaponUpgradeCraftData = new Dictionary<string, ForgeAttributeData>();
        foreach (ForgeAttributeData data in _dragonWeaponUpgradeCraftDic.dataTable)
        {
            _dragonWeaponUpgradeCraftData.Add(data._attributeId, data);
        }

        _dragonArmorUpgradeCraftData = new Dictionary<string, ForgeAttributeData>();
        foreach (ForgeAttributeData data in _dragonArmorUpgradeCraftDic.dataTable)
        {
            _dragonArmorUpgradeCraftData.Add(data._attributeId, data);
        }
    }

    // Use this for initialization
    private void Start()
    {
        // Parse maps come first, then the attribute dictionaries, then the forge arrays. A static
        // method called by another component before this Start has run finds a null table and
        // throws.
        GenerateAttributeParseData();
        GenerateReverseAttributeParseData();
        LoadCraftFile();

        GenerateForgeList();
    }

    // Update is called once per frame
	private void Update ()
    {
    }

    //////////////////////////////////////////////////
    //	     private methods                              
    private void GenerateAttributeParseData()
    {
        // Keys must match the _attributeId strings in the craft assets exactly, because the
        // generators pass a rolled _attributeId straight to ParseAttribute. Assignment by indexer
        // overwrites a repeated key instead of throwing.
        _attributeParseData = new Dictionary<string, EW_HIT_PARAMS>();

        _attributeParseData["attack"] = EW_HIT_PARAMS.PHYSICAL_DAMAGE;
        _attributeParseData["fire_att"] = EW_HIT_PARAMS.FIRE_DAMAGE;
        _attributeParseData["posion_att"] = EW_HIT_PARAMS.POISON_DAMAGE;
        _attributeParseData["thunder_att"] = EW_HIT_PARAMS.THUNDER_DAMAGE;
        _attributeParseData["ice_att"] = EW_HIT_PARAMS.ICE_DAMAGE;

        _attributeParseData["crit_rate"] = EW_HIT_PARAMS.CRITICAL_STRIKE_CHANCE;
        _attributeParseData["crit_damage"] = EW_HIT_PARAMS.CRITICAL_STRIKE_DAMAGE;

        _attributeParseData["exp_add"] = EW_HIT_PARAMS.EXP_ADD;
        _attributeParseData["rage_restore"] = EW_HIT_PARAMS.RAGE_RESTORE;
        _attributeParseData["mana_restore"] = EW_HIT_PARAMS.MANA_RESTORE;
        _attributeParseData["hp_restore"] = EW_HIT_PARAMS.HP_RESTORE;

        _attributeParseData["run_speed_p"] = EW_HIT_PARAMS.RUN_SPEED_PERCENT;

        _attributeParseData["hp"] = EW_HIT_PARAMS.HITPOINT;
        _attributeParseData["mana"] = EW_HIT_PARAMS.MANAPOINT;

        _attributeParseData["fire_resist"] = EW_HIT_PARAMS.FIRE_RESIST;
        _attributeParseData["posion_resist"] = EW_HIT_PARAMS.POISON_RESIST;
        _attributeParseData["thunder_resist"] = EW_HIT_PARAMS.THUNDER_RESIST;
        _attributeParseData["ice_resist"] = EW_HIT_PARAMS.ICE_RESIST;
        _attributeParseData["def"] = EW_HIT_PARAMS.PHYSICAL_RESIST;
    }

    private void GenerateReverseAttributeParseData()
    {
        // Each entry mirrors one in GenerateAttributeParseData, so name to parameter and back
        // returns the same string that the craft dictionaries are keyed by.
        _attReverseParseData = new Dictionary<EW_HIT_PARAMS, string>();

        _attReverseParseData[EW_HIT_PARAMS.PHYSICAL_DAMAGE] = "attack";
        _attReverseParseData[EW_HIT_PARAMS.FIRE_DAMAGE] = "fire_att";
        _attReverseParseData[EW_HIT_PARAMS.POISON_DAMAGE] = "posion_att";
        _attReverseParseData[EW_HIT_PARAMS.THUNDER_DAMAGE] = "thunder_att";
        _attReverseParseData[EW_HIT_PARAMS.ICE_DAMAGE] = "ice_att";

        _attReverseParseData[EW_HIT_PARAMS.CRITICAL_STRIKE_CHANCE] = "crit_rate";
        _attReverseParseData[EW_HIT_PARAMS.CRITICAL_STRIKE_DAMAGE] = "crit_damage";

        _attReverseParseData[EW_HIT_PARAMS.EXP_ADD] = "exp_add";
        _attReverseParseData[EW_HIT_PARAMS.RAGE_RESTORE] = "rage_restore";
        _attReverseParseData[EW_HIT_PARAMS.MANA_RESTORE] = "mana_restore";
        _attReverseParseData[EW_HIT_PARAMS.HP_RESTORE] = "hp_restore";

        _attReverseParseData[EW_HIT_PARAMS.RUN_SPEED_PERCENT] = "run_speed_p";

        _attReverseParseData[EW_HIT_PARAMS.HITPOINT] = "hp";
        _attReverseParseData[EW_HIT_PARAMS.MANAPOINT] = "mana";

        _attReverseParseData[EW_HIT_PARAMS.FIRE_RESIST] = "fire_resist";
        _attReverseParseData[EW_HIT_PARAMS.POISON_RESIST] = "posion_resist";
        _attReverseParseData[EW_HIT_PARAMS.THUNDER_RESIST] = "thunder_resist";
        _attReverseParseData[EW_HIT_PARAMS.ICE_RESIST] = "ice_resist";
        _attReverseParseData[EW_HIT_PARAMS.PHYSICAL_RESIST] = "def";
    }

    /// <summary>
    /// 得到武器强化属性数字范围
    /// </summary>
    public static void GetWeaponUpgradeAttRange(int weaponLevel, bool isDragon, out int min, out int max)
    {
        // The non-dragon case reads the weapon craft table and the dragon case the dragon weapon
        // upgrade table; both follow the level rule of GetEquipmentUpgradeAttRange.
        if (!isDragon)
        {
            GetEquipmentUpgradeAttRange(weaponLevel, _weaponCraftData, out min, out max);
        }
        else
        {
            GetEquipmentUpgradeAttRange(weaponLevel, _dragonWeaponUpgradeCraftData, out min, out max);
        }
    }

    /// <summary>
    /// 得到盔甲强化属性数字范围
    /// </summary>
    public static void GetArmorUpgradeAttRange(int armorLevel, bool isDragon, out int min, out int max)
    {
        // The non-dragon case reads the armor upgrade table and the dragon case the dragon armor
        // upgrade table.
        if (!isDragon)
        {
            GetEquipmentUpgradeAttRange(armorLevel, _armorUpgradeCraftData, out min, out max);
        }
        else
        {
            GetEquipmentUpgradeAttRange(armorLevel, _dragonArmorUpgradeCraftData, out min, out max);
        }
    }

    /// <summary>
    /// 根据level得到所有强化属性数字范围
    /// </summary>
    private static void GetEquipmentUpgradeAttRange(int level, Dictionary<string, ForgeAttributeData> dataBase, out int min, out int max)
    {
        // Scans every attribute's row for the level and keeps the smallest minimum and the largest
        // maximum, each multiplied by that row's _worth and cast to int. Example: rows (min 3, max
        // 8, worth 2.5) and (min 5, max 10, worth 1) give 7..20 and 5..10, so the outputs are 5
        // and 20. An empty dictionary leaves the seed values 999999 and 0.
        int tmpMin = 999999;
        int tmpMax = 0;
        foreach (ForgeAttributeData data in dataBase.Values)
        {
            // level is 1-based and must not exceed any row list's length, or the indexing throws.
            ForgeAttributeContent content = data._contentList[level - 1];
            int tmp_min = (int)(content._min * content._worth);
            int tmp_max = (int)(content._max * content._worth);
            if (tmp_min < tmpMin)
            {
                tmpMin = tmp_min;
            }

            if (tmp_max > tmpMax)
            {
                tmpMax = tmp_max;
            }
        }

        min = tmpMin;
        max = tmpMax;
    }

    /// <summary>
    /// 武器合成新词条
    /// </summary>
    public static EquipAttributes GenerateWeaponCraft(int itemStar, List<string> obviateList, bool isDragon)
    {
        // Dragon weapons roll from the dragon weapon upgrade table; all others roll from the
        // weapon craft table.
        Dictionary<string, ForgeAttributeData> dict = null;
        if (isDragon)
        {
            dict = _dragonWeaponUpgradeCraftData;
        }
        else
        {
            dict = _weaponCraftData;
        }

        EquipAttributes attributes = new EquipAttributes();
        
        // The array is sized for every key, but excluded keys do not advance index, so the last
        // slots stay null. For example, 5 keys with 2 excluded fill slots 0 to 2 and leave 3 and 4
        // null, and GetRollResult skips null slots.
        int length = dict.Count;
        RollData[] rollData = new RollData[length];
        Dictionary<string, ForgeAttributeData>.KeyCollection keyCollection = dict.Keys;
        int index = 0;
        foreach (string s in keyCollection)
        {
            // A null obviateList excludes nothing; entries are matched by dictionary key, which
            // LoadCraftFile set to _attributeId.
            if (obviateList == null || !obviateList.Contains(s))
            {
                rollData[index] = new RollData();
                rollData[index]._value = dict[s]._attributeId;
                rollData[index]._weight = dict[s]._weight;

                index++;
            }
        }

        // If every key is excluded, all slots are null, GetRollResult returns null, and the reads
        // of resultData below throw NullReferenceException.
        RollData resultData = RollUtility.GetRollResult(rollData);

        // 输出字段
        _attStr = dict[resultData._value]._displayNameId;

        // The static _attStr set just above is overwritten by every generator call, so a caller
        // must read it before the next roll. The rolled id is then mapped to its EW_HIT_PARAMS.
        attributes.HitParames = ParseAttribute(resultData._value);
        ForgeAttributeData forgeData = dict[resultData._value];

        // itemStar picks the content row at itemStar - 1, so star 1 uses the first row and stars
        // outside the row count throw. The value is drawn with UnityEngine.Random.Range between
        // that row's _min and _max.
        attributes.HitValues = UnityEngine.Random.Range(forgeData._contentList[itemStar - 1]._min, forgeData._contentList[itemStar - 1]._max);
        // When both AppManager._isStageBuild and CheatManager._EquipMaxValueEnabled are set, the
        // drawn value is replaced by the row's _max.
        if (AppManager._isStageBuild && CheatManager._EquipMaxValueEnabled)
        {
            attributes.HitValues = forgeData._contentList[itemStar - 1]._max;
        }

        return attributes;
    }

    /// <summary>
    /// 盔甲合成新词条
    /// </summary>
    public static EquipAttributes GenerateArmorCraft(int itemStar, List<string> obviateList)
    {
        // Same steps as GenerateWeaponCraft over the armor craft table only, with no dragon
        // variant. The same null-slot and star-index rules apply.
        EquipAttributes attributes = new EquipAttributes();

        int length = _armorCraftData.Count;
        RollData[] rollData = new RollData[length];
        Dictionary<string, ForgeAttributeData>.KeyCollection keyCollection = _armorCraftData.Keys;
        int index = 0;
        foreach (string s in keyCollection)
        {
            if (obviateList == null || !obviateList.Contains(s))
            {
                rollData[index] = new RollData();
                rollData[index]._value = _armorCraftData[s]._attributeId;
                rollData[index]._weight = _armorCraftData[s]._weight;

                index++;
            }
        }

        RollData resultData = RollUtility.GetRollResult(rollData);

        // 输出字段
        _attStr = _armorCraftData[resultData._value]._displayNameId;

        attributes.HitParames = ParseAttribute(resultData._value);
        ForgeAttributeData forgeData = _armorCraftData[resultData._value];

        attributes.HitValues = UnityEngine.Random.Range(forgeData._contentList[itemStar - 1]._min, forgeData._contentList[itemStar - 1]._max);
        if (AppManager._isStageBuild && CheatManager._EquipMaxValueEnabled)
        {
            attributes.HitValues = forgeData._contentList[itemStar - 1]._max;
        }

        return attributes;
    }

    /// <summary>
    /// 盔甲合成新词条
    /// </summary>
    public static EquipAttributes GenerateArmorUpgradeCraft(int itemStar, bool isDragon)
    {
        // Dragon armor rolls from the dragon armor upgrade table; all other armor rolls from the
        // armor upgrade table.
        Dictionary<string, ForgeAttributeData> dict = null;
        if (isDragon)
        {
            dict = _dragonArmorUpgradeCraftData;
        }
        else
        {
            dict = _armorUpgradeCraftData;
        }

        EquipAttributes attributes = new EquipAttributes();

        int length = dict.Count;
        RollData[] rollData = new RollData[length];
        Dictionary<string, ForgeAttributeData>.KeyCollection keyCollection = dict.Keys;
        int index = 0;
        // There is no exclusion list here, so every slot is filled; unlike the other two
        // generators, no max-value branch follows the draw.
        foreach (string s in keyCollection)
        {
            rollData[index] = new RollData();
            rollData[index]._value = dict[s]._attributeId;
            rollData[index]._weight = dict[s]._weight;

            index++;
        }

        RollData resultData = RollUtility.GetRollResult(rollData);

        // 输出字段
        _attStr = dict[resultData._value]._displayNameId;

        attributes.HitParames = ParseAttribute(resultData._value);
        ForgeAttributeData forgeData = dict[resultData._value];

        attributes.HitValues = UnityEngine.Random.Range(forgeData._contentList[itemStar - 1]._min, forgeData._contentList[itemStar - 1]._max);

        return attributes;
    }

    /// <summary>
    /// 得到物品词条列表
    /// </summary>
    /// <returns>The att list.</returns>
    /// <param name="data">Item data.</param>
    public static EquipAttList GetAttList(ItemData data)
    {
        // A new EquipAttList is created on every call. Item types other than Weapon and Armor get
        // it back with no parameters added.
        EquipAttList attList = ScriptableObject.CreateInstance<EquipAttList>();
        attList.name = "CreateAttForPurchaseStoreItem";
        switch (ItemData.GetItemType(data))
        {
            case ItemData.ItemType.Weapon:
                {
                    WeaponData weaponData = (WeaponData)data;
                    // The base stat is added first, at index 0, which the max-value methods read
                    // as the base and skip when summing the other attributes.
                    int physicalDmg = weaponData._basicAttMin;
                    attList.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, physicalDmg, true);

                    // Each of the three optional slots is skipped when its id is null or "0".
                    // Otherwise the id goes through ParseAttribute, which throws for ids missing
                    // from the parse map, and the slot's minimum value is added.
                    if (weaponData._attrId1 != null && weaponData._attrId1 != "0")
                    {
                        EW_HIT_PARAMS parame1 = ParseAttribute(weaponData._attrId1);
                        attList.AddParam(parame1, weaponData._attrMin1, true);
                    }
                    if (weaponData._attrId2 != null && weaponData._attrId2 != "0")
                    {
                        EW_HIT_PARAMS parame2 = ParseAttribute(weaponData._attrId2);
                        attList.AddParam(parame2, weaponData._attrMin2, true);
                    }
                    if (weaponData._attrId3 != null && weaponData._attrId3 != "0")
                    {
                        EW_HIT_PARAMS parame3 = ParseAttribute(weaponData._attrId3);
                        attList.AddParam(parame3, weaponData._attrMin3, true);
                    }
                    break;
                }
            case ItemData.ItemType.Armor:
                {
                    // Armor uses the same layout, with the minimum basic defence added first as
                    // PHYSICAL_RESIST.
                    ArmorData armorData = (ArmorData)data;
                    int basicDef = armorData._basicDefMin;
                    attList.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, basicDef, true);

                    if (armorData._attrId1 != null && armorData._attrId1 != "0")
                    {
                        EW_HIT_PARAMS parame1 = ParseAttribute(armorData._attrId1);
                        attList.AddParam(parame1, armorData._attrMin1, true);
                    }
                    if (armorData._attrId2 != null && armorData._attrId2 != "0")
                    {
                        EW_HIT_PARAMS parame2 = ParseAttribute(armorData._attrId2);
                        attList.AddParam(parame2, armorData._attrMin2, true);
                    }
                    if (armorData._attrId3 != null && armorData._attrId3 != "0")
                    {
                        EW_HIT_PARAMS parame3 = ParseAttribute(armorData._attrId3);
                        attList.AddParam(parame3, armorData._attrMin3, true);
                    }
                    break;
                }
        }

        return attList;
    }

    /// <summary>
    /// 物品装备属性，已经洗练后的属性数据加成后的结果(为了防止以后还存在与装备属性公式，固可变化)
    /// </summary>
    /// <returns>The item max value.</returns>
    /// <param name="data">Item data.</param>
    public static int GetStoreItemMaxValue(ItemData data)
    {
        // Sums three parts and truncates the total to int: the base stat after every forge step
        // from zero, the worth-weighted value of each IsNature attribute, and the level's
        // LateGameConst upgrade value times the level. Example: base 120.6, nature 30.2 and forge
        // 10 give 160.8, returned as 160. Items that are neither weapon nor armor return 0.
        float result = 0f;

        float baseNum = 0;
        float natureAttNum = 0;
        float forgeNum = 0;

        ItemData.ItemType type = ItemData.GetItemType(data);
        EquipAttList att = GetAttList(data);
        if (type == ItemData.ItemType.Weapon)
        {
            WeaponData weaponData = (WeaponData)data;
            float physicalAtt = att._equipAttributes[0].HitValues;
            // forgedTime 0 makes GetWeaponBasicMax apply every forge step from the first one.
            baseNum = GetWeaponBasicMax(weaponData._level, physicalAtt, 0, weaponData._isDragon);
            int indexAtt = 0;
            // Index 0 is the base stat already counted in baseNum, so it is skipped. Each later
            // IsNature entry adds its value times the per-level worth from the weapon craft table.
            foreach (EquipAttributes attData in att._equipAttributes)
            {
                if (indexAtt == 0)
                {
                    indexAtt++;
                    continue;
                }
                if (attData.IsNature)
                {
                    natureAttNum += GetWeaponAttValue(attData.HitParames, weaponData._level) * attData.HitValues;
                }
                indexAtt++;
            }

            if (weaponData._isDragon)
            {
                // Upgrade arrays are indexed by level - 1, so the level must be at least 1 and
                // within the array; dragon weapons read the dragon array.
                forgeNum = GameManager.Instance.LateGameConst.dragonWeaponUpgradeAttValues[weaponData._level - 1] * weaponData._level;
            }
            else
            {
                forgeNum = GameManager.Instance.LateGameConst.weaponUpgradeAttValues[weaponData._level - 1] * weaponData._level;
            }
        }
        else if (type == ItemData.ItemType.Armor)
        {
            ArmorData armorData = (ArmorData)data;
            float basicDef = att._equipAttributes[0].HitValues;
            // Armor follows the weapon branch, using the armor craft worth table and the armor
            // upgrade arrays.
            baseNum = GetArmorBasicMax(armorData._level, basicDef, 0, armorData._isDragon);
            int indexAtt = 0;
            foreach (EquipAttributes attData in att._equipAttributes)
            {
                if (indexAtt == 0)
                {
                    indexAtt++;
                    continue;
                }
                if (attData.IsNature)
                {
                    natureAttNum += GetArmorAttValue(attData.HitParames, armorData._level) * attData.HitValues;
                }
                indexAtt++;
            }

            if (armorData._isDragon)
            {
                forgeNum = GameManager.Instance.LateGameConst.dragonArmorUpgradeAttValues[armorData._level - 1] * armorData._level;
            }
            else
            {
                forgeNum = GameManager.Instance.LateGameConst.armorUpgradeAttValues[armorData._level - 1] * armorData._level;
            }
        }

        result = baseNum + natureAttNum + forgeNum;
        return (int)result;
    }

    /// <summary>
    /// 物品装备属性，已经洗练后的属性数据加成后的结果(为了防止以后还存在与装备属性公式，固可变化)
    /// </summary>
    /// <returns>The item max value.</returns>
    /// <param name="itemInventory">Item inventory.</param>
    public static int GetInventoryItemMaxValue(ItemInventory itemInventory)
    {
        // Computes the same sum as GetStoreItemMaxValue from an owned item. It reads the item's
        // stored EquipAttList instead of building one from ItemData, and starts the forge loop at
        // the item's forged count, so steps already counted are not applied again.
        float result = 0f;

        float baseNum = 0;
        float natureAttNum = 0;
        float forgeNum = 0;

        ItemData data = itemInventory.ItemData;
        EquipAttList att = itemInventory.EquipAttList;

        ItemData.ItemType type = ItemData.GetItemType(data);
        if (type == ItemData.ItemType.Weapon)
        {
            WeaponData weaponData = (WeaponData)data;
            // The stored list must keep the base stat at index 0, since it is read here as the
            // base and skipped in the loop below.
            float physicalAtt = att._equipAttributes[0].HitValues;
            baseNum = GetWeaponBasicMax(weaponData._level, physicalAtt, itemInventory.GetForgedTime(), weaponData._isDragon);
            int indexAtt = 0;
            foreach (EquipAttributes attData in att._equipAttributes)
            {
                if (indexAtt == 0)
                {
                    indexAtt++;
                    continue;
                }
                if (attData.IsNature)
                {
                    natureAttNum += GetWeaponAttValue(attData.HitParames, weaponData._level) * attData.HitValues;
                }
                indexAtt++;
            }

            if (weaponData._isDragon)
            {
                forgeNum = GameManager.Instance.LateGameConst.dragonWeaponUpgradeAttValues[weaponData._level - 1] * weaponData._level;
            }
            else
            {
                forgeNum = GameManager.Instance.LateGameConst.weaponUpgradeAttValues[weaponData._level - 1] * weaponData._level;
            }
        }
        else if (type == ItemData.ItemType.Armor)
        {
            ArmorData armorData = (ArmorData)data;
            float basicDef = att._equipAttributes[0].HitValues;
            baseNum = GetArmorBasicMax(armorData._level, basicDef, itemInventory.GetForgedTime(), armorData._isDragon);
            int indexAtt = 0;
            foreach (EquipAttributes attData in att._equipAttributes)
            {
                if (indexAtt == 0)
                {
                    indexAtt++;
                    continue;
                }
                if (attData.IsNature)
                {
                    natureAttNum += GetArmorAttValue(attData.HitParames, armorData._level) * attData.HitValues;
                }
                indexAtt++;
            }

            if (armorData._isDragon)
            {
                forgeNum = GameManager.Instance.LateGameConst.dragonArmorUpgradeAttValues[armorData._level - 1] * armorData._level;
            }
            else
            {
                forgeNum = GameManager.Instance.LateGameConst.armorUpgradeAttValues[armorData._level - 1] * armorData._level;
            }
        }

        result = baseNum + natureAttNum + forgeNum;
        return (int)result;
    }

    /// <summary>
    /// 武器打造上限基础属性
    /// </summary>
    /// <returns>The weapon basic max.</returns>
    public static float GetWeaponBasicMax(int weaponLevel, float attNow, int forgedTime, bool isDragon)
    {
        // Applies each remaining forge step in turn as result times (1 + effect) plus extra
        // attack, for forge levels forgedTime + 1 through weaponLevel + 2. Example: weaponLevel 1,
        // forgedTime 0 and three steps each with effect 0.1 and extra 2 turn 100 into 112, then
        // 125.2, then 139.72. Steps past the effect table add nothing, and a forgedTime of
        // weaponLevel + 2 or more returns attNow unchanged.
        float result = 0f;
        result = attNow;
        for (int i = forgedTime; i < weaponLevel + 2; i++)
        {
            result = result * (1 + GetForgeEffect(i + 1, true, isDragon)) + GetForgeExtraAttack(i + 1, true, isDragon);
        }

        return result;
    }

    /// <summary>
    /// 盔甲打造上限基础属性
    /// </summary>
    /// <returns>The armor basic max.</returns>
    public static float GetArmorBasicMax(int armorLevel, float defNow, int forgedTime, bool isDragon)
    {
        // Runs the same loop as GetWeaponBasicMax with the armor effect tables, over forge levels
        // forgedTime + 1 through armorLevel + 2.
        float result = 0f;
        result = defNow;
        for (int i = forgedTime; i < armorLevel + 2; i++)
        {
            result = result * (1 + GetForgeEffect(i + 1, false, isDragon)) + GetForgeExtraAttack(i + 1, false, isDragon);
        }

        return result;
    }

    /// <summary>
    /// 反转译属性
    /// </summary>
    public static EW_HIT_PARAMS ParseAttribute(string attribute)
    {
        // A null name is logged first; the indexer then throws ArgumentNullException for it, and
        // KeyNotFoundException for any name outside the 19 mapped entries.
        if (attribute == null)
        {
            Logger.logError(LOG_TYPE.AttributeForge, "null name attribute");
        }

        return _attributeParseData[attribute];
    }

    /// <summary>
    /// 反转译属性
    /// </summary>
    public static string ReverseParseAttribute(EW_HIT_PARAMS param)
    {
        // Throws KeyNotFoundException for any parameter outside the 19 mapped ones.
        return _attReverseParseData[param];
    }

    /// <summary>
    /// 得到武器属性强化基础值
    /// </summary>
    public static float GetWeaponAttValue(EW_HIT_PARAMS param, int level)
    {
        float result = 0f;

        // Converts the parameter back to its attribute id and reads _worth from the weapon craft
        // row at level - 1. The id must also exist in _weaponCraftData, or the lookup throws.
        string attName = ReverseParseAttribute(param);
        result = _weaponCraftData[attName]._contentList[level - 1]._worth;

        return result;
    }

    /// <summary>
    /// 武器属性数据是否有效
    /// </summary>
    public static bool IsWeaponAttrDataValid(EquipAttributes attr, int level, bool isDragon)
    {
        // The stored value is cast to int. The limit is the level row's _max from the weapon craft
        // table, or from the dragon weapon upgrade table for dragon items. A value is valid when
        // it lies from 0 to that limit: with a limit of 50, 50 passes while 51 and -1 fail.
        int param = (int)attr.HitValues;
        string attName = ReverseParseAttribute(attr.HitParames);

        int dataMax = _weaponCraftData[attName]._contentList[level - 1]._max;

        //龙装备
        if (isDragon)
        {
            dataMax = _dragonWeaponUpgradeCraftData[attName]._contentList[level - 1]._max;
        }

        // 暴击率比较
        bool isCritRateValid = param >= 0 && param <= dataMax ? true : false;
        // Invalid values are reported only while the console is active; the returned result does
        // not depend on the console.
        if (!isCritRateValid && ConsoleManager.Instance.IsActive)
        {
            ConsoleManager.Instance.OutputToConsole(string.Format("==> weapon attr data[{0}] level[{1}] is invalid ! Curr Value[{2}] , Max Value[{3}]", attName, level, param, dataMax), EW_OUTPUT_TYPE.DATA_VALIDATION);
        }

        bool isNatureDataValid = param >= 0 && !(param > dataMax);

        return isNatureDataValid;
    }

    /// <summary>
    /// 得到盔甲属性强化基础值
    /// </summary>
    public static float GetArmorAttValue(EW_HIT_PARAMS param, int level)
    {
        float result = 0f;

        // Reads _worth at level - 1 from the armor craft table, which must hold the id or the
        // lookup throws.
        string attName = ReverseParseAttribute(param);
        result = _armorCraftData[attName]._contentList[level - 1]._worth;

        return result;
    }

    /// <summary>
    /// 盔甲属性数据是否有效
    /// </summary>
    public static bool IsArmorAttrDataValid(EquipAttributes attr, int level, bool isDragon)
    {
        // Takes the limit from the armor upgrade table, or from the dragon armor upgrade table for
        // dragon items, and applies the same 0-to-limit rule and console report as the weapon
        // check.
        int param = (int)attr.HitValues;
        string attName = ReverseParseAttribute(attr.HitParames);

        int dataMax = _armorUpgradeCraftData[attName]._contentList[level - 1]._max;

        //龙装备
        if (isDragon)
        {
            dataMax = _dragonArmorUpgradeCraftData[attName]._contentList[level - 1]._max;
        }

        // 暴击率比较
        bool result = param >= 0 && param <= dataMax ? true : false;
        if (!result && ConsoleManager.Instance.IsActive)
        {
            ConsoleManager.Instance.OutputToConsole(string.Format("==> armor attr data[{0}] level[{1}]  is invalid ! Curr Value[{2}] , Max Value[{3}]", attName, level, param, dataMax), EW_OUTPUT_TYPE.DATA_VALIDATION);
        }

        return result;
    }

    /// <summary>
    /// 得到锻造花费(weapon and armor)
    /// </summary>
    public static ForgeCostData GetForgeCost(int forgeTime, bool isWeapon)
    {
        // forgeTime is 1-based. With a 10-entry list, forgeTime 10 returns index 9, while 0 or 11
        // return null, so callers receive null past the last forge.
        if (isWeapon)
        {
            if (forgeTime - 1 < _forgeCostDataList.Length && forgeTime > 0)
            {
                return _forgeCostDataList[forgeTime - 1];
            }
            else
            {
                return null;
            }
        }
        else
        {
            if (forgeTime - 1 < _armorForgeCostDataList.Length && forgeTime > 0)
            {
                return _armorForgeCostDataList[forgeTime - 1];
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// 得到锻造效果(weapon and armor)
    /// </summary>
    public static float GetForgeEffect(int level, bool isWeapon, bool isDragon)
    {
        // Chooses one of four effect arrays by weapon or armor and by plain or dragon. The level
        // is 1-based, and any level outside the array gives 0, which makes that step in the
        // basic-max loops multiply by 1.
        if (isWeapon)
        {
            if (!isDragon)
            {
                if (level - 1 < _forgeEffectDataList.Length && level > 0)
                {
                    return _forgeEffectDataList[level - 1]._basicEffect;
                }
                else
                {
                    return 0f;
                }
            }
            else
            {
                if (level - 1 < _dragonForgeEffectDataList.Length && level > 0)
                {
                    return _dragonForgeEffectDataList[level - 1]._basicEffect;
                }
                else
                {
                    return 0f;
                }
            }
        }
        else
        {
            if (!isDragon)
            {
                if (level - 1 < _armorForgeEffectDataList.Length && level > 0)
                {
                    return _armorForgeEffectDataList[level - 1]._basicEffect;
                }
                else
                {
                    return 0f;
                }
            }
            else
            {
                if (level - 1 < _dragonArmorForgeEffectDataList.Length && level > 0)
                {
                    return _dragonArmorForgeEffectDataList[level - 1]._basicEffect;
                }
                else
                {
                    return 0f;
                }
            }
        }
    }

    /// <summary>
    /// 得到额外攻击(weapon and armor)
    /// </summary>
    public static float GetForgeExtraAttack(int level, bool isWeapon, bool isDragon)
    {
        // Reads _extraAttack from the same four arrays with the same 1-based bounds. Out-of-range
        // levels give 0, so that step adds nothing; for armor, this value is added to defence in
        // GetArmorBasicMax.
        if (isWeapon)
        {
            if (!isDragon)
            {
                if (level - 1 < _forgeEffectDataList.Length && level > 0)
                {
                    return _forgeEffectDataList[level - 1]._extraAttack;
                }
                else
                {
                    return 0f;
                }
            }
            else
            {
                if (level - 1 < _dragonForgeEffectDataList.Length && level > 0)
                {
                    return _dragonForgeEffectDataList[level - 1]._extraAttack;
                }
                else
                {
                    return 0f;
                }
            }
        }
        else
        {
            if (!isDragon)
            {
                if (level - 1 < _armorForgeEffectDataList.Length && level > 0)
                {
                    return _armorForgeEffectDataList[level - 1]._extraAttack;
                }
                else
                {
                    return 0f;
                }
            }
            else
            {
                if (level - 1 < _dragonArmorForgeEffectDataList.Length && level > 0)
                {
                    return _dragonArmorForgeEffectDataList[level - 1]._extraAttack;
                }
                else
                {
                    return 0f;
                }
            }
        }
    }

    /// <summary>
    /// 得到打造效果是否包括靠洗练得到的属性(weapon and armor)
    /// </summary>
    public static bool GetForgeHasNewAttribute(int level, bool isWeapon, bool isDragon)
    {
        // Uses the same array choice and bounds as GetForgeEffect; levels outside the array report
        // false.
        if (isWeapon)
        {
            if (!isDragon)
            {
                if (level - 1 < _forgeEffectDataList.Length && level > 0)
                {
                    return _forgeEffectDataList[level - 1]._hasNewAttribute;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (level - 1 < _dragonForgeEffectDataList.Length && level > 0)
                {
                    return _dragonForgeEffectDataList[level - 1]._hasNewAttribute;
                }
                else
                {
                    return false;
                }
            }
        }
        else
        {
            if (!isDragon)
            {
                if (level - 1 < _armorForgeEffectDataList.Length && level > 0)
                {
                    return _armorForgeEffectDataList[level - 1]._hasNewAttribute;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (level - 1 < _dragonArmorForgeEffectDataList.Length && level > 0)
                {
                    return _dragonArmorForgeEffectDataList[level - 1]._hasNewAttribute;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// 得到武器属性的中文名
    /// </summary>
    public static string GetWeaponAttName(string id)
    {
        // There is no key check here, so an id missing from the weapon craft table throws
        // KeyNotFoundException.
        return _weaponCraftData[id]._displayNameId;
    }

    /// <summary>
    /// 得到盔甲属性的中文名
    /// </summary>
    public static string GetArmorAttName(string id)
    {
        // An id missing from the armor craft table throws KeyNotFoundException.
        return _armorCraftData[id]._displayNameId;
    }

    /// <summary>
    /// 兵器锻造特性数据
    /// </summary>
    public static ElementConstructionData GetElementConstructionData(string elementId)
    {
        ElementConstructionData result = null;
        // Unknown ids return null instead of throwing, though a null elementId still throws from
        // ContainsKey.
        if (_elementConstructionDataDictionary.ContainsKey(elementId))
        {
            result = _elementConstructionDataDictionary[elementId];
        }

        return result;
    }
}
