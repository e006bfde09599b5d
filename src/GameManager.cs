/*
 * Central singleton component that owns the game's data tables, the player profile and the save
 * file, and drives the INTRO, HOME and COMBAT state machine. Awake builds the lookup managers from
 * inspector assets, loads the local save, picks a quality tier from the CPU and GPU, and sets up
 * the ad, notification and cloud plugins. Start then runs the first-launch cloud sign-in and
 * routes to the tutorial or the home map. GotoState and Save only raise flags, which LateUpdate
 * applies once per frame. The remaining methods are lookups and score, reward, coin-buff and
 * server-time helpers that read the selected tower and stage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static AStats;
using Zenmetor.Plugins.AAds;
using System.IO;
using Zenmetor.Plugins.ASocial;
using Zenmetor.Plugins.AInAppPurchase;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Upper bound of the loop in IsAllEquipmentDataValid, so equipment types 0 through 9 are
    /// tested against the invalid-data bit mask.
    /// </summary>
    private const int EQUIP_MAX = 10;

    /// <summary>
    /// Set in setGetArenaRewardFlag when combat starts on an arena stage, from whether the
    /// boss-rush reward promotion is inside its time window.
    /// </summary>
    private bool _isArenaPromotion = false;
    public bool IsArenaPromotion
    {
        get { return _isArenaPromotion; }
    }

    private bool _canOtherGetArenaReward = false;
    /// <summary>
    /// Recomputed on every entry to COMBAT by setGetArenaRewardFlag: true only when the selected
    /// stage is an arena stage that still has attempts left.
    /// </summary>
    private bool _canSelfGetArenaReward = false;
    public bool CanSelfGetArenaReward
    { 
        get{return _canSelfGetArenaReward;}
        set{_canSelfGetArenaReward = value;} 
    }
    public bool CanOtherGetArenaReward
    {
        get{return _canOtherGetArenaReward;}
        set{_canOtherGetArenaReward = value;} 
    }


    #region serializable class

    /// <summary>
    /// Serializable so Unity can show and store each state-and-clip pair in the inspector.
    /// </summary>
    [Serializable]
    public class StateTransitionSounds
    {
        public State _state;
        public AudioClip _onEnter;

        public State State
        {
            get { return _state; }
        }

        public AudioClip OnEnter
        {
            get { return _onEnter; }
        }
    }

    /// <summary>
    /// Filled once in Awake and read by GetFovFactor, GetDeviceLevel and GetShadowLevel; Awake
    /// always sets shadowLevel to 0.
    /// </summary>
    private struct DeviceInfo
    {
        public bool isHighResolution;
        public int DeviceLevel;
        public int shadowLevel;
    }

    public enum GameMode
    {
        SinglePlay = 0,
        Multiplay = 1,
    }

    public enum State
    {
        INTRO = 0,
        COMBAT = 1,
        HOME = 2,
    }
    #endregion

    #region properties
    
    // game mode
    private GameMode _gameMode = GameMode.SinglePlay; // "singlePlay", "multiPlay"

    public GameMode SelectedGameMode
    {
        get { return _gameMode; }
        set { _gameMode = value; }
    }

    public SceneManager _sceneManager;

    private bool _backToLevelSelect = false;

    public bool BackToLevelSelect
    {
        get { return _backToLevelSelect; }
        set { _backToLevelSelect = value; }
    }
        
    /// <summary>
    /// IsHardMode
    /// </summary>    
    private Dictionary<string, bool> _isHardMode = new Dictionary<string, bool>();
    
    /// <summary>
    /// Hard mode is stored per tower id, so each tower keeps its own setting. In multiplayer, or
    /// before any tower is selected, reads give false and writes are dropped.
    /// </summary>
    public bool IsHardMode
    {        
        get 
        {           
            if(_gameMode == GameMode.Multiplay || string.IsNullOrEmpty(_selectedTowerId))
            {
                return false;                
            }
                       
            if(!_isHardMode.ContainsKey(_selectedTowerId))
            {
                // Reading a tower that has no entry yet records false for it, so the getter can
                // also grow the dictionary.
                _isHardMode[_selectedTowerId] = false;
                return false;
            }

            return _isHardMode[_selectedTowerId];        
        }
        
        set 
        {
            if(_gameMode == GameMode.Multiplay || string.IsNullOrEmpty(_selectedTowerId))
            {
                return;
            }

            _isHardMode[_selectedTowerId] = value;         
        }
    }

    /// <summary>
    /// The crash refund in Awake reads the CrashHc key in PlayerPrefs rather than this field.
    /// </summary>
    private int _crashHc = 0;

    public int CrashHc
    {
        get { return _crashHc; }
        set { _crashHc = value; }
    }
    
    private bool _needShowPlayHaven = true;
    
    public bool NeedShowPlayHaven
    {
        get { return _needShowPlayHaven; }
        set { _needShowPlayHaven = value; }
    }

    private bool _firstEnterMainMenu = true;

    public bool FirstEnterMainMenu
    {
        get { return _firstEnterMainMenu; }
        set { _firstEnterMainMenu = value; }
    }
    
    private bool _needTryShowFailRecommendInStore = false;
    
    public bool NeedTryShowFailRecommendInStore  
    {
        get { return _needTryShowFailRecommendInStore; }
        set { _needTryShowFailRecommendInStore = value; }
    }

    public static string VER_1 = "1";
    public static string VER_3 = "3";
    public static string VER_4 = "4";
    public static string VER_5 = "5";
    public static string VER_6 = "6";
    public static string VER_7 = "7";
    public static string VER_8 = "8";
    public static string VER_9 = "9";
    public static string VER_10 = "10";

    /// <summary>
    /// Version tag that AddCurrentVersion puts into the saved Versions list whenever a save is
    /// built.
    /// </summary>
    public static string curVersion = VER_10;

    private List<string> _versions = new List<string>();

    public List<string> Versions
    {
        get { return _versions; }
    }

    /// <summary>
    /// Appends curVersion only when it is missing, so repeated saves keep one entry per version; a
    /// list holding 9 and 10 stays unchanged when curVersion is 10.
    /// </summary>
    private void AddCurrentVersion()
    {
        foreach (string ver in _versions)
        {
            if (ver.Equals(curVersion))
                return;
        }

        _versions.Add(curVersion);
    }

    /// <summary>
    /// Copies the strings into a new SaveArray stored under name, replacing any earlier value with
    /// that key; an empty list still stores an empty array.
    /// </summary>
    public void SaveList(SaveObject saveObject, List<string> list, string name)
    {
        var arrayContainer = new SaveArray();

        foreach (var item in list)
        {
            arrayContainer.Add(item);
        }

        saveObject[name] = arrayContainer;
    }

    /// <summary>
    /// Counterpart of SaveList: appends the strings saved under name to list. A save without that
    /// name leaves the list as it is.
    /// </summary>
    public void LoadList(SaveObject saveObject, List<string> list, string name)
    {
        var arrayContainer = saveObject[name] as SaveArray;
        if (arrayContainer == null)
            return;

        foreach (string item in arrayContainer)
        {
            list.Add(item);
        }
    }

    private int _otherDragonPoint = 0;

    public int OtherDragpnPoint
    {
        get { return _otherDragonPoint; }
        set { _otherDragonPoint = value; }
    }

    public float _pauseRestartMinimumTime = 60.0f;
    public float _developmentPauseRestartMinimumTime = 10.0f;
    
    private PlayerProfile _playerProfile;
    public PlayerProfile PlayerProfile
    {
        get
        {
            return _playerProfile;
        }
    }

    /// <summary>
    /// Not cached: each read goes through CombatController.Instance, so it is only usable while a
    /// combat controller exists.
    /// </summary>
    public EnemyManager EnemyManager
    {
        get
        {
            return CombatController.Instance.EnemyManager;
        }
    }

    /// <summary>
    /// Enemy table used when two players start a level; GetEnemyDataManager chooses between this
    /// one and _enemyDataManager.
    /// </summary>
    private EnemyDataManager _enemyDataManager2;

    public EnemyDataManager EnemyDataManager2
    {
        get
        {
            return _enemyDataManager2;
        }
    }

    private EnemyDataManager _enemyDataManager;

    public EnemyDataManager EnemyDataManager
    {
        get
        {
            return _enemyDataManager;
        }
    }
    public void ClearEnemyList()
    {
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled)
        {
        }
    }

    public void ClearSoundClip()
    {
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled)
        {
            SoundManager.Instance.ClearSoundClipResource();
        }
    }
    /// <summary>
    /// Drops the prefab references held by every item in every list while keeping the ItemData
    /// entries themselves; like the other Clear methods, it acts only when AppManager reports
    /// bundles enabled.
    /// </summary>
    public void ClearItemList()
    {
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled)
        {
            foreach (ItemDataList iDataList in _itemDataList)
            {
                foreach (ItemData itemdata in iDataList.Items)
                {
                    itemdata._picPrefab = null;
                    itemdata._instancePrefab = null;
                    itemdata._dropPrefab = null;
                    itemdata._maskPrefab = null;
                }
            }
        }
    }
    public void ClearStoreDataList()
    {
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled)
        {
            IAPManager.Instance.ClearStoreDataList();
        }
    }
    /// <summary>
    /// Per-level enemy caching config read by IsEnemyNeedCache; when it is null, no enemy gets
    /// flagged for caching.
    /// </summary>
    private LevelCacheEnemyData _currlevelCacheEnemyData;

    public LevelCacheEnemyData CurrlevelCacheEnemyData
    {
        get
        {
            return _currlevelCacheEnemyData;
        }
        set
        {
            _currlevelCacheEnemyData = value;
        }
    }

    private LevelManager _levelManager;

    public LevelManager LevelManager
    {
        get
        {
            return _levelManager;
        }
    }

    private MapManager _mapManager;

    public MapManager MapManager
    {
        get
        {
            return _mapManager;
        }
    }

    public CombatConfig CombatConfig
    {
        get
        {
            return _combatConfig;
        }
    }

    /// <summary>
    /// Passed to the PlayerProfile constructor in Awake; this class never writes its slots itself.
    /// </summary>
    private GameObject[] _equipmentPrefabs = new GameObject[10];

    [HideInInspector]
    public bool _playerWithDual = true;

    // public vars for setting in inspector
    public ItemDataList[] _itemDataList;
    public EnemyDataBase _enemyDataList;
    public EnemyDataBase _enemyDataList2;



    #region references for inspector-assigning


    /// <summary>
    ///  file pointer
    /// </summary>
    private ItemDatabase _itemDatabase;
    /// <summary>
    /// Refilled on each switch to COMBAT with the stage's LevelData and its maps; IsDragonLevel and
    /// IsArenaLevel read its _level.
    /// </summary>
    private CombatConfig _combatConfig = new CombatConfig();

    /// <summary>
    /// Buff file pointer
    /// </summary>
    public BuffDataBase _buffDataBase;


    public LevelDataBase _levelDataBase;
    public LevelEnemyCacheConfig _levelCacheEnemyCfg;

    /// <summary>
    /// Starts as an empty array, so GetSkillNextUnlockLevel can loop over it even when nothing is
    /// assigned in the inspector.
    /// </summary>
    public SkillUpgradeDataBase[] _skillUpgradeDataBase = new SkillUpgradeDataBase[0];

    public MapDataBase[] _mapDataBaseList;

    public TowerDataBase _towerDataBase;
    /// <summary>
    /// Template document that NewGame loads when no save file can be read.
    /// </summary>
    public SaveDocumentAsset _initialGameSave;
    private GameObject _player;
    private ActionController _playerController;

    #endregion

    public CurrentLvlData CurLvlData
    {
        get
        {
            return _currentLvlData;
        }
    }

    public GameConst LateGameConst
    {
        get
        {
            return _gameConst;
        }
    }

    public PlayerLevelConfigDataBase _levelTable;
    public EndlessDataBase _endlessDataTable;
    private CurrentLvlData _currentLvlData;
    public DeviceLODSetting _lodSettings;
    public GameConst _gameConst;
    /// <summary>
    /// Inspector list that Awake wraps into _equipmentUpdateCostDataBase; the armor list below is
    /// wrapped the same way.
    /// </summary>
    public EquipmentUpdateCostDataList _equipmentUpdateCostDataList;
    private EquipmentUpdateCostDataBase _equipmentUpdateCostDataBase;

    public EquipmentUpdateCostDataList _armorEquipmentUpdateCostDataList;
    private EquipmentUpdateCostDataBase _armorEquipmentUpdateCostDataBase;

    public EquipmentUpdateCostDataBase EquipmentUpdateCostDataBase
    {
        get
        {
            return _equipmentUpdateCostDataBase;
        }
    }

    public EquipmentUpdateCostDataBase ArmorEquipmentUpdateCostDataBase
    {
        get
        {
            return _armorEquipmentUpdateCostDataBase;
        }
    }

    public DragonEquipmentUpgradeCostDataBase _dragonEquipmentUpgradeDataBase;
    public DragonEquipmentUpgradeCostDataBase _dragonArmorUpgradeDataBase;

    #endregion

    #region public functions
    // Singleton
    private static GameManager _instance = null;

    #region Labo
        /// <summary>
        /// Returns the cost row at index forgeTime from the weapon or the armor table. A missing
        /// table or an index outside 0 to Length-1 gives null instead of throwing; for example,
        /// forgeTime 5 on a 5-row table returns null.
        /// </summary>
        public DragonEquipmentUpgradeCostData GetDragonEquipmentUpgradeCostData(int forgeTime, bool isWeapon)
        {
            DragonEquipmentUpgradeCostData re = null;

            if (isWeapon)
            {
                if (null != _dragonEquipmentUpgradeDataBase &&
                    forgeTime >= 0 && forgeTime < _dragonEquipmentUpgradeDataBase._dataTable.Length)
                {
                    re = _dragonEquipmentUpgradeDataBase._dataTable[forgeTime];
                }
            }
            else
            {
                if (null != _dragonArmorUpgradeDataBase &&
                    forgeTime >= 0 && forgeTime < _dragonArmorUpgradeDataBase._dataTable.Length)
                {
                    re = _dragonArmorUpgradeDataBase._dataTable[forgeTime];
                }
            }

            return re;
        }
    #endregion

    /// <summary>
    /// True when any skill upgrade is ready to unlock, the same as OR-ing the dash, block and
    /// charge checks below. Dash upgrades are always checked, while defense and charge upgrades
    /// count only once IDS_SKILL_DEFENSE or IDS_SKILL_CHARGE is in SkillUnlock.
    /// </summary>
    public bool IsShowNewSkillUpgradeTip()
    {
        if (GetSkillNextUnlockLevel("dash_special"))
        {
            return true;
        }
        else if (GetSkillNextUnlockLevel("dash_damage"))
        {
            return true;
        }
        else if (GetSkillNextUnlockLevel("dash_rage"))
        {
            return true;
        }
        else if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") && GetSkillNextUnlockLevel("defense_special"))
        {
            return true;
        }
        else if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") && GetSkillNextUnlockLevel("defense_damage"))
        {
            return true;
        }
        else if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") && GetSkillNextUnlockLevel("defense_rage"))
        {
            return true;
        }
        else if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GetSkillNextUnlockLevel("charge_special"))
        {
            return true;
        }
        else if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GetSkillNextUnlockLevel("charge_damage"))
        {
            return true;
        }
        else if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GetSkillNextUnlockLevel("charge_rage"))
        {
            return true;
        }
        return false;
    }

    public bool IsNewDashSkillUpgradeTip()
    {
        if (GetSkillNextUnlockLevel("dash_special"))
        {
            return true;
        }
        else if (GetSkillNextUnlockLevel("dash_damage"))
        {
            return true;
        }
        else if (GetSkillNextUnlockLevel("dash_rage")) 
        {
            return true;
        }
        return false;
    }

    public bool IsNewBlockSkillUpgradeTip()
    {
         if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") && GetSkillNextUnlockLevel("defense_special"))
        {
            return true;
        }
        else if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") && GetSkillNextUnlockLevel("defense_damage"))
        {
            return true;
        }
        else if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE") && GetSkillNextUnlockLevel("defense_rage"))
        {
            return true;
        }
        return false;
    }

    public bool IsNewChargeSkillUpgradeTip()
    {
        if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GetSkillNextUnlockLevel("charge_special"))
        {
            return true;
        }
        else if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GetSkillNextUnlockLevel("charge_damage"))
        {
            return true;
        }
        else if (Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE") && GetSkillNextUnlockLevel("charge_rage"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns whether the next upgrade step for upgradeKey is unlockable at the player's current
    /// level. At upgrade level 1 it looks for the row whose _index is 2; if that row's _levelLock
    /// is 10, a level-12 player gets true and a level-8 player gets false. An upgrade level of 4 or
    /// more always gives false, as does a key with no matching row.
    /// </summary>
    public bool GetSkillNextUnlockLevel(string upgradeKey) {
        int nextUnlockIndex = Instance.PlayerProfile.GetSkillUpgradLevel(upgradeKey);
        if (nextUnlockIndex >= 4) {
            return false;
        }
        // The first row that matches both the key and the index decides the result; the tables
        // after it are not searched.
        foreach (SkillUpgradeDataBase db in _skillUpgradeDataBase) {
            foreach (SkillUpgradeData data in db._dataTable) {
                if (upgradeKey == data._attributeId && data._index == nextUnlockIndex + 1) {
                    if ( Instance.PlayerProfile.CurrentLevel >= data._levelLock ) {
                        return true;
                    } else {
                        return false;
                    }
                }
            }
        }
        return false;
    }

    private float _levelPlayTime = 0f;

    public float LevelPlayTime
    {
        get { return _levelPlayTime; }
        set { _levelPlayTime = value; }
    }

    private int _damageTotal = 0;

    public int DamageTotal
    {
        get { return _damageTotal; }
        set { _damageTotal = value; }
    }

    /// <summary>
    /// State for a single pending popup: a newer ShowStateMessagePopup call overwrites these fields
    /// before the waiting coroutine reads them.
    /// </summary>
    private string _popupMessage;
    private ButtonConfig _midButtonConfig;
    private ButtonConfig _closeButtonConfig;

    public void ShowStateMessagePopup(string message, ButtonConfig midButtonConfig, ButtonConfig closeButtonConfig = null)
    {
        // The coroutine is started and stopped by its string name so this call can cancel an
        // earlier pending wait; only the most recent message is shown once the popup manager is
        // ready.
        StopCoroutine("WaitShowMessagePopup");

        _popupMessage = message;
        _midButtonConfig = midButtonConfig;
        _closeButtonConfig = closeButtonConfig;
        StartCoroutine("WaitShowMessagePopup");
    }

    private IEnumerator WaitShowMessagePopup()
    {
        // Polls once per second until the popup manager exists and has started, so a popup can be
        // requested while a scene is still loading.
        while (null == StateMessagePopupManager.Instance || !StateMessagePopupManager.Instance.Started)
        {
            yield return new WaitForSeconds(1.0f);
        }
        StateMessagePopupManager.Instance.ShowGeneralPopup(_popupMessage, _midButtonConfig, _closeButtonConfig);
    }
    public void PlayerIsHit()
    {
    }

    /// <summary>
    /// Compares the selected stage's difficulty exactly, case-sensitively, with Endless.
    /// </summary>
    public bool IsEndlessLevel()
    {
        return LevelManager[SelectedStageId]._difficulty == "Endless";
    }

    public float GetFovFactor()
    {
        // Chooses the field-of-view factor from the high-resolution flag that Awake set from the
        // screen width and machine name.
        return _deviceInfo.isHighResolution ? LateGameConst.FovFactorForHightRes : LateGameConst.FovFactorForLowRes;
    }

    public int GetDeviceLevel()
    {
        return _deviceInfo.DeviceLevel;
    }

    public int GetShadowLevel()
    {
        return _deviceInfo.shadowLevel;
    }

    /// <summary>
    /// Reset for score counting variables.
    /// </summary>
    public void ResetScoreCounter()
    {
        // Clears the three inputs that CountFinalScore reads, so play time, damage and best combo
        // do not carry over from an earlier level.
        MaxComboHit = 0;
        LevelPlayTime = 0f;
        DamageTotal = 0;
    }

    private int _maxComboHit;

    public int MaxComboHit
    {
        get { return _maxComboHit; }
        set { _maxComboHit = value; }
    }

    
    /// <summary>
    /// Count for the final game play score result.
    /// </summary>
    /// <param name="timeScore">time score</param>
    /// <param name="combatScore">combat score</param>
    /// <param name="lvlScore">level score</param>
    /// <param name="comboScore">combo score</param>
    /// <param name="totalScore">total score</param>
    /// <param name="lvlPassTime">completion time for this play</param>
    public void CountFinalScore(out int timeScore, out int combatScore, out int lvlScore, out int comboScore, out int totalScore, out string rank, out int lvlPassTime)
    {
        // Each part is computed into tempScore, written to its out parameter and added to
        // totalScore, so the parts sum to the total unless the total is clamped to 0. In an
        // endless stage with CurrentLoopCount 3, the time and level parts are tripled, and the
        // rank target grows the same way.
        totalScore = 0;
        int tempScore = 0;

        //time score
        tempScore = CurLvlData.CurrentLevelData._timeGoal > 0 ? (int)(CurLvlData.CurrentLevelData._timeGoal - (LevelPlayTime - CurLvlData.CurrentLevelData._timeGoal * LateGameConst.GSFullTimeScore)) * LateGameConst.GSPerSecond : 0;
        // The time score is the goal minus the time spent beyond goal × GSFullTimeScore,
        // truncated, then multiplied by GSPerSecond. With goal 100, GSFullTimeScore 0.5, play time
        // 80 and GSPerSecond 10: 100 − (80 − 50) = 70, giving 700. A goal of 0 or less gives 0,
        // and slow runs whose score would be negative are clamped to 0 here.
        if (tempScore < 0)
        {
            tempScore = 0;
        }
        if (CurLvlData.CurrentLoopCount > 0)
        {
            tempScore *= CurLvlData.CurrentLoopCount;
        }
        timeScore = tempScore;

        //add time score to total score
        totalScore += tempScore;
        //court for combo time
        tempScore = MaxComboHit * LateGameConst.GSPerComboIncrease;
        // The combo part is the best combo reached times the per-combo value; for example, 25 hits
        // at 4 points each give 100.
        comboScore = tempScore;
        totalScore += tempScore;

        //count for level score
        tempScore = CurLvlData.CurrentLevelData._reward;
        if (CurLvlData.CurrentLoopCount > 0)
        {
            tempScore *= CurLvlData.CurrentLoopCount;
        }
        lvlScore = tempScore;
        totalScore += tempScore;
        
        //count  for combat score
        tempScore = DamageTotal * LateGameConst.GSPerHitReduce;
        // The damage part, DamageTotal × GSPerHitReduce, is added as it is, so the sign of
        // GSPerHitReduce decides whether damage raises or lowers the total.
        combatScore = tempScore;
        totalScore += tempScore;

        // check total score
        if (totalScore < 0)
        {
            totalScore = 0;
        }

        //output
        lvlPassTime = (int)LevelPlayTime;


        //count for rank
        int gotoWin = 0;

        // gotoWin is the score of an ideal run: the full level reward, GSMaxComboCount combos, and
        // the whole time goal counted as time score. Reward and time are scaled by the loop count
        // when it is positive.
        if (CurLvlData.CurrentLoopCount > 0)
        {
            gotoWin = CurLvlData.CurrentLevelData._reward * CurLvlData.CurrentLoopCount + LateGameConst.GSMaxComboCount * LateGameConst.GSPerComboIncrease +
                            CurLvlData.CurrentLevelData._timeGoal * LateGameConst.GSPerSecond * CurLvlData.CurrentLoopCount;
        }
        else
        {
            gotoWin = CurLvlData.CurrentLevelData._reward + LateGameConst.GSMaxComboCount * LateGameConst.GSPerComboIncrease +
                            CurLvlData.CurrentLevelData._timeGoal * LateGameConst.GSPerSecond;
        }

        // The rank uses the percentage of the ideal score, compared with strict greater-than
        // against each threshold from the highest down. A total of 900 out of 1000 is 90, which
        // earns GS_RANK_2 if GS_SS_STANDARD is 85 and GS_SSS_STANDARD is 95. If gotoWin is 0,
        // float division gives infinity (rank 1) for a positive total, or NaN (rank 6) when the
        // total is also 0.
        float getRank = (float)totalScore / (float)gotoWin * 100;
        if (getRank > LateGameConst.GS_SSS_STANDARD)
        {
            rank = LateGameConst.GS_RANK_1;
        }
        else if (getRank > LateGameConst.GS_SS_STANDARD)
        {
            rank = LateGameConst.GS_RANK_2;
        }
        else if (getRank > LateGameConst.GS_S_STANDARD)
        {
            rank = LateGameConst.GS_RANK_3;
        }
        else if (getRank > LateGameConst.GS_A_STANDARD)
        {
            rank = LateGameConst.GS_RANK_4;
        }
        else if (getRank > LateGameConst.GS_B_STANDARD)
        {
            rank = LateGameConst.GS_RANK_5;
        }
        else
        {
            rank = LateGameConst.GS_RANK_6;
        }


        // Console output only; none of the results above depend on it.
        if (ConsoleManager.Instance.IsActive)
        {
            ConsoleManager.Instance.OutputToConsole("Time Score = " + timeScore.ToString(), EW_OUTPUT_TYPE.SCORE);
            ConsoleManager.Instance.OutputToConsole("Combat score = " + combatScore.ToString(), EW_OUTPUT_TYPE.SCORE);
            ConsoleManager.Instance.OutputToConsole("Level score = " + lvlScore.ToString(), EW_OUTPUT_TYPE.SCORE);
            ConsoleManager.Instance.OutputToConsole("Combo score = " + comboScore.ToString(), EW_OUTPUT_TYPE.SCORE);
            ConsoleManager.Instance.OutputToConsole("Total score = " + totalScore.ToString(), EW_OUTPUT_TYPE.SCORE);
            ConsoleManager.Instance.OutputToConsole("rank = " + rank.ToString(), EW_OUTPUT_TYPE.SCORE);
            ConsoleManager.Instance.OutputToConsole("level pass time = " + lvlPassTime.ToString(), EW_OUTPUT_TYPE.SCORE);
        }
    }

    /// <summary>
    /// Changes only in LateUpdate; GotoState just records _nextState.
    /// </summary>
    private State _currentState = State.INTRO;

    public State CurrentState
    {
        get { return _currentState; }
    }

    private int _gCInviteState = 0;

    public int GCInviteState
    {
        get { return _gCInviteState; }
        set { _gCInviteState = value; }
    }

    private State _previousState = State.INTRO;
    private State _nextState = State.INTRO;
    /// <summary>
    /// Set by GotoState and consumed by LateUpdate, which performs the transition at the end of the
    /// frame.
    /// </summary>
    private bool _changeState;
    /// <summary>
    /// Set by Save(); LateUpdate turns any number of Save calls in one frame into a single
    /// SaveImmediately.
    /// </summary>
    private bool _savePending;

    /// <summary>
    /// Callback triggered after entering new state.
    /// </summary>
    public Action<State> EventOnEnterState;

    #region Save System

    /// <summary>
    /// Save file named savegame in the directory reported by AJavaTools.GameInfo; both the local
    /// and the cloud save paths write it.
    /// </summary>
    private static string SaveFilePath
    {
        get { return Path.Combine(AJavaTools.GameInfo.GetFilesPath(), "savegame"); }
    }

    /// <summary>
    /// True from Start until the first state change loads a scene, so that first load uses
    /// FULL_LOAD instead of the quick or menu load.
    /// </summary>
    private bool _isFirstLoading = false;

    /// <summary>
    /// Flags shared between Start's first-launch cloud flow and the alert and cloud callbacks:
    /// SignIn sets userChooseToSkip, Restart and LoadICloudResult set loadingFromCloudDone, and a
    /// failed or cooling-down load sets cloudLoadError.
    /// </summary>
    bool hasPromptUserToSignIn = false;
    bool userChooseToSkip = false;
    bool loadingFromCloudDone = false;
    bool cloudLoadError = false;

    public bool IsSinglePlayer
    {
        get { return _isSinglePlayer; }
        set { _isSinglePlayer = value; }
    }

    public bool IsDungeon
    {
        get { return _isDungeon; }
    }
    //getter and setter of SelectedStageId

    public string SelectedStageId
    {
        get
        {
            return _selectedStageId;
        }
        // Setting the stage also refreshes CurLvlData. An endless stage marks a dungeon and takes
        // its loop count from the floor: floor 5 gives CurrentLoopCount 4 plus the matching
        // EndlessData. The listed dungeon_04 and dungeon_05 towers are dungeons with no endless
        // data or loops, and every other difficulty clears both. Nothing is refreshed before Awake
        // has built the LevelManager.
        set
        {
            _selectedStageId = value;
            if (Instance != null && null != Instance.LevelManager)
            {
                LevelData levelData = Instance.LevelManager[_selectedStageId];
                CurLvlData.CurrentLevelData = levelData;
                if (levelData._difficulty.ToUpper() == "ENDLESS")
                {
                    _isDungeon = true;
                    if (levelData._towerId == "dungeon_04" || levelData._towerId == "dungeon_05" || levelData._towerId == "dungeon_04_h" || levelData._towerId == "dungeon_05_h")
                    {
                        CurLvlData.CurrentEndlessData = null;
                        CurLvlData.CurrentLoopCount = 0;
                    }
                    else
                    {
                        CurLvlData.CurrentEndlessData = GetEndLessLevelData(_selectedStageId);
                        CurLvlData.CurrentLoopCount = levelData._floor_Id - 1;
                    }
                }
                else
                {
                    _isDungeon = false;
                    CurLvlData.CurrentEndlessData = null;
                    CurLvlData.CurrentLoopCount = 0;
                }
            }
        }
    }

    public string SelectedTowerId
    {
        get
        {
            return _selectedTowerId;
        }
        set
        {
            _selectedTowerId = value;
        }
    }


    public bool FromMultiPlayer
    {
        get { return _fromMultiPlayer; }
        set { _fromMultiPlayer = value; }
    }

    public bool GoToInventory
    {
        get { return _gotoInventory; }
        set { _gotoInventory = value; }

    }

    public bool GoToStore
    {
        get { return _gotoStore; }
        set { _gotoStore = value; }

    }

    public bool GoToLevelSelect
    {
        get { return _gotoLevelSelect; }
        set { _gotoLevelSelect = value; }

    }

    public bool GoToPvpLobby
    {
        get { return _gotoPvpLobby; }
        set { _gotoPvpLobby = value; }
    }

    public bool GoToPracticeLobby
    {
        get { return _gotoPracticeLobby; }
        set { _gotoPracticeLobby = value; }
    }

    public bool GoToLobby
    {
        get { return _gotoLobby; }
        set { _gotoLobby = value; }
    }

    public bool GoToGCLobby
    {
        get { return _gotoGCLobby; }
        set { _gotoGCLobby = value; }
    }    

    public bool GotoTowerSelect
    {
        get { return _gotoTowerSelect; }
        set { _gotoTowerSelect = value; }

    }

    public bool GoToSkill
    {
        get { return _gotoSkill; }
        set { _gotoSkill = value; }

    }

    public bool GoToOption
    {
        get { return _gotoOption; }
        set { _gotoOption = value; }      
    }

    public bool GoToDratonTitle
    {
        get { return _gotoDragonTitle; }
        set { _gotoDragonTitle = value; }
    }

    public bool GoToPromotionIAP
    {
        get { return _gotoPromotionIAP; }
        set { _gotoPromotionIAP = value; }
    }


    /// <summary>
    /// Seconds value from the server (see onRevServerTime) plus the whole seconds since startup
    /// when it arrived; together they let GetRealServerTimeSecondes extrapolate the current server
    /// time.
    /// </summary>
    int _serverTime = 0;
    int _realtimeSinceStartupForServerTime = 0; //the realtimeSinceStartup when the _serverTime set.

    public int RealtimeSinceStartupForServerTime
    {
        get { return _realtimeSinceStartupForServerTime; }
        set { _realtimeSinceStartupForServerTime = value; }
    }

    public int ServerTime
    {
        get { return _serverTime; }
        set { _serverTime = value; }
    }

    /// <summary>
    /// Debug helper that adds the item with exactly three attribute entries taken from the first
    /// three slots of each array, so both arrays need at least three elements. An unknown item id
    /// adds nothing.
    /// </summary>
    public void cheatAddItemToInventory(string itemId, string[] paramType, float[] paramValue)
    {
        ItemData itemData = this.ItemDatabase[itemId];
        if (itemData != null)
        {
            EquipAttList list = ScriptableObject.CreateInstance<EquipAttList>();
            for (int i = 0; i < 3; i++)
            {
                list.AddParam(paramType[i], paramValue[i], true);
            }
            this.PlayerProfile.PlayerInventory.AddItem(itemData, null, list);
        }
    }

    #endregion


    // getter for singleton
    public static GameManager Instance
    {
        get
        {
            // Both tests use Unity's object checks, so a destroyed instance also triggers a fresh
            // FindObjectOfType search; the result is null when no GameManager is in the scene.
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(GameManager)) as GameManager;
            }
            return _instance;
        }
    }

    // instanceID memeory leak fix:
    //Destroy the reference to the _instance object and save game when the app quit.
    public void OnDestroy()
    {
        // Saves before dropping the singleton, then removes the four cloud handlers Awake added so
        // the plugin no longer calls into this destroyed object.
        SaveImmediately();
        _instance = null;
        PlayGameServices.onCloudLoadSuccessHandler -= onCloudLoadSuccess;
        PlayGameServices.onCloudLoadNoDataHandler -= onCloudLoadNoData;
        PlayGameServices.onCloudLoadNetworkErrorHandler -= onCloudLoadNetworkError;
        PlayGameServices.onCloudLoadNetworkErrorNoDataHandler -= onCloudLoadNetworkErrorNoData;
    }
    private void onCloudLoadNetworkErrorNoData(object sender, System.EventArgs args)
    {
    }

    /// <summary>
    /// Both success and no-data mark the cloud query as completed; a network error leaves it
    /// unmarked.
    /// </summary>
    private void onCloudLoadSuccess(object sender, System.EventArgs args)
    {
        Debug.Log("onCloudLoadSuccess success");
        PluginICloud._isQueryCompleted = true;
    }

    private void onCloudLoadNoData(object sender, System.EventArgs args)
    {
        Debug.Log("onCloudLoadNoData");
        PluginICloud._isQueryCompleted = true;
    }

    private void onCloudLoadNetworkError(object sender, System.EventArgs args)
    {
        Debug.Log("onCloudLoadNetworkError");
    }

    /// <summary>
    /// Debug helper that unlocks every level in the level table with the value 1 and every tower in
    /// the tower table.
    /// </summary>
    public void CheatUnlockAllLevel()
    {
        foreach (LevelData data in _levelDataBase._dataTable)
        {
            _playerProfile.UnlockLevel(data._levelId, 1);
        }

        foreach (TowerData data in _towerDataBase._dataTable)
        {
            _playerProfile.UnlockTower(data._towerId);
        }
    }

    /// <summary>
    /// Case-insensitive search of the endless table by level id; returns the first match or null.
    /// </summary>
    public EndlessData GetEndLessLevelData(string levelId)
    {
        EndlessData retValue = null;
        EndlessData[] arrTemp = _endlessDataTable._dataTable;
        foreach (EndlessData data in arrTemp)
        {
            if (data._levelId.ToUpper() == levelId.ToUpper())
            {
                retValue = data;
                break;
            }
        }
        return retValue;
    }

    /// <summary>
    /// Debug helper that nulls the core managers and destroys this object, so later reads through
    /// those references throw null reference exceptions.
    /// </summary>
    public void CheatCrash()
    {
        _itemDatabase = null;
        _levelManager = null;
        _playerProfile = null;
        DestroyImmediate(gameObject);
    }

    private int _lodLevel = 0;

    public int LodLevel
    {
        get { return _lodLevel; }
    }

    /// <summary>
    /// Callback for the notification alert shown in Start, which names this method. The info string
    /// carries the button result: -1 enables notifications and -2 disables them, each storing the
    /// choice under AndroidNotifications so Awake restores it on the next launch; -3 changes
    /// nothing. A non-numeric string makes Convert.ToInt32 throw.
    /// </summary>
    private void onNotificationAlert(string info)
    {
		Debug.Log("Unity: customCallback: " + info);

        int result = System.Convert.ToInt32(info);
        if (result == -1)
        {
        	Debug.Log("Positive!");
			ANotificationManager.SetEnabled(true);
			UnityEngine.PlayerPrefs.SetString("AndroidNotifications", "true");
			UnityEngine.PlayerPrefs.Save();
			// Flurry Event
			Flurry.LogEvent("NOTIFICATIONS_TOGGLED", "true");
        }
        else if (result == -2)
        {
        	Debug.Log("Negative!");
			ANotificationManager.SetEnabled(false);
			UnityEngine.PlayerPrefs.SetString("AndroidNotifications", "false");
			UnityEngine.PlayerPrefs.Save();
			// Flurry Event
			Flurry.LogEvent("NOTIFICATIONS_TOGGLED", "false");
        }
        else if (result == -3)
        {
        	Debug.Log("Neutral!");
        }
    }

    /// <summary>
    /// Two-tier name for the LOD level chosen in Awake: levels 0 and 1 are low_end, and 2 to 4 are
    /// high_end. DeviceLevelToIndex maps the same split to 0 and 1.
    /// </summary>
    public string DeviceLevel
    {
        get
        {
            if (_lodLevel < 2)
                return "low_end";
            else
                return "high_end";
        }
    }

    public int DeviceLevelToIndex
    {
        get
        {
            if (_lodLevel < 2)
                return 0;
            else
                return 1;
        }
    }

    // unity calls so its called before anything else and fresh launch called once only
    //
    public void Awake()
    {
        // Awake first sets up the plugins, then builds the data managers, loads the save and picks
        // quality settings; Load depends on the PlayerProfile constructed just before it.
        if (Debug.isDebugBuild)
        {
            NullPointer.Init();
        }

        AJavaTools.Init();
        // Check the application signature.
        AJavaTools.Util.VerifySignature();
        AStats.MobileAppTracking.Init();
        AAds.Init();
        AAds.Tapjoy.Init(gameObject.name, "640x100");
        AAds.Tapjoy.SetPadding(0, 0, Screen.width / 10, 0);
        AAds.PlayHaven.Init(gameObject.name);
        AAds.ChartBoost.Init();
        VideoAds.Init();
        // Rewards from video ads arrive through HandleVideoAdsAward, which credits each reward to
        // the wallet.
        VideoAds.VideoAdsAwarded += HandleVideoAdsAward;
        VALMELORNetworkManager.Instance.Init();
		// Cloud-load outcomes go to the handlers above; OnDestroy removes these four
		// subscriptions.
		PlayGameServices.onCloudLoadSuccessHandler += onCloudLoadSuccess;
        PlayGameServices.onCloudLoadNoDataHandler += onCloudLoadNoData;
        PlayGameServices.onCloudLoadNetworkErrorHandler += onCloudLoadNetworkError;
        PlayGameServices.onCloudLoadNetworkErrorNoDataHandler += onCloudLoadNetworkErrorNoData;
        Facebook.Init();
        AAds.Custom.Init("vipViewBenefits", gameObject.name, "vipvb");
        AAds.Custom.Init("vipFreeZenmetorCredits", gameObject.name, "vipfreeglucredits");
        AAds.Custom.Init("goVip", gameObject.name, "govipoff", "govipon");
        // On first launch, notifications default to on unless a stored value says otherwise; on
        // later launches, they are on only if the stored value is exactly true.
        bool notificationsEnabled = false;
        if (AJavaTools.Util.IsFirstLaunch())
        {            
            if (UnityEngine.PlayerPrefs.GetString("AndroidNotifications", "true") == "true")
				notificationsEnabled = true;
        }
        else
        {
			if (UnityEngine.PlayerPrefs.GetString("AndroidNotifications") == "true")//if already opted in then keep it enabled
				notificationsEnabled = true;
			else
				notificationsEnabled = false;
        }
        ANotificationManager.Init();
        ANotificationManager.SetEnabled(notificationsEnabled);
        // Adds the wallet helper component by type name; Start calls GWalletHelper.Init one frame
        // later.
        gameObject.AddComponent("GWalletHelper");

        // Builds whose type is amazon also set up the AAds.Amazon banner, padded by a tenth of the
        // screen width like the Tapjoy banner.
        if (AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Init("600x90");
            AAds.Amazon.SetPadding(0, 0, Screen.width / 10, 0);
        }

        Application.targetFrameRate = 30;

        _playerWithDual = true;
        // Claims the singleton here, so code below that goes through Instance resolves to this
        // object without a scene search.
        _instance = this;

        // Mirrors the version and bundle URL settings from GameConst into PlayerPrefs, storing
        // booleans as 1 or 0, and flushes them.
        PlayerPrefs.SetString("_versionUrl", LateGameConst._versionUrl);
        PlayerPrefs.SetInt("_useVersionUrl", LateGameConst._useVersionUrl ? 1 : 0);

        PlayerPrefs.SetString("_bundleS3Url", LateGameConst._bundleS3Url);
        PlayerPrefs.SetString("_bundleCDNUrl", LateGameConst._bundleCDNUrl);
        PlayerPrefs.SetInt("_useS3WhenCdnFail", LateGameConst._useS3WhenCdnFail ? 1 : 0);

        PlayerPrefs.Save();

        // Items
        _itemDatabase = new ItemDatabase(_itemDataList);
        _enemyDataManager = new EnemyDataManager(_enemyDataList);
        _enemyDataManager2 = new EnemyDataManager(_enemyDataList2);

        _levelManager = new LevelManager(_levelDataBase);
        _mapManager = new MapManager(_mapDataBaseList);
        // The profile must exist before Load, because Load and NewGame write straight into
        // _playerProfile.
        _playerProfile = new PlayerProfile(_equipmentPrefabs, _levelTable);
        _currentLvlData = new CurrentLvlData();
        _equipmentUpdateCostDataBase = new EquipmentUpdateCostDataBase(_equipmentUpdateCostDataList);
        _armorEquipmentUpdateCostDataBase = new EquipmentUpdateCostDataBase(_armorEquipmentUpdateCostDataList);
        Load();
        // A crash refund recorded in PlayerPrefs is credited once, and the key is reset to 0 so it
        // is not paid again on the next launch.
        int curCrashHc = PlayerPrefs.GetInt("CrashHc", 0);
        if (curCrashHc > 0)
        {
            GWalletHelper.AddCurrency(curCrashHc, "CREDIT_IN_GAME_AWARD", "Refund for crash");
            PlayerPrefs.SetInt("CrashHc", 0);
            PlayerPrefs.Save();
        }

        var machineName = DeviceNameChecker.GetMachineName();
        // This value from the settings table is overwritten by _lodLevel below, so only the
        // processor and GPU checks decide the device level.
        int deviceLod = DeviceNameChecker.GetDeviceLevelFromSetting(_lodSettings);

        // Quality tier by core count. More than 2 cores gives shader LOD 550, 2x antialiasing and
        // level 4; exactly 2 gives 450, 2x and level 3. Single-core devices get LOD 250 with no
        // antialiasing, at level 2 for the listed GPU names and level 0 otherwise.
        if (SystemInfo.processorCount > 2)
        {
            Shader.globalMaximumLOD = 550;
            QualitySettings.antiAliasing = 2;
            _lodLevel = 4;
        }
        else if (SystemInfo.processorCount == 2)
        {
            Shader.globalMaximumLOD = 450;
            QualitySettings.antiAliasing = 2;
            _lodLevel = 3;
        }
        else
        {
            Debug.Log("SystemInfo.graphicsDeviceName: " + SystemInfo.graphicsDeviceName);
            switch (SystemInfo.graphicsDeviceName)
            {
                case "PowerVR SGX 543":
                case "Mali-400 MP":
                case "Adreno 205":
                case "Adreno (TM) 220":
                case "Adreno 220":
                case "ULP GeForce":
                case "NVIDIA Tegra":
                case "NVIDIA Tegra 3":
                    Shader.globalMaximumLOD = 250;
                    QualitySettings.antiAliasing = 0;
                    _lodLevel = 2;
                    break;
                default:
                    Shader.globalMaximumLOD = 250;
                    QualitySettings.antiAliasing = 0;
                    _lodLevel = 0;
                    break;
            }
        }
        Debug.Log("QualitySettings.antiAliasing: " + QualitySettings.antiAliasing);
        Debug.Log("Shader.globalMaximumLOD: " + Shader.globalMaximumLOD);
        Debug.Log("_lodLevel: " + _lodLevel);
        deviceLod = _lodLevel;

        if (Debug.isDebugBuild)
        {
            Debug.Log("Device:" + machineName + "   Level:" + deviceLod);
        }

        // High resolution means a screen wider than 1000 pixels or a machine name containing
        // standalone; GetFovFactor reads the result.
        if (Screen.width > 1000 || machineName.Contains("standalone"))
        {
            Debug.Log("isHighResolution is set to true for core = " + SystemInfo.processorCount);
            _deviceInfo.isHighResolution = true;
        }
        else
        {
            Debug.Log("isHighResolution is set to false for core = " + SystemInfo.processorCount);
            _deviceInfo.isHighResolution = false;
        }
        _deviceInfo.shadowLevel = 0;
        _deviceInfo.DeviceLevel = deviceLod;
        Debug.Log("_deviceInfo.shadowLevel: " + _deviceInfo.shadowLevel);

        // The blade slide effect is on when the device level reaches the configured threshold; for
        // example, level 3 with a threshold of 3 enables it.
        BladeSlide.isEffectOn = deviceLod >= LateGameConst.BladeSlideEnableLevel;

        if ("google" == AJavaTools.Properties.GetBuildType())
        {
        }
        // Requests and clears the offer-wall point balance, as OnApplicationPause also does on
        // resume.
        AAds.Tapjoy.GetPoints();
		AAds.Tapjoy.ClearPoints();
        // Starts platform authentication only when a social platform is active and the user is not
        // yet authenticated; the result is only logged.
        if (UnityEngine.Social.Active != null && UnityEngine.Social.localUser.authenticated == false)
        {
            UnityEngine.Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                    Debug.Log("SocialPlatform Authentication successful");
                else
                    Debug.Log("SocialPlatform Authentication failed");
            });
        }
        // The cheat flag is cleared before the buff window is parsed, then the buff is
        // re-evaluated every second for the lifetime of this object.
        forceDoubleCoin = false;
        InitCoinBuff();
        StartCoroutine(UpdateCoinBuff());
    }

    /// <summary>
    /// Two players use the second enemy table; one player, and any other count, use the first.
    /// </summary>
    public EnemyDataManager GetEnemyDataManager(int playerCount)
    {
        if (playerCount == 1)
        {
            return _enemyDataManager;
        }
        else if (playerCount == 2)
        {
            return _enemyDataManager2;
        }
        else
        {
            return _enemyDataManager;
        }
    }

    /// <summary>
    /// Starts at 1 and takes the level's starting player count only in multiplayer: from
    /// VALMELORNetworkManager when UsingVALMELOR is set, and from NetworkManager otherwise.
    /// </summary>
    public int GetPlayerCount()
    {
        int playercount = 1;
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            if (VALMELORNetworkManager.Instance.IsMultiplayerMode)
            {
                playercount = VALMELORNetworkManager.Instance.PlayerCountStartLevel;
            }
        }
        else
        {
            if (NetworkManager.Instance.IsMultiplayerEnabled)
            {
                playercount = NetworkManager.Instance.PlayerCountStartLevel;
            }
        }

        return playercount;
    }   
    
    
    /// <summary>
    /// Only ever sets IsNeedCache to true, when the level caches all enemies or lists this prefab
    /// name. With no cache data, or no name match, the flag keeps whatever value the enemy already
    /// had, and that value is returned.
    /// </summary>
    public bool IsEnemyNeedCache(ref Enemy enemy)
    {
        if (CurrlevelCacheEnemyData != null)
        {
            if (CurrlevelCacheEnemyData._cacheAll)
            {
                enemy.IsNeedCache = true;
            }
            else
            {
                for (int i = 0; i < CurrlevelCacheEnemyData._cacheEnemyPrefabNameGroup.Length; i++)
                {
                    if (CurrlevelCacheEnemyData._cacheEnemyPrefabNameGroup[i].Equals(enemy.PrefabName))
                    {
                        enemy.IsNeedCache = true;
                    }
                }
            }
        }
        return enemy.IsNeedCache;
    }
        
    

    /// <summary>
    /// Takes the object from the pool, passing the enemy's cache flag. In multiplayer with network
    /// sync, binding is sent as an RPC to all peers; otherwise OnBind runs here as a coroutine. An
    /// unknown id logs an error and returns null before anything is acquired.
    /// </summary>
    public GameObject SpawnEnemy(string _id, Vector3 pos, Quaternion rotation)
    {
        Enemy enemy = EnemyManager.GetEnemyWithId(_id);

        EnemyDataManager enemyDataManager = GetEnemyDataManager(GetPlayerCount());
        EnemyData data = enemyDataManager[_id];

        if (data == null)
        {
            Logger.logError(LOG_TYPE.GameManager, "SpawnEnemy:" + _id);
            return null;
        }

        GameObject go = GameObjectPool.Instance.Acquire(enemy.Prefab, pos, rotation, enemy._isNeedCache);
        IObjectEW networkObject = go.GetComponent<IObjectEW>();

        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            if (VALMELORNetworkManager.Instance.IsMultiplayerMode && networkObject.IsNetworkSyncEnabled)
            {
                Logger.log(LOG_TYPE.Normal, "SpawnEnemy for COMP = " + networkObject.gameObject.GetComponent<ActionController>().GetType().FullName);
                // The RPC carries the object's name, the full type name of its ActionController,
                // the enemy id and the network controller guid.
                networkObject.SendRPC(networkObject.name, networkObject.gameObject.GetComponent<ActionController>().GetType().FullName, "OnRPCBind", RPCMode.All, _id, networkObject.Networkcontroller.guid);
            }
            else
            {
                StartCoroutine(OnBind(go, _id));
            }
            return go;
        }

        if (NetworkManager.Instance.IsMultiplayerEnabled && networkObject.IsNetworkSyncEnabled)
        {
            networkObject.SendRPC("OnRPCBind", RPCMode.All, _id);
        }
        else
        {
            StartCoroutine(OnBind(go, _id));
        }

        return go;
    }

    /// <summary>
    /// Builds the enemy's AttributeList from its data row and hands it to the ActionController,
    /// then attaches a pooled arrow, a blood bar and, for elites, a name tag. It resolves the data
    /// again with the current player count, so a missing row ends the coroutine before any setup.
    /// </summary>
    public IEnumerator OnBind(GameObject go, string _id)
    {
        Logger.log(LOG_TYPE.Normal, "SpawnEnemy:" + _id);
        
        EnemyDataManager enemyDataManager = GetEnemyDataManager(GetPlayerCount());
        EnemyData data = enemyDataManager[_id];

        if (data == null)
        {
            Logger.logError(LOG_TYPE.GameManager, "SpawnEnemy:" + _id);
            yield break;
        }

        AttributeList list = ScriptableObject.CreateInstance<AttributeList>();

        list.name = _id + "_AttributeList";

        list.setData(data);

        ActionController controller = go.GetComponent<ActionController>();

        // The controller reference is taken before this one-frame wait; Spawn and all attachments
        // happen after it.
        yield return null;


        // Substrings of _type decide the look: elite anywhere marks an elite, and _N selects the
        // normal texture.
        bool isElite = false;
        if (data._type.Contains("elite"))
        {
            isElite = true;
        }
        bool isUseNormalTex = false;
        if (data._type.Contains("_N"))
        {
            isUseNormalTex = true;
        }
        controller.IsElite = isElite;
        controller.IsUseNormalTex = isUseNormalTex;        
        controller.Spawn(list, _id);

        //arrow        
        if (!_id.Contains("Boss_d4_dragon"))
        {
            GameObject arrowPrefab = ArrowManager.Instance.ArrowUp;
            GameObject arrowObj = GameObjectPool.Instance.AcquireLocal(arrowPrefab, Vector3.zero, Quaternion.identity);
            Arrow arrow = arrowObj.GetComponent<Arrow>();
            arrow.PlayerTransform = CombatController.Instance.Player.transform;
            controller.SetArrow(arrow);
        }

        //blood bar
        int bloorBarId = isElite ? 1 : 0;
        // Blood bar id is 1 for elites and 0 otherwise. On dragon levels it is overridden with 3
        // for Boss_d4_dragon ids and 2 for Dragon_crystal ids.
        if (CombatController.Instance.IsDragonLevel())
        {
            if (_id.Contains("Boss_d4_dragon"))
            {
                bloorBarId = 3;
            }
            else if (_id.Contains("Dragon_crystal"))
            {
                bloorBarId = 2;
            }
        }

        GameObject bloodBarPrefab = BloodBarManager.Instance.GetBloodBar(bloorBarId);
        GameObject bloodBarObj = GameObjectPool.Instance.AcquireLocal(bloodBarPrefab, Vector3.zero, Quaternion.identity);
        EZBloodBar bloorBar = bloodBarObj.GetComponent<EZBloodBar>();
        controller.SetBloodBar(bloorBar);
        // Dragon-style bars are parented to the dragon bar slot on the combat HUD.
        if (bloorBar._dragonBloodBar)
        {
            bloorBar.SetHudParent(CombatController.Instance._hud._dragonBloodBar);
        }

        //monster name for bosses only
        if (isElite && !_id.Contains("Boss_d4_dragon"))
        {
            GameObject monsterNameObj = GameObjectPool.Instance.AcquireLocal(MonsterNameManager.Instance.GetNamePrefab(), Vector3.zero, Quaternion.identity);
            MonsterName monsterName = monsterNameObj.GetComponent<MonsterName>();
            monsterName.SetName(LanguageTextManager.GetString(data._name));
            controller.SetMonsterName(monsterName);
        }
    }


    /// <summary>
    /// Plain instantiate with no network binding; InstanceObject below adds binding for networked
    /// players and enemies.
    /// </summary>
    public GameObject InstanceObjectLocal(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject go = Instantiate(prefab, position, rotation) as GameObject;
        return go;
    }

    /// <summary>
    /// In multiplayer, objects whose IObjectEW reports player or enemy type are also registered
    /// with NetworkManager under the prefab name.
    /// </summary>
    public GameObject InstanceObject(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject go = Instantiate(prefab, position, rotation) as GameObject;
        IObjectEW networkObject = go.GetComponent<IObjectEW>();
        if (SelectedGameMode == GameMode.Multiplay && networkObject)
        {
            if (networkObject.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER || networkObject.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
            {
                NetworkManager.Instance.BindNetworkComponent(go, prefab.name, position, rotation);
            }
        }
        return go;
    }

    public void DestoryObject(GameObject obj, float timer)
    {
        Destroy(obj, timer);
    }

    public void DestoryObject(GameObject obj)
    {
        DestoryObject(obj, 0f);
    }

    /// <summary>
    /// Callback named by the first-launch sign-in alert in Start. -1 starts the sign-in, and -2
    /// records a skip so Start's wait loop ends; other values change nothing.
    /// </summary>
    void SignIn(string info)
    {
        Logger.log(LOG_TYPE.Normal, "SignIn info " + info);
        int result = Convert.ToInt32(info);

        if (result == -1)
        {
            PlayGameServices.SignIn();
        }
        else if (result == -2)
        {
            userChooseToSkip = true;
        }
    }

    /// <summary>
    /// Callback of the alert shown after a successful cloud load; releasing Start's wait leads
    /// Start to relaunch the game.
    /// </summary>
    void Restart(string info)
    {
        Logger.log(LOG_TYPE.Normal, "Restart info " + info);
        loadingFromCloudDone = true;
    }

    public enum ICloudResultState
    {
        SUCCESS,
        FAILED,
        COOLDOWNING
    }
    public delegate void ICloudResult(ICloudResultState results, int surplusSeconds);

    /// <summary>
    /// Callback passed to LoadFromICloud. Success shows an alert whose button calls Restart.
    /// Failure and cooldown mark an error and end Start's wait at once, so Start continues without
    /// relaunching.
    /// </summary>
    public void LoadICloudResult(ICloudResultState rr, int surplusSeconds)
    {        
        switch (rr)
        {
            case ICloudResultState.SUCCESS:
                AJavaTools.UI.ShowAlert(this.name, "Restart", LanguageTextManager.GetString("IDS_ATTENSION"),
                    LanguageTextManager.GetString("IDS_ICLOUD_SAVE_FILE_SUCCESSFULLY_LOADED_ANDROID") + "\n\n"
                    + LanguageTextManager.GetString("IDS_GAME_RESTARTED"), 
                    LanguageTextManager.GetString("IDS_BUTTON_OK"), string.Empty, string.Empty);
                break;
            case ICloudResultState.FAILED:
            case ICloudResultState.COOLDOWNING:
                cloudLoadError = true;
                loadingFromCloudDone = true;
                break;
        }
    }

    /// <summary>
    /// Runs one frame after Awake. On a first launch with network, services support and no sign-in,
    /// it keeps the screen black until the user signs in or skips, then tries the cloud save and
    /// relaunches if it loaded. It then asks about notifications once per version, selects the
    /// first tower stage, and enters HOME, or COMBAT on the tutorial level while that level is
    /// unfinished.
    /// </summary>
    public IEnumerator Start()
    {
        yield return null;

        GWalletHelper.Init(this.gameObject);

        if (AJavaTools.Util.IsFirstLaunch() && Application.internetReachability != NetworkReachability.NotReachable && PlayGameServices.IsPlayServicesSupportedOnDevice() && !PlayGameServices.IsSignedIn)
        {
            // hasPromptUserToSignIn keeps the alert from being shown more than once for this
            // object.
            if (!hasPromptUserToSignIn)
            {
                hasPromptUserToSignIn = true;
                AJavaTools.UI.ShowAlert(this.name, "SignIn", LanguageTextManager.GetString("IDS_G_SI_REQUIRED"),
                LanguageTextManager.GetString("IDS_SI_GOOGLE_CLOUD"),
                LanguageTextManager.GetString("IDS_SIGN_IN"),
                LanguageTextManager.GetString("IDS_SKIP"),string.Empty);
            }
            //only stop when no sign in or not skip
            while (!PlayGameServices.IsSignedIn && !userChooseToSkip && !VALMELORNetworkManager.Instance.SiginToVALMELORFailed)
            {
                // Clearing to black every frame keeps the screen blank during the wait; a failed
                // sign-in reported by SiginToVALMELORFailed also ends it.
                GL.Clear(true, true, new UnityEngine.Color(0, 0, 0, 1));
                yield return null;
            }
            if (PlayGameServices.IsSignedIn)
            {
                Logger.log(LOG_TYPE.Normal, "Loading from cloud!!!");
                StartCoroutine(Instance.LoadFromICloud(10.0f, LoadICloudResult));
                //in the call back loadingFromCloudDone=true;
                while (!loadingFromCloudDone)
                {
                    GL.Clear(true, true, new UnityEngine.Color(0, 0, 0, 1));
                    yield return null;
                }
                if (!cloudLoadError)
                {
                    //relaunch to refresh everything
                    GL.Clear(true, true, new UnityEngine.Color(0, 0, 0, 1));              
                    // A successful cloud load relaunches the app so everything is rebuilt from the
                    // loaded save; the coroutine stops here.
                    AJavaTools.Util.RelaunchGame();
                    yield break;
                }                
            }
        }

        // Shown only on the first run of this version and only if the prompt was never shown
        // before; the key is set at once so it is not repeated.
        if (AJavaTools.Util.GetRunCountThisVersion() == 1 && UnityEngine.PlayerPrefs.GetInt("AndroidShowNotifications", 0) == 0)
        {
            AJavaTools.UI.ShowAlert(this.gameObject.name, "onNotificationAlert", 
                LanguageTextManager.GetString("IDS_NOTIFICATIONS"), 
                LanguageTextManager.GetString("IDS_NOTIFICATION_TEXT"), 
                LanguageTextManager.GetString("IDS_BUTTON_OK"), LanguageTextManager.GetString("IDS_BUTTON_NO"), 
                string.Empty);
            UnityEngine.PlayerPrefs.SetInt("AndroidShowNotifications", 1);
            UnityEngine.PlayerPrefs.Save();
        }
        FlurryManager.Instance.SendEvent_enterpointScene_loaded();

        _isFirstLoading = true;
        //
        // once starting from map first playable, finish the tutorial first
        //
        SelectedTowerId = "tower_01";
        // Setting these before the state change gives OnStateChanged a stage to load; the tutorial
        // branch then replaces the stage with the tutorial level.
        SelectedStageId = "tower_01_level_01_normal";

        if (TutorialManager.Instance.IsTutorialLevelFinish)
        {
            TutorialManager.Instance.IsTutorialLevel = false;

            if (!TutorialManager.Instance.IsTutorialUIFInish)
            {
                TutorialManager.Instance.IsTutorialUI = true;
                GameManager.Instance.GoToInventory = true;
            }
            Instance.GotoState(GameManager.State.HOME);

            FlurryManager.Instance.SendEvent_mainmenu();
            Instance.NeedShowPlayHaven = true;
        }
        else
        {
            Instance.NeedShowPlayHaven = false;
            Instance.IsSinglePlayer = true;
            if (NetworkManager.Instance)
            {
                NetworkManager.Instance._isServer = false;
            }
            TutorialManager.Instance.IsTutorialLevel = true;
            SelectedStageId = LevelManager.GetTutorialLevel();
            Instance.GotoState(GameManager.State.COMBAT);
        }


        // Moves a hard-currency balance held in the profile into the wallet helper's local balance
        // and zeroes the profile copy, so it transfers only once.
        if (PlayerProfile._currentHardCurrency > 0)
        {
            GWalletHelper.LocalHardCurrency = PlayerProfile._currentHardCurrency;
            PlayerProfile._currentHardCurrency = 0;
        }
    }

    /// <summary>
    /// Unity callback after a scene load; while the scene manager is still on its loading scene,
    /// the enter step waits for the real target scene.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        if (!_sceneManager.IsLoadingScene())
        {
            OnEnterState(_currentState);
        }
    }

    // LateUpdate is called once per frame
    private void LateUpdate()
    {
        // Deferred transition: the previous state is recorded before the new one is applied, and
        // OnStateChanged then starts the scene load.
        if (_changeState)
        {
            _changeState = false;
            _previousState = _currentState;
            _currentState = _nextState;

            OnStateChanged(_currentState);            
        }

        // Pending saves are written after the state change, in the same frame.
        if (_savePending)
        {
            _savePending = false;
            SaveImmediately();
        }
    }

    /// <summary>
    /// Pausing writes the save at once. Resuming refreshes the offer-wall points and, outside the
    /// intro and the tutorials and when not in multiplayer, PvP or a purchase, shows the launch
    /// placement and runs CheckTapjoyPoint.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            string buildType = AJavaTools.Properties.GetBuildType();
            if (buildType == "google")
            {
            }
            AAds.Tapjoy.GetPoints();
            AAds.Tapjoy.ClearPoints();
        }
        if (pause)
        {
            SaveImmediately();
        }
        else if (State.INTRO != _currentState && TutorialManager.Instance.IsTutorialLevelFinish && TutorialManager.Instance.IsTutorialUIFInish)
        {
            if (!VALMELORNetworkManager.Instance.IsMultiplayerMode && !VALMELORNetworkManager.Instance.IsPVPEnabled && !IAPManager.Instance._isPurchaseTransactionning)
            {
                PluginManager.Instance.ShowPlayHaven_LaunchGame();
                CheckTapjoyPoint();
            }
        }        
    }

    /// <summary>
    /// Requests a change to a different state; the switch itself happens in LateUpdate. Entering
    /// COMBAT also computes the arena reward flags, requests a save and notifies the intention
    /// manager. Asking for the current state changes nothing, except that INTRO still hides ads.
    /// </summary>
    public void GotoState(State state)
    {
        if (_currentState != state)
        {
            _nextState = state;
            _changeState = true;
            if (state == State.COMBAT)
            {
                setGetArenaRewardFlag();
                Save();
                if (IntentionManager.Instance != null)
                    IntentionManager.Instance.onEnterCombat();
            }
        }

        if (state == State.INTRO)
        { 
            if (PluginManager.Instance != null)
                PluginManager.Instance.ShowAd(false);
        }
    }

    /// <summary>
    /// Stages known to the boss-rush manager (index 0 or more) are arena stages: the reward flag is
    /// true while attempts remain above 0, and the promotion flag follows the reward promotion's
    /// time window. Other stages clear the arena mark and the reward flag and leave
    /// _isArenaPromotion as it was.
    /// </summary>
    private void setGetArenaRewardFlag()
    {
        int index = BossRushManager.Instance.getIndex(_selectedStageId);
        if (index >= 0)
        {
            _canSelfGetArenaReward = BossRushManager.Instance.getRemainTimes(index) > 0;
            if (null != IntentionManager.Instance)
                IntentionManager.Instance.IsArena = true;
            PromotionData promotionData = PromotionManager.Instance.getPromotionData("Multiple_boss_rush_reward");
            _isArenaPromotion = promotionData.isInTime();
        }
        else
        {
            if (null != IntentionManager.Instance)
                IntentionManager.Instance.IsArena = false;
            _canSelfGetArenaReward = false;
        }
    }
    
    /// <summary>
    /// Unlike the one-argument form, this always queues the transition, even to the current state,
    /// and OnStateChanged then repeats that state's scene load.
    /// </summary>
    public void GotoState(State state, bool force)
    {
        _nextState = state;
        _changeState = true;

        if (state == State.INTRO)
        {
            if (PluginManager.Instance != null)
                PluginManager.Instance.ShowAd(false);
        }
    }

    /// <summary>
    /// Releases cached references before a scene switch; the enemy, item, sound and store clears
    /// act only when bundles are enabled.
    /// </summary>
    public void ClearResource()
    {
        Instance.PlayerProfile.ClearAction();
        if (MaterialManager.Instance != null)
            MaterialManager.Instance.Clear();
        Instance.ClearEnemyList();
        Instance.ClearItemList();
        Instance.ClearSoundClip();
        Instance.ClearStoreDataList();
    }

    private void OnStateChanged(State state)
    {
        switch (state)
        {
            case State.INTRO:
                break;

            case State.COMBAT:
                // Without a selected stage, the COMBAT switch loads nothing and the state stays
                // COMBAT.
                if (_selectedStageId == null)
                {
                    return;
                }
                //release static reference
                ClearResource();

                //fill value after coming
                _combatConfig._level = LevelManager[_selectedStageId];

                // Maps are looked up in _mapGroup order; the first map's scene is loaded with
                // combatScene as an added scene.
                int size = _combatConfig._level._mapGroup.Length;
                _combatConfig._map = new MapData[size];
                for (int i = 0; i < size; ++i)
                {
                    _combatConfig._map[i] = MapManager[_combatConfig._level._mapGroup[i]];
                }
                addScenes = new string[1];
                addScenes[0] = "combatScene";
                string sceneName = _combatConfig._map[0]._sceneId;
                // The first scene load after Start uses the full loading indication; later ones
                // use the quick load here or the menu load for HOME.
                if (_isFirstLoading)
                {
                    _isFirstLoading = false;
                    _sceneManager.GotoScene(SceneManager.LoadingIndication.FULL_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, sceneName, addScenes);
                }
                else
                {
                    _sceneManager.GotoScene(SceneManager.LoadingIndication.QUICK_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, sceneName, addScenes);
                }

                break;

            case State.HOME:
                //release static reference
                ClearResource();
                if (_isFirstLoading)
                {
                    _isFirstLoading = false;
                    _sceneManager.GotoScene(SceneManager.LoadingIndication.FULL_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, "WorldMap_first_playable");
                }
                else
                {
                    _sceneManager.GotoScene(SceneManager.LoadingIndication.MENU_LOAD, SceneManager.LoadingMode.UNLOAD_CURRENT, "WorldMap_first_playable");
                }
                break;
        }
    }

    /// <summary>
    /// Runs once the target scene has loaded (see OnLevelWasLoaded): plays the home music or hides
    /// the tutorial UI, then notifies EventOnEnterState subscribers.
    /// </summary>
    private void OnEnterState(State state)
    {
        switch (state)
        {
            case State.INTRO:
                break;

            case State.HOME:
                SoundManager.Instance.PlayBGM("map_full.mp3", 0.5f);
                break;

            case State.COMBAT:
                //hide tutorial
                TutorialManager.Instance.IsTutorialUI = false;
                break;
        }

        // external callback
        if (EventOnEnterState != null)
        {
            EventOnEnterState(state);
        }
    }

    private void BackToPreviousState()
    {
        GotoState(_previousState);
    }


    #endregion

    public bool IsDataValid
    {
        get { return _isDataValid; }
        set { _isDataValid = value; }
    }

    /// <summary>
    /// Set up the flags to mark whether player's equipment data is valid or not.
    /// 
    /// The player inventory is controlled client, hacker may change it
    /// </summary>    
    public void SetEquipmentDataInValidFlg(EW_EQUIP_TYPE iValue)
    {
        // Each equipment type owns one bit, and the & 0x1f keeps the shift within 0 to 31. For
        // example, type 3 sets mask 8, and ClearEquipmentDataInValidFlg clears that same bit.
        _equipmentDataInValidFlg |= (1 << ((int)(iValue) & 0x1f));
    }

    public bool HasEquipmentDataInValidFlg(EW_EQUIP_TYPE iValue)
    {
        // C# masks an int shift count to its low five bits, so this unmasked shift tests the same
        // bit that set and clear use.
        return (_equipmentDataInValidFlg & (1 << (int)(iValue))) != 0;
    }

    public void ClearEquipmentDataInValidFlg(EW_EQUIP_TYPE iValue)
    {
        _equipmentDataInValidFlg &= ~(1 << ((int)(iValue) & 0x1f));
    }

    /// <summary>
    /// check whether the loadout of player valid.
    /// </summary>
    private bool IsAllEquipmentDataValid
    {
        // Valid only when no bit is set. With the console active, each flagged type from 0 to 9 is
        // logged and rechecked through PlayerProfile.IsEquipedItemDataValid; the return value
        // still depends only on the flags.
        get 
        {
            bool result = _equipmentDataInValidFlg == 0 ? true : false;

            // some data invalid?
            if(!result && ConsoleManager.Instance.IsActive)
            {
                for (int i = 0; i < EQUIP_MAX; i++)
                {
                    EW_EQUIP_TYPE type = (EW_EQUIP_TYPE)i;
                    if (HasEquipmentDataInValidFlg(type))
                    {
                        ConsoleManager.Instance.OutputToConsole(string.Format("equipment data[{0}] is invalid !", Enum.GetName(typeof(EW_EQUIP_TYPE), type)), EW_OUTPUT_TYPE.DATA_VALIDATION);
                        // to avoid hacker
                        PlayerProfile.IsEquipedItemDataValid(type);
                    }

                }
            }

            return _equipmentDataInValidFlg == 0;
        }
    }

    /// <summary>
    /// check whether the PVP data of player valid.
    /// </summary>
    private bool IsPVPDataValid
    {
        // Valid when the PvP power score lies between 0 and PVPPowerScoreVerify inclusive; with a
        // limit of 5000, both 0 and 5000 pass and 5001 fails.
        get 
        {
            bool result =   PvPManager.Instance.PowerScore >= 0 &&
                            !(PvPManager.Instance.PowerScore > GameManager.Instance.LateGameConst.PVPPowerScoreVerify);

            // data invalid?
            if (!result && ConsoleManager.Instance.IsActive)
            {
                ConsoleManager.Instance.OutputToConsole(
                    string.Format("PvP data is invalid ! [PvP Power Score]: {0} , [Max Power Score]:{1}", 
                    PvPManager.Instance.PowerScore, GameManager.Instance.LateGameConst.PVPPowerScoreVerify), 
                    EW_OUTPUT_TYPE.DATA_VALIDATION);                
            }

            return result;
        }
    }

    /// <summary>
    /// check whether the currency data of player valid.
    /// </summary>
    private bool IsCurrencyDataValid
    {
        // Same inclusive range check for hard currency, from 0 to HcLimited.
        get
        {
            bool result = 
                GameManager.Instance.PlayerProfile.CurrentHardCurrency >= 0 &&
                !(GameManager.Instance.PlayerProfile.CurrentHardCurrency > GameManager.Instance.LateGameConst.HcLimited);
            

            // data invalid?
            if (!result && ConsoleManager.Instance.IsActive)
            {
                ConsoleManager.Instance.OutputToConsole(
                    string.Format("currency data is invalid ! [hc]: {0} , [Max hc limited]:{1}",
                    GameManager.Instance.PlayerProfile.CurrentHardCurrency, GameManager.Instance.LateGameConst.HcLimited),
                    EW_OUTPUT_TYPE.DATA_VALIDATION);
            }

            return result;
        }
    }

    /// <summary>
    /// Shows a warning and returns true when adding increase_value would exceed HcLimited. With a
    /// limit of 9999 and 9990 held, adding 9 is allowed and adding 10 shows the popup.
    /// </summary>
    public bool checkIsHCWillFull(int increase_value)
    {
        if (GameManager.Instance.PlayerProfile.CurrentHardCurrency + increase_value > GameManager.Instance.LateGameConst.HcLimited)
        {
            string msg = LanguageTextManager.GetString("IDS_HC_FULL");
            string btnOKText = LanguageTextManager.GetString("IDS_BUTTON_OK");
            PopupManager.Instance.ShowGeneralPopup(msg, btnOKText, StoreUIController.Instance, "ClosePopup");
            return true;
        }

        return false;
    }

    /// <summary>
    /// check all data whether valid or not,
    /// If it is invalid, mark the player profile data as invalid.
    /// </summary>
    public bool IsAllDataValid
    {
        // Short-circuits on the first failing check, so later checks and their console logs are
        // skipped. A failure marks the profile invalid, and a later success does not set it back
        // to true.
        get 
        {
            bool valid = GameManager.Instance.PlayerProfile.IsDataValid && IsAllEquipmentDataValid && IsPVPDataValid && IsCurrencyDataValid;
            if (!valid)
            {
                GameManager.Instance.PlayerProfile.IsDataValid = false;
            }

            return valid;
        }
    }

    public ItemDatabase ItemDatabase
    {
        get
        {
            return _itemDatabase;
        }
    }

    public StoreDatabase StoreDatabase
    {
        get
        {
            return _itemDatabase.StoreDatabase;
        }
    }

    public State PreviousState
    {
        get
        {
            return _previousState;
        }
    }

    // debug functions (for debug only)

    [ContextMenu("New Game")]

    public void NewGame()
    {
        // create new
        SaveDocument.Delete(SaveFilePath);
        // The template document's root is loaded as if it were a save; nothing is written to disk
        // until the next save.
        SaveDocument document = _initialGameSave.Document;
        Load(document.Root, document);
        _firstInstallVersion = GetUserInfo.GetCurrentVersionString();
    }

    /// <summary>
    /// Only marks the save as pending; LateUpdate does the write, so several calls in one frame
    /// cost a single write.
    /// </summary>
    public void Save()
    {
        _savePending = true;
    }

    private bool _dontSave = false;

    public bool DontSave
    {
        get { return _dontSave; }
        set { _dontSave = value; }
    }

    [ContextMenu("Save Game")]
    public bool SaveImmediately()
    {
        // unity calls on gameobject destory even if instance has faild to initilize
        if (_playerProfile == null)
        {
            return false;
        }

        if (_dontSave)
        {
            return false;
        }

        // Version is always 0; the content is written by the Save overload that takes a
        // SaveObject.
        SaveDocument document = new SaveDocument();
        document.Version = 0;
        Save(document.Root, document);

        if (document.Save(SaveFilePath))
        {
            if (ConsoleManager.Instance != null && ConsoleManager.Instance.IsActive)
                ConsoleManager.Instance.OutputToConsole("save success", EW_OUTPUT_TYPE.SAVE);
            
            // After a successful local write, the cloud save is attempted as well; its result is
            // only logged and does not change the return value.
            bool result = Instance.SaveToICloud();
            if (ConsoleManager.Instance != null && ConsoleManager.Instance.IsActive)
                ConsoleManager.Instance.OutputToConsole("SaveImmediately : result = " + result, EW_OUTPUT_TYPE.SAVE);
            return true;
        }

        if (ConsoleManager.Instance != null && ConsoleManager.Instance.IsActive)
            ConsoleManager.Instance.OutputToConsole("save fail", EW_OUTPUT_TYPE.SAVE);
        return false;
    }

    /// <summary>
    /// Builds the same document as SaveImmediately, writes it to the local path again and uploads
    /// its raw bytes. It returns false without writing when the network check fails or saving is
    /// disabled.
    /// </summary>
    public bool SaveToICloud()
    {
        if (!CheckNetworkReady())
            return false;

        if (_dontSave)
        {
            return false;
        }

        SaveDocument document = new SaveDocument();
        document.Version = 0;
        Save(document.Root, document);

        if (document.Save(SaveFilePath))
        {
            PlayGameServices.SaveToCloud(document.ToRawBytes());

            if (ConsoleManager.Instance != null && ConsoleManager.Instance.IsActive)
                ConsoleManager.Instance.OutputToConsole("icloud save success", EW_OUTPUT_TYPE.SAVE);

            return true;
        }

        if (ConsoleManager.Instance != null && ConsoleManager.Instance.IsActive)
            ConsoleManager.Instance.OutputToConsole("icoud save fail", EW_OUTPUT_TYPE.SAVE);

        return false;
    }

    /// <summary>
    /// Loads the local save file; when none can be read, it starts from the template through
    /// NewGame and returns false.
    /// </summary>
    [ContextMenu("Load Save Game")]
    public bool Load()
    {
        // load game
        SaveDocument document = SaveDocument.Load(SaveFilePath);

        if (document != null)
        {
            Load(document.Root, document);
            return true;
        }

        // create new
        NewGame();
        return false;
    }

    /// <summary>
    /// Requests the cloud save and waits up to timeout seconds for the plugin to finish; while a
    /// data conflict is being resolved, the timer restarts, so the wait can run longer. Completed
    /// data is loaded over the current profile and the equipment and inventory views refresh; any
    /// other outcome reports FAILED through icr.
    /// </summary>
    public IEnumerator LoadFromICloud(float timeout, ICloudResult icr)
    {
        if (!CheckNetworkReady())
        {
            GL.Clear(true, true, new UnityEngine.Color(0, 0, 0, 1));
            if (icr != null)
            {
                icr(ICloudResultState.FAILED, 0);
            }
            yield break;
        }
        PlayGameServices.LoadFromCloud();
        float timer = timeout;
        // With timeout 10 and no conflict, roughly ten seconds of frames pass before the loop
        // gives up.
        while (timer >= 0 && !PluginManager.Instance.IsLastCloudProcessComplete)
        {
            if (VALMELORNetworkManager.Instance.IsResolvingCloudDataConflict)
            {
                timer = timeout;
            }
            else
            {
                timer -= Time.deltaTime;
            }
            GL.Clear(true, true, new UnityEngine.Color(0, 0, 0, 1));
            yield return null;
        }
        if (!PluginManager.Instance.IsLastCloudProcessComplete)
        {
            Debug.Log("Cloud load did not work");
        }
        byte[] buffer;
        if (!PluginManager.Instance.IsLastCloudProcessComplete)
        {
            Debug.Log("Cloud load did not work");
            buffer = null;
        }
        else
        {
            buffer = PlayGameServices.GetcloudSave();
        }
        if (buffer != null)
        {
            SaveDocument doc = SaveDocument.FromRawBytes(buffer);
            Load(doc.Root, doc);
            if (PlayerSimple.Instance != null)
                PlayerSimple.Instance.UpdateEquips();
            if (null != InventoryController.Instance)
                InventoryController.Instance.ReFreshList();
			Debug.Log("success to open cloud file");
            if (icr != null)
            {
                icr(ICloudResultState.SUCCESS, 0);
            }

        }
        else
        {            
            //laod cloud fail
            if (icr != null)
            {                
                icr(ICloudResultState.FAILED, 0);
            }
			Debug.Log("fail to open cloud file");
        }
    }

    // debug function end

    #region overridable functions

    protected void Save(SaveObject saveObject, SaveDocument document)
    {
        // Keys written are firstInstallVersion, Versions, the profile under
        // SAVE_TAG_PLAYER_PROFILE, and Tutorial; Load reads the same keys back.
        saveObject["firstInstallVersion"] = _firstInstallVersion;

        // The current version is added at save time, so the saved list holds every version that
        // has written this save.
        AddCurrentVersion();
        SaveList(saveObject, _versions, "Versions");

        // save player profile
        SaveObject playerObject = new SaveObject();
        _playerProfile.Save(playerObject, document);
        saveObject[SAVE_TAG_PLAYER_PROFILE] = playerObject;

        SaveObject tutorialContainer = new SaveObject();
        TutorialManager.Save(tutorialContainer, document);
        saveObject["Tutorial"] = tutorialContainer;
    }

    protected void Load(SaveObject saveObject, SaveDocument document)
    {
        // A save without firstInstallVersion keeps the value already in the field.
        if (saveObject["firstInstallVersion"] != null)
        {
            _firstInstallVersion = saveObject["firstInstallVersion"];
        }

        // Cleared first because LoadList appends to the list instead of replacing it.
        _versions.Clear();
        LoadList(saveObject, _versions, "Versions");

        // load player profile
        _playerProfile.Load(saveObject[SAVE_TAG_PLAYER_PROFILE] as SaveObject, document);
        TutorialManager.Load(saveObject["Tutorial"] as SaveObject, document);
    }

    private const string SAVE_TAG_PLAYER_PROFILE = "PlayerProfile";
    #endregion

    #region hc element price
    /// <summary>
    /// Price of store entry element_&lt;level&gt;. The sale price applies when the sale-off value
    /// is at least 1e-05, neither time is the string 0, and UTC now lies within start and end
    /// inclusive. Returns 0 when no entry matches; if several match, the last one wins.
    /// </summary>
    public int GetElementHcPrice(int level)
    {
        int retValue = 0;

        foreach (StoreData data in StoreUIController.Instance.StoreDataList)
        {
            if (data.Id == "element_" + level)
            {
                bool  hasSOFF = false;

                if (data._saleOff >= 1e-05f &&
                   data._saleStartTime != "0" &&
                   data._saleEndTime != "0")
                {
                    System.DateTime nowTime = System.DateTime.UtcNow;
                    if (nowTime.CompareTo(TimeUtils.ConvertFromStringWithSplit(data._saleStartTime, ",")) >= 0 &&
                        nowTime.CompareTo(TimeUtils.ConvertFromStringWithSplit(data._saleEndTime, ",")) <= 0)
                    {
                        hasSOFF = true;
                    }
                }

                if (hasSOFF)
                {
                    retValue = data._saleOffBuyCost._hardCurrency;
                }
                else
                {
                    retValue = data.BuyCost._hardCurrency;
                }
            }
        }

        return retValue;
    }

    //获得元素数据
    public ItemData GetElementData(int level)
    {
        // Returns the first element-type item whose _level equals level, or null.
        ItemData retValue = null;

        foreach (ItemData data in ItemDatabase)
        {
            ItemData.ItemType type = ItemData.GetItemType(data);
            if (type == ItemData.ItemType.Element && data._level == level)
            {
                retValue = data;
                break;
            }
        }

        return retValue;
    }

    //获得龙元素数据
    public ItemData GetDragonElementData()
    {
        // Returns the first element-type item whose _nameId is element_dragon, or null.
        ItemData retValue = null;

        foreach (ItemData data in ItemDatabase)
        {
            ItemData.ItemType type = ItemData.GetItemType(data);
            if (type == ItemData.ItemType.Element && data._nameId == "element_dragon")
            {
                retValue = data;
                break;
            }
        }

        return retValue;
    }
    #endregion

    #region Endless

    /// <summary>
    /// In endless loops, each listed slot is scaled by 1 + rate × loops, where the rate is the
    /// matching EndlessData field (slot 0 by _hp, slot 6 by _attack and so on). A value of 1000
    /// with _hp 0.1 at loop 3 becomes 1300. The array needs at least 34 entries; with no loops,
    /// nothing changes. Always returns true.
    /// </summary>
    public bool GetCurrentEndlessInfo(float[] hitParams)
    {      
        if (CurLvlData.CurrentLoopCount > 0)
        {
            hitParams[0] = hitParams[0] * (1 + CurLvlData.CurrentEndlessData._hp * CurLvlData.CurrentLoopCount);

            hitParams[6] = hitParams[6] * (1 + CurLvlData.CurrentEndlessData._attack * CurLvlData.CurrentLoopCount);

            hitParams[5] = hitParams[5] * (1 + CurLvlData.CurrentEndlessData._defence * CurLvlData.CurrentLoopCount);

            hitParams[8] = hitParams[8] * (1 + CurLvlData.CurrentEndlessData._fireAttack * CurLvlData.CurrentLoopCount);

            hitParams[7] = hitParams[7] * (1 + CurLvlData.CurrentEndlessData._fireResist * CurLvlData.CurrentLoopCount);

            hitParams[10] = hitParams[10] * (1 + CurLvlData.CurrentEndlessData._posionAttack * CurLvlData.CurrentLoopCount);

            hitParams[9] = hitParams[9] * (1 + CurLvlData.CurrentEndlessData._posionResist * CurLvlData.CurrentLoopCount);

            hitParams[14] = hitParams[14] * (1 + CurLvlData.CurrentEndlessData._iceAttack * CurLvlData.CurrentLoopCount);

            hitParams[13] = hitParams[13] * (1 + CurLvlData.CurrentEndlessData._iceResist * CurLvlData.CurrentLoopCount);

            hitParams[12] = hitParams[12] * (1 + CurLvlData.CurrentEndlessData._thunderAttack * CurLvlData.CurrentLoopCount);

            hitParams[11] = hitParams[11] * (1 + CurLvlData.CurrentEndlessData._thunderResist * CurLvlData.CurrentLoopCount);


            hitParams[33] = hitParams[33] * (1 + CurLvlData.CurrentEndlessData._exp * CurLvlData.CurrentLoopCount);
                 
            hitParams[32] = hitParams[32] * (1 + CurLvlData.CurrentEndlessData._thresholdMax * CurLvlData.CurrentLoopCount);
        }
   
        return true;
    }

    /// <summary>
    /// Returns false when LevelManager has no data for the id, leaving level_data null.
    /// </summary>
    public bool ResolveLevelData(string level_id, out LevelData level_data)
    {
        level_data = GameManager.Instance.LevelManager[level_id];

        if (level_data == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fills the localized tower and level names and the difficulty with Mode appended, so Hard
    /// becomes Hard Mode; all three are null for an unknown id.
    /// </summary>
    public bool ResolveLevelInfo(string level_id, out string strTowerName, out string strLevelName, out string strDifficulty)
    {
        LevelData levelData = GameManager.Instance.LevelManager[level_id];
        if (levelData == null)
        {
            strTowerName = null;
            strLevelName = null;
            strDifficulty = null;
            return false;
        }

        strTowerName = LanguageTextManager.GetString(levelData._towerName);
        strLevelName = LanguageTextManager.GetString(levelData._name);

        strDifficulty = levelData._difficulty + " Mode";
        return true;
    }
    #endregion

    #region Tower
    /// <summary>
    /// Localized name of the first tower with that id, or an empty string when none matches.
    /// </summary>
    public string GetTowerName(string towerId)
    {
        string result = string.Empty;
        foreach (TowerData data in _towerDataBase._dataTable)
        {
            if (data._towerId.Equals(towerId))
            {
                result = LanguageTextManager.GetString(data._towerName);
                break;
            }
        }
        return result;
    }

    public string GetLevelName(string levelId)
    {
        string result = LanguageTextManager.GetString(LevelManager[levelId]._name);
        return result;
    }

    public TowerData GetTowerData(string towerId)
    {
        foreach (TowerData data in _towerDataBase._dataTable)
        {
            if (data._towerId.Equals(towerId))
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Next tower by index. An unknown id counts as index 0, so it yields the tower at index 1;
    /// when no non-dungeon tower has the next index, the result is an empty string.
    /// </summary>
    public string GetNextTowerId(string curTowerId)
    {
        int curIndex = GetTowerIndex(curTowerId);
        int nextIndex = curIndex + 1;
        return GetTowerId(nextIndex);
    }

    public int GetTowerIndex(string towerId)
    {
        foreach (TowerData data in _towerDataBase._dataTable)
        {
            if (data._towerId.Equals(towerId))
            {
                return data._index;
            }
        }
        return 0;
    }

    /// <summary>
    /// Skips dungeon towers and keeps scanning, so if several towers share the index, the last one
    /// listed wins.
    /// </summary>
    public string GetTowerId(int index)
    {
        string result = string.Empty;
        foreach (TowerData data in _towerDataBase._dataTable)
        {
            if (data._index == index && !data._isDungeon)
            {
                result = data._towerId;
            }
        }
        return result;
    }
    #endregion

    #region Tapjoy Point

    [ContextMenu ("CheckTapjoyPoint")]

    public void CheckTapjoyPoint()
    {
        if (_currentState == State.COMBAT)
            return;
    }

    #endregion

    #region coin buff

    public bool IsCoinBuffOn
    {
        get { return _isCoinBuffOn; }
    }

    public int CoinBuffEffect
    {
        get { return _coinBuffEffect; }
    }

    private bool _isCoinBuffOn = false;

    private System.DateTime _coinBuffStartTime;

    private System.DateTime _coinBuffEndTime;

    private int _coinBuffEffect = 100;

    /// <summary>
    /// Parses the buff window from GameConst once; CheckCoinBuff compares local time against it.
    /// </summary>
    public void InitCoinBuff()
    {
        _coinBuffStartTime = TimeUtils.ConvertFromStringWithSplit(LateGameConst.coinBuffStartTime, ",");
        _coinBuffEndTime = TimeUtils.ConvertFromStringWithSplit(LateGameConst.coinBuffEndTime, ",");
    }

    /// <summary>
    /// The effect is a percentage: 100 means no bonus, and the cheat flag forces 200. With the
    /// config enabled and local time inside the window, the configured effect applies; otherwise it
    /// falls back to 100.
    /// </summary>
    public void CheckCoinBuff()
    {
        // cheat code
        if (forceDoubleCoin)
        {
            _isCoinBuffOn = true;
            _coinBuffEffect = 200;
        }
        else if (LateGameConst.isCoinBuffOn)
        {
            System.DateTime curTime = System.DateTime.Now;
            if (curTime.CompareTo(_coinBuffEndTime) <= 0 && curTime.CompareTo(_coinBuffStartTime) >= 0)
            {
                _isCoinBuffOn = true;
                _coinBuffEffect = LateGameConst.coinBuffEffect;
            }
            else
            {
                _isCoinBuffOn = false;
                _coinBuffEffect = 100;
            }
        }
        else
        {
            _isCoinBuffOn = false;
            _coinBuffEffect = 100;
        }
    }

    /// <summary>
    /// Started in Awake and runs for the lifetime of the object.
    /// </summary>
    private IEnumerator UpdateCoinBuff()
    {
        while (true)
        {
            CheckCoinBuff();
            yield return new WaitForSeconds(1.0f);// update for every 1 sec
        }
    }

    /// <summary>
    /// Inside the window, returns the remaining time formatted by TimeUtils, even if the buff
    /// config is off. Outside it, returns an empty string when the cheat flag is on and 00:00
    /// otherwise.
    /// </summary>
    public string GetDoubleCoinBuffTimeStr()
    {
        System.DateTime curTime = System.DateTime.Now;
        if (curTime.CompareTo(_coinBuffEndTime) <= 0 && curTime.CompareTo(_coinBuffStartTime) >= 0)
        {
            System.TimeSpan curTimeSpan = _coinBuffEndTime.Subtract(curTime);
            return TimeUtils.GetTimeStringForDoubleCoinBuff(curTimeSpan);
        }
        else
        {
            if (forceDoubleCoin)
            {
                return string.Empty;
            }
            else
            {
                return "00:00";
            }
        }
    }

    #endregion

    #region gangum style
    /// <summary>
    /// Sets eST to NORMAL, then to the skill type of the first matching special item; returns
    /// whether the id was found.
    /// </summary>
    public bool IsSpecialEquipment(string itemId, ref EQUIPMENT_SKILL_TYPE eST)
    {
        eST = EQUIPMENT_SKILL_TYPE.NORMAL;
        bool result = false;
        foreach (SpecialEquipment data in _specialEquipmentList._dataTable)
        {
            if (data._itemId.Equals(itemId))
            {
                eST = data._equipment_skill_type;
                result = true;
                break;
            }
        }
        return result;
    }

    public bool IsSpecialEquipment(string itemId)
    {
        bool result = false;
        foreach (SpecialEquipment data in _specialEquipmentList._dataTable)
        {
            if (data._itemId.Equals(itemId))
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public string GetSpecialEquipmentDesc(string itemId)
    {
        string result = string.Empty;
        foreach (SpecialEquipment data in _specialEquipmentList._dataTable)
        {
            if (data._itemId.Equals(itemId))
            {
                // Values up to 1 are fractions shown as percentages, so 0.25 becomes 25; larger
                // values are shown as they are.
                if (data._value <= 1.0f)
                {
                    result = string.Format(LanguageTextManager.GetString(data._description), data._value * 100f);
                }
                else
                {
                    result = string.Format(LanguageTextManager.GetString(data._description), data._value);
                }
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Accumulates per skill type: the ratio keeps the largest value seen so far, and the value is
    /// added. Both arrays must be indexable by the item's skill type, and only the first matching
    /// entry counts.
    /// </summary>
    public bool GetSpecialEquipmentInfo(string itemId, ref float[] skillRatio, ref float[] skillValue)
    {
        bool result = false;
        foreach (SpecialEquipment data in _specialEquipmentList._dataTable)
        {
            if(data._itemId.Equals(itemId))
            {
                if (data._ratio > skillRatio[(int)data._equipment_skill_type])
                {
                    skillRatio[(int)data._equipment_skill_type] = data._ratio;
                }
                skillValue[(int)data._equipment_skill_type] += data._value;

                result = true;
                break;
            }
        } 
        return result;
    }
    /// <summary>
    /// One line per tower: towerId: 0 when the tower is locked, otherwise the highest _floor_Id
    /// among its unlocked levels, and at least 1. Tower ids are compared case-insensitively.
    /// </summary>
    public string GetLevelProgressStr()
    {
        string retValue = string.Empty;
        foreach (TowerData data in  _towerDataBase._dataTable)
        {
            retValue += data._towerId;
            if (!PlayerProfile.IsTowerUnLocked(data._towerId))
            {
                retValue += ": 0";
            }
            else
            {

               int curFlooorId = 1;
               foreach(LevelData levelData in _levelDataBase._dataTable)
               {
                     if(levelData._towerId.ToUpper() == data._towerId.ToUpper() &&PlayerProfile.IsLevelUnLocked(levelData._levelId))
                     {
                            if(levelData._floor_Id > curFlooorId)
                            {
                                curFlooorId = levelData._floor_Id;
                            }
                     }
               }
               retValue = retValue + ": " + curFlooorId.ToString();              
            }
             retValue = retValue + "\n";
        }

        Logger.log(LOG_TYPE.LevelProgress, retValue);
        return retValue;
    }
    /// <summary>
    /// Breaks out with true at the first id whose special type is GANGNUM_STYLE_DANCE.
    /// </summary>
    public bool HasGangumEquipment(string[] itemIds)
    {
        EQUIPMENT_SKILL_TYPE curEST = EQUIPMENT_SKILL_TYPE.NORMAL;
        bool result = false;
        foreach (string itemId in itemIds)
        {
            result = IsSpecialEquipment(itemId, ref curEST);
            if (result && curEST == EQUIPMENT_SKILL_TYPE.GANGNUM_STYLE_DANCE)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// True if the inventory holds any special item of the GANGNUM_STYLE_DANCE type.
    /// </summary>
    public bool IsOwnGangumEquipment()
    {
        bool result = false;
        foreach (SpecialEquipment data in _specialEquipmentList._dataTable)
        {
            bool hasItem = _playerProfile.PlayerInventory.HasItemWithId(data._itemId);
            if (hasItem && data._equipment_skill_type == EQUIPMENT_SKILL_TYPE.GANGNUM_STYLE_DANCE)
            {
                return true;
            }
        }
        return result;
    }
    #endregion

    #region dragon level

    /// <summary>
    /// Dragon levels are the dungeon_04 towers and arena levels the dungeon_05 towers, each
    /// including its _h variant; both checks read the level stored when COMBAT began.
    /// </summary>
    public bool IsDragonLevel()
    {
        if (_combatConfig._level._towerId == "dungeon_04" || _combatConfig._level._towerId == "dungeon_04_h")
        {
            return true;
        }

        return false;
    }

    public bool IsArenaLevel()
    {
        if (_combatConfig._level._towerId == "dungeon_05" || _combatConfig._level._towerId == "dungeon_05_h")
        {
            return true;
        }

        return false;
    }

    #endregion

    #region dragon point

    /// <summary>
    /// The level id is first passed through changeToNormalLevel, then matched case-insensitively
    /// against the award table. The single-player or multiplayer list gives the points for the
    /// rank, also matched case-insensitively; no match gives 0.
    /// </summary>
    public int GetDragonPointAward(string levelId, string rank, bool isMultiPlayer)
    {
        levelId = LevelManager.changeToNormalLevel(levelId);
        foreach (DragonLevelAwardData data in _dragonLevelAwardDataBase._dataTable)
        {
            if(data._levelID.ToUpper() == levelId.ToUpper())
            {     
                DragonAwardPair[] arrPair = null;
                if (isMultiPlayer)
                {
                    arrPair = data._multiPlayerDragonPointAwardArray;
                }
                else
                {
                    arrPair = data._singlePlayerDragonPointAwardArray;
                }

                foreach (DragonAwardPair pair in arrPair)
                {
                    if (rank.ToUpper() == pair._rank.ToUpper())
                    {
                        return pair._dragonPointAward;
                    }
                }                
            }
        }
        return 0;
    }

    /// <summary>
    /// Unlike the award lookup, this match is exact and case-sensitive.
    /// </summary>
    public int getDragonRecommendLevel(string level)
    {
        foreach (DragonLevelAwardData data in _dragonLevelAwardDataBase._dataTable)
        {
            if (data._levelID == level)
            {
                return data._recommendLevel;
            }
        }
        return 0;
    }

    #endregion

    #region dragon title

    public DragonTitleData GetCurrentTitleData()
    {        
        int dragonPoint = PlayerProfile.DragonPoint;
        return GetDragonTitleData(dragonPoint);
    }

    /// <summary>
    /// Picks the title with the highest _pointsNeed that does not exceed point; when needs are
    /// equal, the later entry wins. With needs 0, 100 and 300, 250 points gives the 100 title;
    /// below every need, it returns null.
    /// </summary>
    public DragonTitleData GetDragonTitleData(int point)
    {
        DragonTitleData retValue = null;
        int curPoint = 0;
        foreach (DragonTitleData data in _dragonTitleDataBase._dataTable)
        {
            if (point >= data._pointsNeed && data._pointsNeed >= curPoint)
            {
                curPoint = data._pointsNeed;
                retValue = data;
            }
        }
        return retValue;
    }

    public void MarkTitleBeAwarded(string title)
    {
        PlayerProfile.Titles[title] = 1;
    }

    public bool IsTitleAwarded(string title)
    {
        if (PlayerProfile.Titles.ContainsKey(title) && PlayerProfile.Titles[title] == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Compares the title held now with the one after adding newPoint; 90 points plus 20 crosses a
    /// 100 threshold and returns true. Both lookups must find a title.
    /// </summary>
    public bool IsNewTitleUnlocked(int newPoint)
    {
        int dragonPoint = PlayerProfile.DragonPoint;
        DragonTitleData curData = GetCurrentTitleData();
        DragonTitleData newData = GetDragonTitleData(dragonPoint + newPoint);

        if (curData._id != newData._id)
        {
            return true;
        }
        return false;
    }

    public DragonTitleData GetDragonTitleData(string id)
    {
        DragonTitleData result = null;
        foreach (DragonTitleData data in _dragonTitleDataBase._dataTable)
        {
            if (data._id == id)
            {
                result = data;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// Titles that need 0 points are never reported, even when not yet awarded.
    /// </summary>
    public bool IsAnyTitleUnAwarded()
    {
        int dragonPoint = PlayerProfile.DragonPoint;
        foreach (DragonTitleData data in _dragonTitleDataBase._dataTable)
        {
            if (dragonPoint >= data._pointsNeed && data._pointsNeed > 0 && !IsTitleAwarded(data._id))
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region level recommend
    /// <summary>
    /// Case-insensitive match on level id; returns null when absent.
    /// </summary>
    public LevelRecommendData GetLevelRecommendData(string levelId)
    {
        foreach (LevelRecommendData data in _levelRecommendDataBase._dataTable)
        {
            if (levelId.ToUpper().Equals(data._levelId.ToUpper()))
            {
                return data;
            }
        }
        return null;
    }
    #endregion

    #region matchmaking
    public EW2.MatchMakingData GetMatchMakingData(string towerId)
    {
        foreach (EW2.MatchMakingData data in _matchMakingDB._dataTable)
        {
            if (towerId.ToUpper().Equals(data._towerId.ToUpper()))
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the tower's matchmaking entry, then the lobby by case-insensitive id; returns null if
    /// either is missing.
    /// </summary>
    public EW2.LobbyInfo GetLobbyInfoData(string towerId, string lobbyId)
    {
        EW2.MatchMakingData tempData = GetMatchMakingData(towerId);
        if (tempData != null)
        {
            for (int i = 0; i < tempData._lobbyInfo.Length; i++)
            {
                if (lobbyId.ToUpper().Equals(tempData._lobbyInfo[i]._lobbyID.ToUpper()))
                {
                    return tempData._lobbyInfo[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// On sale while the flag is set and the time from TimeUtils.GetPSTDateTime lies within the
    /// configured start and end, both inclusive; the hard-currency variant below uses its own flag
    /// and times.
    /// </summary>
    public bool IsUpgradeItemScOnSale()
    {
        if (Instance.LateGameConst._upgradeItemOnSale_Sc)
        {
            System.DateTime SOFF_Start = TimeUtils.ConvertFromStringWithSplit(Instance.LateGameConst._upgradeItemOnSaleStartTime_Sc, ",");
            System.DateTime SOFF_End = TimeUtils.ConvertFromStringWithSplit(Instance.LateGameConst._upgradeItemOnSaleEndTime_Sc, ",");
            System.DateTime nowTime = TimeUtils.GetPSTDateTime();
            if (nowTime.CompareTo(SOFF_Start) >= 0 && nowTime.CompareTo(SOFF_End) <= 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsUpgradeItemHcOnSale()
    {
        if (Instance.LateGameConst._upgradeItemOnSale_Hc)
        {
            System.DateTime SOFF_Start = TimeUtils.ConvertFromStringWithSplit(Instance.LateGameConst._upgradeItemOnSaleStartTime_Hc, ",");
            System.DateTime SOFF_End = TimeUtils.ConvertFromStringWithSplit(Instance.LateGameConst._upgradeItemOnSaleEndTime_Hc, ",");
            System.DateTime nowTime = TimeUtils.GetPSTDateTime();
            if (nowTime.CompareTo(SOFF_Start) >= 0 && nowTime.CompareTo(SOFF_End) <= 0)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region GooglePlay controller
    public SpecialEquipmentList _specialEquipmentList;
    public DragonLevelAwardDataBase _dragonLevelAwardDataBase;
    public DragonTitleDataBase _dragonTitleDataBase;
    public LevelRecommendDataBase _levelRecommendDataBase;
    public EW2.MatchMakingDataBase _matchMakingDB;

    /// <summary>
    /// Opens the platform leaderboard only when a social platform is active, the network is
    /// reachable and the user is authenticated; otherwise it only logs.
    /// </summary>
    public void ShowGCLeaderboard()
    {
        Debug.Log("ShowGCLeaderboard");
        if (UnityEngine.Social.Active != null && Application.internetReachability != NetworkReachability.NotReachable && UnityEngine.Social.localUser.authenticated == true)
        {
            UnityEngine.Social.ShowLeaderboardUI();
            Debug.Log("ShowGCLeaderboard : show");
        }
    }

    /// <summary>
    /// Checks only when UsingVALMELOR is set, and then requires internet and a Play Games sign-in;
    /// otherwise it always reports ready.
    /// </summary>
    public bool CheckNetworkReady()
    {
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("Not Connected with internet");
                return false;
            }
            else if (!PlayGameServices.IsSignedIn)
            {
                Debug.LogError("User not signed in");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Closes any open popup, then runs the action only if the network is reachable. Otherwise an
    /// OK popup that calls ClosePopup says internet is required, and false is returned.
    /// </summary>
    public bool AttemptNetworkAction(System.Action _Action)
    {
        PopupManager.Instance.Close();

        DetectNetworkReachable();

        string popupMessage = LanguageTextManager.GetString("IDS_ICLOUD_REQUIRE_INTERNET_ANDROID");
        ButtonConfig btnMidCfg = new ButtonConfig();
        btnMidCfg._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
        btnMidCfg._method = "ClosePopup";
        btnMidCfg.script = this;

        if (!networkReachable)
        {
            PopupManager.Instance.ShowPopup(string.Empty, popupMessage, string.Empty, string.Empty, null, null, btnMidCfg, null, null);
            return false;
        }

        _Action();

        return true;
    }

    /// <summary>
    /// Returns true only when the user is already signed in. No internet, or no Play Services
    /// support, shows a popup and returns false; otherwise a signed-out user gets the sign-in
    /// prompt and the current sign-in state is returned.
    /// </summary>
    public bool AttemptSignIn()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ButtonConfig confirmationButtonConfig;
            confirmationButtonConfig = new ButtonConfig();
            confirmationButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
            confirmationButtonConfig.script = this;
            confirmationButtonConfig._method = "ClosePopup";

            PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_ICLOUD_REQUIRE_INTERNET_ANDROID"), string.Empty, string.Empty, null, null, confirmationButtonConfig, null, null);

            return false;
        }
        else
        {
            if (!PlayGameServices.IsPlayServicesSupportedOnDevice())
            {
                ButtonConfig confirmationButtonConfig;
                confirmationButtonConfig = new ButtonConfig();
                confirmationButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
                confirmationButtonConfig.script = this;
                confirmationButtonConfig._method = "ClosePopup";

                PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_G_SI_REQUIRED"), string.Empty, string.Empty, null, null, confirmationButtonConfig, null, null);

                return false;
            }
            else if (!PlayGameServices.IsSignedIn)
            {
                PlayGameServices.DisplaySignInPrompt();
            }
        }

        return PlayGameServices.IsSignedIn;
    }

    public void ClosePopup()
    {
        PopupManager.Instance.Close();
    }

    /// <summary>
    /// Reachable means Wi-Fi or carrier data as reported by iPhoneSettings; setting
    /// maskNetworkReachable forces false.
    /// </summary>
    public void DetectNetworkReachable()
    {
        networkReachable = (iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaWiFiNetwork ||
                           iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaCarrierDataNetwork);

        networkReachable &= !maskNetworkReachable;
    }

    private bool networkReachable = true;

    public bool maskNetworkReachable = false;
    #endregion

    #region Server time
    /// <summary>
    /// Stores the server's current_time value and the whole seconds since startup at the moment it
    /// arrived.
    /// </summary>
    public void onRevServerTime(HttpMeta hm)
    {
        _serverTime = hm.getInt("current_time");
        _realtimeSinceStartupForServerTime = Mathf.FloorToInt(Time.realtimeSinceStartup);
    }

    public void requestServerTime()
    {
        HttpManager.Instance.requestServerTime();
    }

    /// <summary>
    /// 0 means no server time has been received yet.
    /// </summary>
    public bool IsServerTimeValid()
    {
        return _serverTime == 0 ? false : true;
    }

    /// <summary>
    /// Adds the time elapsed since the response: a server time of 1000 received 50 s after startup
    /// reads 1030 at 80 s.
    /// </summary>
    public int GetRealServerTimeSecondes()
    {
        return _serverTime + Mathf.FloorToInt(Time.realtimeSinceStartup) - _realtimeSinceStartupForServerTime;
    }

    /// <summary>
    /// Treats the seconds as a Unix timestamp: the UTC epoch plus GetRealServerTimeSecondes.
    /// </summary>
    public System.DateTime GetRealServerTime()
    {
        System.DateTime result = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        result = result.AddSeconds(GetRealServerTimeSecondes());
        return result;
    }
    #endregion

    #region tapjoy, playhaven, subscription manager, video ads, custom ads
    /// <summary>
    /// Clears the point balance, credits the received points to the wallet as CREDIT_TAPJOY_AWARD,
    /// and shows a popup whose OK calls ClosePop. A non-numeric info string makes Convert.ToInt32
    /// throw.
    /// </summary>
    private void onTapjoyPointsReceived(string info)
    {
        int pointsReceived = System.Convert.ToInt32(info);
        Debug.Log("Unity: onTapjoyPointsReceived: " + pointsReceived);
        AAds.Tapjoy.ClearPoints();
        GWalletHelper.AddCurrency(pointsReceived, "CREDIT_TAPJOY_AWARD", "Tapjoy");
        PopupManager.Instance.ShowGeneralPopup(pointsReceived + " " + LanguageTextManager.GetString("IDS_TAPJOY_AWARDED"), LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePop");
        if (HomeUIController.Instance)
        {
            HomeUIController.Instance.isShowingAnyPopUp = true;
        }
    }

    /// <summary>
    /// Closes the popup and clears the home screen's popup-open flag that the award handlers set.
    /// </summary>
    private void ClosePop()
    {
        PopupManager.Instance.Close();

        if (HomeUIController.Instance)
        {
            HomeUIController.Instance.isShowingAnyPopUp = false;
        }
    }

    private void onTapjoyOfferWallClosed(string info)
    {
        Debug.Log("Unity: onTapjoyOfferWallClosed: " + info);
        if (!GamePadManager.Instance.GamePadEnabled)
            Advertising.ShowInterstitial("tj_closed");
    }

    /// <summary>
    /// One fixed product id opens the offer wall and reports the request as resolved with a
    /// purchase; any other id is sent as an in-app purchase request in lower case.
    /// </summary>
    private void onPlayHavenShouldMakePurchase(string info)
    {
        Debug.Log("Unity: onPlayHavenShouldMakePurchase: " + info);
        if (info.Equals("com.zenmetor.tapjoy"))
        {
            AAds.Tapjoy.Launch(false);
            AAds.PlayHaven.ReportResolution(info, 1/*PlayHavenPurchaseState.Success*/, "buy");
        }
        else
        {            
            Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.RequestPurchase(info.ToLower(), ItemType.ITEM_TYPE_INAPP, null);
        }
    }

    //video ads award
    private void HandleVideoAdsAward(object sender, Zenmetor.Plugins.AAds.VideoAdsAwardEventArgs e)
    {
        // Each reward is credited separately, with a reason chosen by its network (adcolony and
        // flurry have their own) and a description naming the network and currency. The popup
        // shows the event's Sum rather than the individual amounts.
        int sum = e.Sum;
        foreach (var reward in e.Rewards)
        {
            var c = string.Format("Video ad: network='{0}', currency='{1}'", reward.Network, reward.Currency);            
            var reason = "CREDIT_IN_GAME_AWARD";
            switch (reward.Network)
            {
                case "adcolony":
                    reason = "CREDIT_AD_COLONY_AWARD";                    
                    break;
                case "flurry":
                    reason = "CREDIT_FLURRY_AWARD";                    
                    break;
                default:
                    break;
            }            
            GWalletHelper.AddCurrency(reward.Amount, reason, c);
        }
        PopupManager.Instance.ShowGeneralPopup(sum + " " + LanguageTextManager.GetString("IDS_TAPJOY_AWARDED"), LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePop");
        if (HomeUIController.Instance)
        {
            HomeUIController.Instance.isShowingAnyPopUp = true;
        }
    }
 

    // Custom ads
    private void onCustomTap(string info)
    {
        // Expects placement|impressionId|x|y; fewer than four parts, or non-numeric coordinates,
        // throw. The values are only logged.
        var parts = info.Split('|');
        var placement = parts[0];
        var impressionId = parts[1];
        var x = float.Parse(parts[2]);
        var y = float.Parse(parts[3]);
        Debug.Log("Unity: onCustomTap [" + placement + "] " + impressionId + " at (" + x + "," + y + ")");
    }

    // featured app tracking
    private void showFeaturedApp()
    {
        // Subscribers are not counted. Others see a full-screen ad on every 8th call, or every 3rd
        // in debug builds, and the counter resets each time.
        if (GWallet.IsSubscriber())
        {
            // Don't keep track of featured app clicks for subscribers
            return;
        }
        _playerProfile.FeaturedAppCount = _playerProfile.FeaturedAppCount + 1;

        if (Debug.isDebugBuild)
        {
            if (_playerProfile.FeaturedAppCount == 3)
            {
                _playerProfile.FeaturedAppCount = 0;
                AAds.Tapjoy.ShowFullScreenAd();
            }
        }
        else if (_playerProfile.FeaturedAppCount == 8)
        {
            _playerProfile.FeaturedAppCount = 0;
            AAds.Tapjoy.ShowFullScreenAd();
        }
        
    }
    #endregion

    #region gwallet helper

    /// <summary>
    /// Refreshes an open store screen, found by scene search, when subscription recommendations
    /// change.
    /// </summary>
    private void onGWalletSubscriptionRecommendationsChanged()
    {
        Debug.Log("onGWalletSubscriptionRecommendationsChanged()");
        StoreUIController storeUI = FindObjectOfType(typeof(StoreUIController)) as StoreUIController;

        if (storeUI != null)
        {
            Debug.Log("StoreUIController In UpdateList");
            StartCoroutine(storeUI.UpdateList());
        }
    }

    /// <summary>
    /// Collects the store SKU codes of the recommended items, skipping subscriptions when the store
    /// does not support them. It then queries the store for those codes and refreshes an open store
    /// screen.
    /// </summary>
    private void onGWalletBillingRecommendationsChanged()
    {
        Debug.Log("onGWalletSubscriptionRecommendationsChanged()");
        IList<string> recommendedSkuCodes = new List<string>();
        for (int i = 0; i < GWalletHelper.combined_recommendations.Length; i++)
        {
            if (GWalletHelper.combined_recommendations[i].isSubscription)
            {
                if (Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.IsSubscriptionSupported)
                {
                    recommendedSkuCodes.Add(GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode);
                } 
            }
            else
            {
                recommendedSkuCodes.Add(GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode);
            }
        }
        Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.QueryStoreItems(recommendedSkuCodes);

        StoreUIController storeUI = FindObjectOfType(typeof(StoreUIController)) as StoreUIController;

        if (storeUI != null)
        {
            Debug.Log("StoreUIController In UpdateList");
            StartCoroutine(storeUI.UpdateList());
        }
    }

    private void onGWalletBalanceChanged()
    {
        Debug.Log("[GWH] onGWalletBalanceChanged()");
    }
    #endregion

    #region private vars

    /// <summary>
    /// Extra scenes loaded alongside the combat map; filled in OnStateChanged.
    /// </summary>
    private string[] addScenes;

    private bool _isSinglePlayer;
    private bool _isDungeon;
    private string _selectedStageId;
    private string _selectedTowerId;
    private bool _fromMultiPlayer;
    private bool _gotoInventory;
    private bool _gotoStore;
    private bool _gotoLevelSelect;
    private bool _gotoPvpLobby;
    private bool _gotoPracticeLobby;
    private bool _gotoLobby;
    private bool _gotoGCLobby;
    private bool _gotoTowerSelect;
    private bool _gotoSkill;
    private bool _gotoOption;
    private bool _gotoDragonTitle;
    private bool _gotoPromotionIAP;

    private DeviceInfo _deviceInfo;
    private float _pauseStartTime;

    /// <summary>
    /// Bit mask of equipment types flagged invalid, one bit per EW_EQUIP_TYPE; 0 means every type
    /// is valid.
    /// </summary>
    private int _equipmentDataInValidFlg;
    private bool _isDataValid = true;

    #endregion

    #region first install version
    [HideInInspector]
    public string _firstInstallVersion = "b_2.1.0";
    #endregion

    #region new player gifts
    /// <summary>
    /// Cheat flag that forces the 200 percent coin buff; Awake clears it at startup.
    /// </summary>
    public bool forceDoubleCoin = false;
    #endregion  
}
