/*
 * Provides an in-game debug menu drawn with Unity's immediate-mode GUI, and works only when
 * AppManager._isStageBuild is set, since Update and OnGUI both return at once otherwise. Update
 * does three things: it times a touch held in the top-left corner to open the menu, it samples
 * frame timing for the FPS label, and it closes the menu on Escape. OnGUI redraws every control on
 * each GUI event and shows one of seven panels picked by _cheatPanel. Each Process method both
 * draws its controls and, when its button reports a click, acts, mostly by flipping a static flag
 * or calling a cheat entry point on a game singleton. Opening the menu sets Time.timeScale to zero
 * and closing it restores one. A few flags go to PlayerPrefs in OnDisable and come back in
 * OnEnable.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The public static flags belong to the type, not to one component, so any class can read them and
/// they survive this object being destroyed. The instance fields hold only the values typed into
/// the menu, scroll positions and layout state.
/// </summary>
public class CheatManager : MonoBehaviour
{
    //////////////////////////
    // SECTION   : VARIABLES
    //////////////////////////
#region VARIABLES
    public static bool _useURLTest;
    /// <summary>
    /// When true, PlayerWarrior and PlayerSimple get their equipmentFormPrefab flag set to true as
    /// well; Start and the toggle in ProcessDontUsedSaveToEquipmentPlayer keep the three in step.
    /// </summary>
    public static bool _dontUsedSaveToEquipmentPlayer;
    /// <summary>
    /// Pushed to ParticleManager.DisableAll whenever a manager reference is held, and persisted
    /// through PlayerPrefs by OnEnable and OnDisable.
    /// </summary>
    public static bool _disableParticle;
    public static bool _disableBladeSlide;
    /// <summary>
    /// This flag and the two after it are passed to CombatController cheat methods when toggled; if
    /// no combat controller exists at that moment, only the static value changes.
    /// </summary>
    public static bool _superManHalf;
    public static bool _superMan;
    public static bool _superMan2;
    public static bool _dontReduceEnergy;
    public static bool _disableSpawnEnemy;
    /// <summary>
    /// Tracks whether the console was opened from ProcessOutput, so that the button label can offer
    /// the opposite action.
    /// </summary>
    public static bool _outputIsOpen;
    public static bool _IsOpenFullScreenEffect;
    public static bool _isForceIapFailed;
    public static bool _isForceToCreateRoom;
    public GameObject _profilePrefab;
    /// <summary>
    /// Selects which of the three item parameter slots (0 to 2) receives a name clicked in
    /// ProcessParamType; ProcessParam draws the selected slot in green.
    /// </summary>
    private int _curIndex;
    /// <summary>
    /// Wave index typed into the Wave Id field; it starts at 0 and is handed to
    /// CombatController.CheatNextWaveId.
    /// </summary>
    private int _waveId;
    /// <summary>
    /// Three-state value cycled by ProcessPromotion through 0, -1 and 1; any other value is shown
    /// as "start" and moves to 0 on click.
    /// </summary>
    public static int _forcePromotionState;
    public static bool _isTestLoadingTip;
    /// <summary>
    /// Cached copy of the persisted "_isStageUseTestServer" key; the IsStageUseTestServer getter
    /// refreshes it from PlayerPrefs whenever the key exists.
    /// </summary>
    private static bool _isStageUseTestServer;
    public static int _dailyMissionPointer;
    public static int _mBoxPointer;
    public static bool _EquipMaxValueEnabled;
    /// <summary>
    /// Written only through the CheatMenuVisible setter or by ProcessCheatMenuVisibility via that
    /// setter, so time scale always changes together with visibility.
    /// </summary>
    private bool _cheatsMenuVisible;
    /// <summary>
    /// Seconds the opening touch has been held inside the corner area; it resets to zero when the
    /// menu opens or when no active touch remains.
    /// </summary>
    private float _openCheatsMenuTimer;
    private float _cheatMenuWidth;
    private float _cheatMenuHeight;
    private bool _displayFps;
    /// <summary>
    /// _accum, _frames and _timeleft form the running FPS sample in ProcessFPS: a sum of per-frame
    /// rates, how many frames were added and the time left before the label is refreshed.
    /// </summary>
    private float _accum;
    private int _frames;
    private float _timeleft;
    /// <summary>
    /// Instance of _profilePrefab created in Start and shown or hidden by the Display FPS toggle;
    /// OnDestroy destroys it along with this component.
    /// </summary>
    private GameObject _fpsMemDisplay;
    private float _pvpScore;
    public static int _pvpPowerScore;
    private int _pvpTimeThisRank;
    private int _freeMboxTime;
    private GameManager _gameManager;
    /// <summary>
    /// Static so that SetParticleManager and ClearParticleManager can set it without an instance;
    /// ProcessDisableParticle checks it for null before use.
    /// </summary>
    private static ParticleManager _particleManager;
    /// <summary>
    /// One-pixel texture used as the background of _boxStyle, which in turn paints the FPS box and
    /// the menu backdrop.
    /// </summary>
    private Texture2D _boxTexture;
    private GUIStyle _boxStyle;
    /// <summary>
    /// Index of the visible panel, 0 to 6, chosen by the tab buttons in ProcessCheatPanel; indices
    /// 0 to 5 have their own layout in OnGUI and 6 falls to the enemy list.
    /// </summary>
    private int _cheatPanel;
    /// <summary>
    /// Number used in the next stat log file name and header; it only advances after a file is
    /// written without an exception.
    /// </summary>
    private int fileCounter;
    /// <summary>
    /// These four counters are filled by Stat and WriteMeshLog and shown as labels by
    /// ReportMemUsage.
    /// </summary>
    private int _meshCount;
    private int _textureCount;
    private int _animCount;
    private int _allObjectCount;
    /// <summary>
    /// True while the Stat coroutine runs; ReportMemUsage hides the Stat button meanwhile, so only
    /// one run can be active per component.
    /// </summary>
    private bool _isStatWorking;
    /// <summary>
    /// Parallel arrays: slot i pairs a parameter name with a value, and both are passed whole to
    /// cheatAddItemToInventory.
    /// </summary>
    private string[] _paramType = new string[3];
    private float[] _paramValue = new float[3];
    private string _itemId = string.Empty;
    private string _dropItemId = string.Empty;
    private string _spawnEnemyId = string.Empty;
    private int _frameRate = 30;
    private int _addSeconds = 120;
    private string _gcIDText = "gc id";
    private string _udidText = "udid";
    private string _abTestText = "ab test";
    /// <summary>
    /// Size in GUI pixels of the top-left square that must be held to open the menu, and below it
    /// how many seconds the hold must last.
    /// </summary>
    private float _openCheatMenuAreaWidth = 70f;
    private float _openCheatMenuAreaHeight = 70f;
    private float _openCheatsMenuTime = 1f;
    /// <summary>
    /// Fractions of the screen used for the menu size; with 1 and 0.8 on a 1920x1080 screen the
    /// menu is 1920 wide and 864 high.
    /// </summary>
    private float _cheatMenuWidthPercentage = 1f;
    private float _cheatMenuHeightPercentage = 0.8f;
    private float _cheatMenuBorderX = 10f;
    private float _cheatMenuBorderY = 10f;
    private float _displayWidth = 100f;
    private float _displayHeight = 30f;
    private float _displayBorderY = 30f;
    private float _displayBorderX = 20f;
    /// <summary>
    /// Increments are floats parsed from text fields and cast to int when used, so 1500.7 typed in
    /// adds 1500.
    /// </summary>
    private float _softCurrencyIncrement = 1000f;
    private float _hardCurrencyIncrement = 1000f;
    private float _xpIncrement = 1000f;
    private int _dragonPoint = 1000;
    /// <summary>
    /// Seconds between refreshes of the FPS label.
    /// </summary>
    private float _updateInterval = 0.5f;
    private string _fpsText = string.Empty;
    /// <summary>
    /// Shared by three equipment controls, each drawing its own text field for it, so an edit in
    /// any of them changes the level used by all three.
    /// </summary>
    private int _equipmentLv = 1;
    private int _inventorySize = 50;
    private Vector2 _scrollPositionAllEnemyInfo = Vector2.zero;
    private Vector2 _scrollPosition = Vector2.zero;
    private Vector2 _scrollPositionParam = Vector2.zero;
    private Vector2 _scrollPositionEnemy = Vector2.zero;
    /// <summary>
    /// Mirrors whether the UI camera culling mask was last set to show UI; it changes only when a
    /// camera tagged UICamera was found.
    /// </summary>
    private bool showUI = true;
    /// <summary>
    /// These flags start true when the type is loaded; _stageS3 is then overwritten from
    /// PlayerPrefs in OnEnable, defaulting to 1 (true) when the key is absent.
    /// </summary>
    public static bool _stageS3 = true;
    public static bool _disableHitInfo = true;
    public static bool _isSeachAgain = true;
    public static bool _isPvPUsePowerToSearch = true;
    public static bool _isRandomDailyMission = true;
    public static bool _isRandomMBox = true;
#endregion

    //////////////////////////
    // SECTION   : PROPERTIES
    //////////////////////////
#region PROPERTIES
    public static bool IsStageUseTestServer
    {
        // Reads PlayerPrefs on every access when the key is present, so a value saved by
        // ProcessStageUseTestServer shows up here at once; without the key the cached field is
        // returned unchanged, false by default.
        get
        {
            // HasKey is checked first because GetInt on a missing key returns 0, which would
            // overwrite a value set in memory but not yet saved.
            if (PlayerPrefs.HasKey("_isStageUseTestServer"))
            {
                _isStageUseTestServer = PlayerPrefs.GetInt("_isStageUseTestServer") == 1;
            }
            return _isStageUseTestServer;
        }
    }

    /// <summary>
    /// Write-only; it ties pausing to visibility, so every path that opens or closes the menu
    /// should go through this setter rather than the field.
    /// </summary>
    public bool CheatMenuVisible
    {
        set
        {
            _cheatsMenuVisible = value;
            if (_cheatsMenuVisible)
            {
                // Time scale 0 stops scaled time for the whole game while the menu is up;
                // Time.realtimeSinceStartup is unaffected, which CoQuit relies on.
                Time.timeScale = 0f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }
    }
#endregion

    //////////////////////////
    // SECTION   : FUNCTIONS
    //////////////////////////
#region FUNCTIONS
    void Awake()
    {
        // Loads the persisted test-server choice before any Start or OnGUI reads the field.
        _isStageUseTestServer = IsStageUseTestServer;
    }

    // Use this for initialization
    void Start()
    {
        // GameObject.Find by name only returns active objects; the cached GameManager component is
        // used directly by several cheats, while others go through GameManager.Instance.
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        // The FPS display instance starts hidden and is only activated by the Display FPS toggle.
        _fpsMemDisplay = (GameObject)Instantiate(_profilePrefab);
        _fpsMemDisplay.SetActive(false);

        _boxTexture = new Texture2D(1, 1);
        // Red at half intensity with alpha 0.5, giving a translucent dark red background behind
        // the menu.
        Color boxColor = new Color(0.5f, 0, 0, 0.5f);
        _boxTexture.SetPixel(0, 0, boxColor);
        // Apply uploads the SetPixel change to the GPU; without it the texture would not show the
        // set colour.
        _boxTexture.Apply();

        // Gives each of the three parameter slots empty text so ProcessParam's text fields start
        // blank.
        for (int i = 0; i < 3; ++i)
        {
            _paramType[i] = string.Empty;
        }
        // Pushes the flag restored in OnEnable to both player classes; OnEnable runs before Start
        // on an active object, so the persisted value is what arrives here.
        PlayerWarrior.equipmentFormPrefab = _dontUsedSaveToEquipmentPlayer;
        PlayerSimple.equipmentFormPrefab = _dontUsedSaveToEquipmentPlayer;
    }

    /// <summary>
    /// The display object was created with Instantiate and is not a child of this object, so it is
    /// destroyed explicitly here.
    /// </summary>
    void OnDestroy()
    {
        if(_fpsMemDisplay != null)
        {
            Destroy(_fpsMemDisplay);
        }
    }

    /// <summary>
    /// Static so it can be called without a reference to this component; it finds the manager by
    /// object name and applies the current particle flag to it.
    /// </summary>
    public static void SetParticleManager()
    {
        _particleManager = GameObject.Find("ParticleManager").GetComponent<ParticleManager>();
        _particleManager.DisableAll = _disableParticle;
    }

    /// <summary>
    /// Drops the static reference so ProcessDisableParticle stops writing to a manager that may no
    /// longer exist.
    /// </summary>
    public static void ClearParticleManager()
    {
        _particleManager = null;
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so the first three flags default to false,
    /// while _stageS3 passes 1 as its default and so defaults to true.
    /// </summary>
    void OnEnable()
    {
        _dontUsedSaveToEquipmentPlayer = PlayerPrefs.GetInt("_dontUsedSaveToEquipmentPlayer") == 1;
        _disableParticle = PlayerPrefs.GetInt("_disableParticle") == 1;
        _disableBladeSlide =  PlayerPrefs.GetInt("_disableBladeSlide") == 1;
        _stageS3 = PlayerPrefs.GetInt("_stageS3", 1) == 1;
    }

    /// <summary>
    /// Saves the same flags plus the test-server choice; PlayerPrefs normally writes to disk on
    /// application quit, so values set here in memory are kept through a normal shutdown.
    /// </summary>
    void OnDisable()
    {
        PlayerPrefs.SetInt("_dontUsedSaveToEquipmentPlayer", _dontUsedSaveToEquipmentPlayer ? 1 : 0);
        PlayerPrefs.SetInt("_disableParticle", _disableParticle ? 1 : 0);
        PlayerPrefs.SetInt("_disableBladeSlide", _disableBladeSlide ? 1 : 0);
        PlayerPrefs.SetInt("_stageS3", _stageS3 ? 1 : 0);
        PlayerPrefs.SetInt("_isStageUseTestServer", _isStageUseTestServer ? 1 : 0);
    }

    /// <summary>
    /// Unity calls OnGUI once or more per frame, once for each GUI event such as layout and
    /// repaint, and GUILayout requires the same controls in the same order for each call within a
    /// frame.
    /// </summary>
    void OnGUI()
    {
        if(!AppManager._isStageBuild)
        {
            return;
        }

        // The style is built lazily because GUI.skin may only be used inside OnGUI; it is created
        // once and then reused.
        if(_boxStyle == null)
        {
            _boxStyle = new GUIStyle(GUI.skin.box);

            _boxStyle.normal.background = _boxTexture;
        }

        if(_displayFps)
        {
            // The group is anchored at the top-right: on a 1920-wide screen x is 1920 - 100 - 20 =
            // 1800 and y is 30, giving a 100 by 30 box.
            GUI.BeginGroup(new Rect(Screen.width - _displayWidth - _displayBorderX, _displayBorderY, _displayWidth, _displayHeight));
            GUILayout.BeginArea(new Rect(0, 0, _displayWidth, _displayHeight));
            GUI.Box(new Rect(0, 0, _displayWidth, _displayHeight), string.Empty, _boxStyle);

            // GetStyle returns the skin's own Label style, not a copy, so setting alignment here
            // also centres other labels drawn with that skin afterwards.
            GUIStyle textStyle = GUI.skin.GetStyle("Label");
            textStyle.alignment = TextAnchor.MiddleCenter;
            GUILayout.Label(_fpsText, textStyle, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) });

            GUILayout.EndArea();
            GUI.EndGroup();
        }

        if (_cheatsMenuVisible)
        {
            // Recomputed every call so the menu follows the screen size after a rotation or
            // resize.
            _cheatMenuWidth = Screen.width * _cheatMenuWidthPercentage;
            _cheatMenuHeight = Screen.height * _cheatMenuHeightPercentage;

            // Centred horizontally and flush with the bottom edge; for 1920x1080 the group starts
            // at x = 960 - 960 = 0 and y = 1080 - 864 = 216.
            GUI.BeginGroup(new Rect((Screen.width / 2) - (_cheatMenuWidth / 2), Screen.height - _cheatMenuHeight, _cheatMenuWidth, _cheatMenuHeight));
            GUI.Box(new Rect(0, 0, _cheatMenuWidth, _cheatMenuHeight), string.Empty, _boxStyle);

            // The layout area is inset by the border on every side, so on that screen it covers
            // 1900 by 844 inside the box.
            GUILayout.BeginArea(new Rect(_cheatMenuBorderX, _cheatMenuBorderY, _cheatMenuWidth - (_cheatMenuBorderX * 2),
                    _cheatMenuHeight - (_cheatMenuBorderY * 2)));

            GUIStyle textStyle = GUI.skin.GetStyle("Label");
            textStyle.alignment = TextAnchor.MiddleCenter;

            // The tab row and the Close button always come first, so the menu can be closed or
            // switched from any panel.
            GUILayout.BeginHorizontal();
            ProcessCheatPanel();
            ProcessCloseCheatMenu();
            GUILayout.EndHorizontal();

            // Each panel is a stack of horizontal rows; a Process method adds its controls to
            // whatever row is open when it is called, so moving a call moves its button.
            if (_cheatPanel == 0)
            {
                GUILayout.BeginHorizontal();
                ProcessDisplayFps();
                ProcessResetDataValidation();
                ProcessChangeNetworkStateSyncType();
                ProcessChangeNetworkDebugInfo();
                ProcessTargetFrameRate();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                ProcessAirPlayDebug();
                ProcessSoftCurrency();
                ProcessHardCurrency();
                ProcessXp();
                ProcessDragonPoint();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                ProcessStageUseTestServer();
                ProcessSuperManHalf();
                ProcessSuperMan();
                ProcessSuperMan2();
                ProcessReducePlayerHp();
                ProcessGameObjectPool();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                ProcessForceIapFail();
                ProcessResetJBValidtion();
                ProcessNewGame();
                ProcessGameRestart();
                ProcessPlayerDead();
                ProcessMissionComplete();
                GUILayout.EndHorizontal();
            }
            else if (_cheatPanel == 1)
            {
                GUILayout.BeginHorizontal();
                ProcessS3Server();
                ProcessResetBossRush();
                ProcessDontUsedSaveToEquipmentPlayer();
                ProcessDisableParticle();
                ProcessDisableBladeSlide();
                ProcessUICamera();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                ProcessPromotion();
                ProcessTestTip();
                ProcessShowHitInfo();
                ProcessOutput();
                ProcessDontReduceEnergy();
                ProcessCrash();
                ProcessShowFullScreenEffect();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                ProcessDisableSpawnEnemy();
                ProcessAddSeconds();
                ProcessChangeWaveId();
                ProcessTutorial();
                ProcessUnlockAll();
                GUILayout.EndHorizontal();
            }
            else if (_cheatPanel == 2)
            {
                // The add-item controls sit beside a vertical column of the three parameter slots,
                // above the item list and the list of hit parameter names.
                GUILayout.BeginHorizontal();
                ProcessAddItemToInventory();
                GUILayout.BeginVertical();
                ProcessParam();
                GUILayout.EndVertical();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                // Panels 2 and 3 both show the item list; clicking an entry fills the add-item
                // field and the drop-item field at the same time.
                ProcessItemNameList();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                ProcessParamType();
                GUILayout.EndHorizontal();
            }
            else if(_cheatPanel == 3)
            {
                GUILayout.BeginHorizontal();
                ProcessShowGCID();
                ProcessShowUDID();
                ProcessShowABTest();
                ProcessSwitchURL();
                ProcessDropItem();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                ProcessChangeInventorySize();
                ProcessAddEquipmentsToInventoryByLevel();
                ProcessRemoveEquipmentsFromInventoryByLevel();
                ProcessForgeEquipmentsByLevel();
                ProcessEquipmentsDataValidate();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                // The same scroll position field serves both panels, so the list keeps its scroll
                // offset when switching between panels 2 and 3.
                ProcessItemNameList();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                ProcessResetDailyQuest();
                ProcessDailyQuestRandom();
                ProcessFinishDailyQuest();
                ProcessMBoxRandom();
                ProcessClearServer();
                ProcessCheatCreateRoom();
                ProcessCheatUnityVersion();
                GUILayout.EndHorizontal();
            }
            else if (_cheatPanel == 4)
            {
                GUILayout.BeginHorizontal();
                ProcessSpawnOneEnemy();
                ProcessKillOneEnemy();
                ReportMemUsage();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                ProcessEnemyType();
                GUILayout.EndHorizontal();
            }
            else if(_cheatPanel == 5)
            {
                GUILayout.BeginHorizontal();
                ProcessRestAchievements();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                ProcessFinishQuest();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                ProcessPvPSearchRoom();
                ProcessPvPScore();
                ProcessPvPPowerScore();
                ProcessPvPTimeThisRank();
                ProcessFreeMboxTime();
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                ProcessPvPUsePowerScore();
                ProcessPvPForceCreateRoom();
                GUILayout.EndHorizontal();
            }
            else
            {
                // Reached for _cheatPanel 6, the last tab ProcessCheatPanel draws.
                GUILayout.BeginVertical();
                ProcessAllEnemyInfo();
                GUILayout.EndVertical();
            }

            GUILayout.EndArea();
            GUI.EndGroup();
        }
    }

    /// <summary>
    /// Lists every enemy held by CombatController with name, position, hit points and state; the
    /// buttons only display text and do nothing when clicked.
    /// </summary>
    private void ProcessAllEnemyInfo()
    {
        _scrollPositionAllEnemyInfo = GUILayout.BeginScrollView(_scrollPositionAllEnemyInfo, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandWidth(true) });
        GUILayout.BeginVertical();

        if (CombatController.Instance != null)
        {
            foreach (ActionController enemy in CombatController.Instance.Enemys)
            {
                GameObject enemyGo = enemy.gameObject;
                // CurrentState is cast to EW_STATE_LIST so the label shows the enum name rather
                // than the raw number.
                EW_STATE_LIST enemyState = (EW_STATE_LIST)enemy.CurrentState;
                string info = enemyGo.name + ":" + enemyGo.transform.position.ToString() + " (hp:" + enemy.HitPoint.ToString() + ") (" + enemyState.ToString() + ")";
                if (GUILayout.Button(info, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.MinHeight(80) }))
                {
                }
            }
        }
        else
        {
            // With no combat running there is nothing to list, so the menu falls back to the first
            // panel on the next draw.
            _cheatPanel = 0;
        }

        GUILayout.EndVertical();
        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Builds one button per item in the GameManager item database, laid out horizontally inside a
    /// scroll view.
    /// </summary>
    private void ProcessItemNameList()
    {
        _scrollPosition = GUILayout.BeginScrollView(_scrollPosition, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandWidth(true) });
        GUILayout.BeginHorizontal();
        foreach (ItemData item in _gameManager.ItemDatabase)
        {
            if (GUILayout.Button(item._nameId, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.MinHeight(80) }))
            {
                // Both ids are set so the same pick can be used for Add Item To Inventory and for
                // Drop Item.
                _itemId = item._nameId;
                _dropItemId = item._nameId;
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.EndScrollView();
    }

    private void ProcessResetDailyQuest()
    {
        if (GUILayout.Button("Reset Daily Quest", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            // Zero ticks is the earliest DateTime value, and it is written into the profile before
            // MissionManager's reset is called.
            GameManager.Instance.PlayerProfile.LastDailyMissionRefreshTime = new DateTime(0);

            MissionManager.Instance.cheatReset();
        }
    }

    private void ProcessClearServer()
    {
        if (GUILayout.Button("clear rank", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            HttpManager.Instance.cheatClearServer();
        }
    }

    private void ProcessCheatCreateRoom()
    {
        if (GUILayout.Button("creat room", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            NetworkManager.Instance.LaunchServer();
        }
    }

    private void ProcessCheatUnityVersion()
    {
        if (GUILayout.Button("unityVersion", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            // Writes a fixed version value, removes the isServerOnLine key and saves immediately
            // rather than waiting for shutdown.
            PlayerPrefs.SetInt("unity_version", 3);
            PlayerPrefs.DeleteKey("isServerOnLine");
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Same pattern as most toggles below: the label shows the current value and a click stores the
    /// opposite one.
    /// </summary>
    private void ProcessMBoxRandom()
    {
        if (_isRandomMBox)
        {
            if (GUILayout.Button("Random MBox:ture", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _isRandomMBox = false;
            }
        }
        else
        {
            if (GUILayout.Button("Random MBox:false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _isRandomMBox = true;
            }
        }
    }

    private void ProcessDailyQuestRandom()
    {
        if (_isRandomDailyMission)
        {
            if (GUILayout.Button("Random Daily Quest:ture", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _isRandomDailyMission = false;
            }
        }
        else
        {
            if (GUILayout.Button("Random Daily Quest:false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _isRandomDailyMission = true;
            }
        }
    }

    private void ProcessFinishDailyQuest()
    {
        if (GUILayout.Button("Finish Daily Quest", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            MissionManager.Instance.cheatFinishDailyQuest();
        }
    }
    
    /// <summary>
    /// Offers enum values 0 to 38 of EW_HIT_PARAMS by name; a click copies the name into the
    /// parameter slot selected by _curIndex.
    /// </summary>
    private void ProcessParamType()
    {
        _scrollPositionParam = GUILayout.BeginScrollView(_scrollPositionParam, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandWidth(true) });
        GUILayout.BeginHorizontal();
        for (int i = 0; i < 39; ++i)
        {
            // Casting an int that has no named member makes ToString return the number as text, so
            // the button label would then be a number.
            string name = ((EW_HIT_PARAMS)i).ToString();
            if (GUILayout.Button(name, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.MinHeight(60) }))
            {
                _paramType[_curIndex] = name;
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Draws an Add Item button calling the same inventory cheat as ProcessAddItemToInventory, but
    /// shows the id as a read-only label instead of an editable field.
    /// </summary>
    private void ProcessAddItem()
    {
        if (GUILayout.Button("Add Item", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            _gameManager.cheatAddItemToInventory(_itemId, _paramType, _paramValue);
        }
        GUILayout.Label(_itemId, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) });
    }

    /// <summary>
    /// The button is drawn before the text field, so a click uses the id held before this frame's
    /// edit; the edit applies from the next call.
    /// </summary>
    private void ProcessAddItemToInventory()
    {
        if (GUILayout.Button("Add Item To Inventory", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            _gameManager.cheatAddItemToInventory(_itemId, _paramType, _paramValue);
        }
        _itemId = GUILayout.TextField(_itemId, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) });
    }

    /// <summary>
    /// Walks the whole item database and, for weapons and armour whose level equals _equipmentLv,
    /// collects a new item through LootObject as if it were loot.
    /// </summary>
    private void ProcessAddEquipmentsToInventoryByLevel()
    {
        if (GUILayout.Button("Get Equipments(Lv)", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            // The static flag is raised only for the length of this loop, so code that reads
            // _EquipMaxValueEnabled sees true only for items collected here.
            _EquipMaxValueEnabled = true;
            foreach (ItemData itemData in GameManager.Instance.ItemDatabase)
            {
				ItemData.ItemType itemType = ItemData.GetItemType(itemData);
                // A fresh ItemInfo is created for every database entry before the type and level
                // checks.
                ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                if (itemType == ItemData.ItemType.Armor ||
                    itemType == ItemData.ItemType.Weapon)
                {
                    if (itemData._level == _equipmentLv)
                    {
						if(itemType == ItemData.ItemType.Weapon)
						{
							LootObject.OnCollectWeapon(itemData, itemInfo);
						}
						else
						{
							LootObject.OnCollectArmor(itemData, itemInfo);
						}
                    }
                }
            }
            // Lowered again before the method returns, unless a collect call throws, in which case
            // it stays true.
            _EquipMaxValueEnabled = false;
        }
        // int.TryParse sets the out value to 0 when parsing fails, so clearing the field or typing
        // letters sets the level to 0.
        int.TryParse(GUILayout.TextField(_equipmentLv.ToString(),new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _equipmentLv);
    }

    private void ProcessChangeInventorySize()
    {
        if (GUILayout.Button("Bag Size", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            // The size is written to both the game constants and the profile so the two agree.
            GameManager.Instance.LateGameConst.InventorySize = _inventorySize;
            GameManager.Instance.PlayerProfile.BagSize = _inventorySize;
        }
        int.TryParse(GUILayout.TextField(_inventorySize.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _inventorySize);
    }

    private void ProcessRemoveEquipmentsFromInventoryByLevel()
    {
        if (GUILayout.Button("Remove Equipments(Lv)", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            GameManager.Instance.PlayerProfile.PlayerInventory.RemoveEquipmentsByLevel(_equipmentLv);
        }
        int.TryParse(GUILayout.TextField(_equipmentLv.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _equipmentLv);
    }

    private void ProcessForgeEquipmentsByLevel()
    {
        if (GUILayout.Button("Forge Equipments(Lv)", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            // The same temporary max-value window as in the equipment grant, here around the
            // upgrade call.
            _EquipMaxValueEnabled = true;
            GameManager.Instance.PlayerProfile.PlayerInventory.UpgradeEquipmentsByLevel(_equipmentLv);
            _EquipMaxValueEnabled = false;
        }
        int.TryParse(GUILayout.TextField(_equipmentLv.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _equipmentLv);
    }

    private void ProcessEquipmentsDataValidate()
    {
        if (GUILayout.Button("Equipments Data Validate", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            // The console is opened and switched to data-validation output only if it is not
            // already active; an already open console keeps its current output type.
            if(!ConsoleManager.Instance.IsActive)
            {
                ConsoleManager.Instance.OpenConsole();
                ConsoleManager.Instance.ActiveOutput = EW_OUTPUT_TYPE.DATA_VALIDATION;
            }
            GameManager.Instance.PlayerProfile.PlayerInventory.CheckAllEquipmentDataValid();
        }
    }

    /// <summary>
    /// Draws three rows, one per parameter slot, each with a selector button, a name field and a
    /// value field.
    /// </summary>
    private void ProcessParam()
    {
        for (int i = 0; i < 3; ++i)
        {
            GUILayout.BeginHorizontal();

            // GUI.color tints every control drawn after it, so it is set before the selector and
            // reset to white at the end of each row to keep the tint on the selected row only.
            if (i == _curIndex)
            {
                GUI.color = Color.green;
            }

            if (GUILayout.Button("p" + (i + 1), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.MaxHeight(40) }))
            {
                _curIndex = i;
            }

            _paramType[i] = GUILayout.TextField(_paramType[i], new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.MaxHeight(40) });

            GUILayout.Label("value:");
            // A value that fails to parse becomes 0, so a half-typed entry such as "-" reads back
            // as 0 on the next frame.
            float.TryParse(GUILayout.TextField(_paramValue[i].ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.MaxHeight(40) }), out _paramValue[i]);
            GUILayout.EndHorizontal();
            GUI.color = Color.white;
        }
    }

    /// <summary>
    /// The button text starts as a placeholder and is replaced by the value fetched on the first
    /// click, so the button then shows the id itself.
    /// </summary>
    private void ProcessShowGCID()
    {
        if (GUILayout.Button(_gcIDText, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            _gcIDText = HttpManager.Instance.GCID;
        }
    }

    private void ProcessShowABTest()
    {
        if (GUILayout.Button(_abTestText, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            // Shows the character at position groupID in the group table, followed by the index;
            // without a saved table a fixed ten-character string is used, and without a groupID
            // key the label becomes "none".
            if (PlayerPrefs.HasKey("groupID"))
            {
                string AB_Group = "AAAAAAAAAA";
                if (PlayerPrefs.HasKey("groupTable"))
                {
                    AB_Group = PlayerPrefs.GetString("groupTable");
                }
                _abTestText = AB_Group[PlayerPrefs.GetInt("groupID")] + " " + PlayerPrefs.GetInt("groupID");
            }
            else
            {
                _abTestText = "none";
            }
        }
    }

    /// <summary>
    /// Flips the static _useURLTest and rebuilds the label from it on the next draw.
    /// </summary>
    private void ProcessSwitchURL()
    {
        if (GUILayout.Button("url test:" + (_useURLTest ? "yes" : "no"), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            _useURLTest = !_useURLTest;
        }
    }

    private void ProcessShowUDID()
    {
        if (GUILayout.Button(_udidText, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            _udidText = GameManager.Instance.PlayerProfile.OpenUDID;
        }
    }

    /// <summary>
    /// The drop only happens while a CombatController exists; the id can be typed or picked from
    /// the item list.
    /// </summary>
    private void ProcessDropItem()
    {
        if (GUILayout.Button("Drop Item", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            if (CombatController.Instance != null)
            {
                CombatController.Instance.CheatDropItem(_dropItemId);
            }
        }
        _dropItemId = GUILayout.TextField(_dropItemId, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) });
    }

    private void ProcessTargetFrameRate()
    {
        if (GUILayout.Button("Target Frame Rate", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            // Application.targetFrameRate takes effect from the next frame; with the default field
            // value of 30 the game is asked to run at 30 frames per second.
            Application.targetFrameRate = _frameRate;
        }
        int.TryParse(GUILayout.TextField(_frameRate.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _frameRate);
    }

    /// <summary>
    /// The button sends the seconds typed in the field to the combat controller; the field starts
    /// at 120.
    /// </summary>
    private void ProcessAddSeconds()
    {
        if (GUILayout.Button("Add Seconds", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            if (CombatController.Instance != null)
            {
                CombatController.Instance.CheatAddSeconds(_addSeconds);
            }
        }
        int.TryParse(GUILayout.TextField(_addSeconds.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _addSeconds);
    }

    /// <summary>
    /// After asking for the chosen wave the menu closes and UIManager input is unblocked, so play
    /// resumes at normal time scale.
    /// </summary>
    private void ProcessChangeWaveId()
    {
        if (GUILayout.Button("Wave Id", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            if (CombatController.Instance != null)
            {
                CombatController.Instance.CheatNextWaveId(_waveId);
            }

            CheatMenuVisible = false;
            // GameObject.Find runs twice on success: once to test for null and again to fetch the
            // component.
            if (GameObject.Find("UIManager") != null)
                GameObject.Find("UIManager").GetComponent<UIManager>().blockInput = false;
        }
        int.TryParse(GUILayout.TextField(_waveId.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _waveId);
    }

    private void ProcessSpawnOneEnemy()
    {
        if (GUILayout.Button("Spawn One Enemy", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            if (CombatController.Instance != null)
            {
                CombatController.Instance.CheatSpawnOneEnemy(_spawnEnemyId);
            }
        }
        _spawnEnemyId = GUILayout.TextField(_spawnEnemyId, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) });
    }

    /// <summary>
    /// Shows one button per Enemy in CombatController's enemy list; a click copies its Id into the
    /// spawn field used by ProcessSpawnOneEnemy.
    /// </summary>
    private void ProcessEnemyType()
    {
        _scrollPositionEnemy = GUILayout.BeginScrollView(_scrollPositionEnemy, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandWidth(true) });
        GUILayout.BeginHorizontal();
        if (CombatController.Instance != null)
        {
            foreach (Enemy enemy in CombatController.Instance._enemyList._allEnemys)
            {
                if (GUILayout.Button(enemy.Id, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.MaxHeight(200) }))
                {
                    _spawnEnemyId = enemy.Id;
                }
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.EndScrollView();
    }

    private void ProcessKillOneEnemy()
    {
        if (GUILayout.Button("Kill One Enemy", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            if (CombatController.Instance != null)
            {
                CombatController.Instance.CheatKillOneEnemy();
            }
        }
    }

    /// <summary>
    /// The amount is credited through GWalletHelper and also added to the player profile, both
    /// truncated to int.
    /// </summary>
    private void ProcessSoftCurrency()
    {
        if (GUILayout.Button("Soft Currency", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            GWalletHelper.AddSoftCurrency((int)_softCurrencyIncrement, "CREDIT_SC", "Cheats");
            _gameManager.PlayerProfile.AddSoftCurrency((int)_softCurrencyIncrement);
        }
        float.TryParse(GUILayout.TextField(_softCurrencyIncrement.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _softCurrencyIncrement);
    }

    /// <summary>
    /// The hard currency is credited only through GWalletHelper and the profile is not touched
    /// directly, unlike ProcessSoftCurrency.
    /// </summary>
    private void ProcessHardCurrency()
    {
        if (GUILayout.Button("Hard Currency", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            GWalletHelper.AddCurrency((int)_hardCurrencyIncrement, "CREDIT_IN_GAME_AWARD", "Cheats");
        }
        float.TryParse(GUILayout.TextField(_hardCurrencyIncrement.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _hardCurrencyIncrement);
    }

    private void ProcessXp()
    {
        if (GUILayout.Button("Xp", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            _gameManager.PlayerProfile.AddXP((int)_xpIncrement);
        }
        float.TryParse(GUILayout.TextField(_xpIncrement.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _xpIncrement);
    }

    /// <summary>
    /// Sets the profile's dragon points to the typed value rather than adding it.
    /// </summary>
    private void ProcessDragonPoint()
    {
        if (GUILayout.Button("Dragon Point", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            _gameManager.PlayerProfile.DragonPoint = _dragonPoint;
        }
        int.TryParse(GUILayout.TextField(_dragonPoint.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _dragonPoint);
    }

    /// <summary>
    /// Draws seven tab buttons labelled "cheat 1" to "cheat 7"; the button for the current panel is
    /// tinted green.
    /// </summary>
    private void ProcessCheatPanel()
    {
        for (int i = 0; i < 7; ++i)
        {
            if (_cheatPanel == i)
            {
                GUI.color = Color.green;
            }

            if (GUILayout.Button("cheat " + (i + 1), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.MinHeight(70) }))
            {
                _cheatPanel = i;
            }
            // The tint is reset after each button so only the selected tab stays green.
            GUI.color = Color.white;
        }
    }

    /// <summary>
    /// Keeps the FPS text in OnGUI and the profile display object visible or hidden together.
    /// </summary>
    private void ProcessDisplayFps()
    {
        if (_displayFps)
        {
            if (GUILayout.Button("Display FPS:   ON", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _fpsMemDisplay.SetActive(false);
                _displayFps = false;
            }
        }
        else
        {
            if (GUILayout.Button("Display FPS: OFF", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _fpsMemDisplay.SetActive(true);
                _displayFps = true;
            }
        }
    }

    private void ProcessAirPlayDebug()
    {
        // With no AirPlayManager the control is not drawn at all, so the row has one fewer button.
        if (AirPlayManager.Instance == null) return;

        if (!AirPlayManager.Instance.IsDebugEnabled)
        {
            if (GUILayout.Button("AP DEBUG:OFF", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                AirPlayManager.Instance.IsDebugEnabled = true;
            }
        }
        else
        {
            if (GUILayout.Button("AP DEBUG:ON", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                AirPlayManager.Instance.IsDebugEnabled = false;
            }
        }
    }

    /// <summary>
    /// Forces the profile's IsDataValid flag back to true.
    /// </summary>
    private void ProcessResetDataValidation()
    {
        if (GUILayout.Button("Reset Data Validation", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            GameManager.Instance.PlayerProfile.IsDataValid = true;
        }
    }

    private void ProcessResetJBValidtion()
    {
        if (GUILayout.Button("Reset JB Validation", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            GameManager.Instance.PlayerProfile.IsValid = true;
        }
    }

    /// <summary>
    /// Reads NetworkManager.Instance without a null check, so this control needs that singleton to
    /// exist whenever panel 0 is drawn.
    /// </summary>
    private void ProcessChangeNetworkStateSyncType()
    {
        if (!NetworkManager.Instance.IsPhotonEnabled)
        {
            if (GUILayout.Button("Network Sync Type: Unity P2P", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                NetworkManager.Instance.IsPhotonEnabled = true;
            }
        }
        else
        {
            if(GUILayout.Button("PhotonNetwork Sync Type: Photon", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                NetworkManager.Instance.IsPhotonEnabled = false;
            }
        }
    }

    /// <summary>
    /// Sets NetworkManager's debug flag and the static StatisticsButton on PhotonStatsTracker115 to
    /// the same value.
    /// </summary>
    private void ProcessChangeNetworkDebugInfo()
    {
        if(NetworkManager.Instance._isShowDebugInfo)
        {
            if (GUILayout.Button("Network Debug Info: On", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                NetworkManager.Instance._isShowDebugInfo = false;
                PhotonStatsTracker115.StatisticsButton = false;
            }            
        }
        else
        {
            if (GUILayout.Button("Network Debug Info: Off", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                NetworkManager.Instance._isShowDebugInfo = true;
                PhotonStatsTracker115.StatisticsButton = true;
            }
        }
    }

    /// <summary>
    /// Keeps the static flag, both player classes and the EquipCheat UI in agreement; the
    /// EquipCheat panel is shown only when prefab equipment data is in use.
    /// </summary>
    private void ProcessDontUsedSaveToEquipmentPlayer()
    {
        if (_dontUsedSaveToEquipmentPlayer)
        {
            if (GUILayout.Button("Equipment data from prefab:   true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _dontUsedSaveToEquipmentPlayer = false;
                PlayerWarrior.equipmentFormPrefab = false;
                PlayerSimple.equipmentFormPrefab = false;
                if(EquipCheat.Instance != null)
                {
                    EquipCheat.Instance.ActiveCheatUI(false);
                }
            }
        }
        else
        {
            if (GUILayout.Button("Equipment data from prefab: false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _dontUsedSaveToEquipmentPlayer = true;
                PlayerWarrior.equipmentFormPrefab = true;
                PlayerSimple.equipmentFormPrefab = true;
                if (EquipCheat.Instance != null)
                {
                    EquipCheat.Instance.ActiveCheatUI(true);
                }
            }
        }
    }

    private void ProcessDisableParticle()
    {
        if (_disableParticle)
        {
            if (GUILayout.Button("Disable Particle:   true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _disableParticle = false;
                // The static reference is null until SetParticleManager stores a manager and again
                // after ClearParticleManager; a later SetParticleManager applies the flag.
                if (_particleManager != null)
                    _particleManager.DisableAll = _disableParticle;
            }
        }
        else
        {
            if (GUILayout.Button("Disable Particle: false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _disableParticle = true;
                if (_particleManager != null)
                    _particleManager.DisableAll = _disableParticle;
            }
        }
    }

    /// <summary>
    /// Persists the choice at once with SetInt, but without calling Save, so it reaches disk
    /// through the usual PlayerPrefs write.
    /// </summary>
    private void ProcessS3Server()
    {
        if (_stageS3)
        {
            if (GUILayout.Button("stage s3", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _stageS3 = false;
                PlayerPrefs.SetInt("_stageS3", _stageS3 ? 1 : 0);
            }
        }
        else
        {
            if (GUILayout.Button("local s3", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _stageS3 = true;
                PlayerPrefs.SetInt("_stageS3", _stageS3 ? 1 : 0);
            }
        }
    }

    private void ProcessResetBossRush()
    {
        if (GUILayout.Button("reset boss rush", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            GameManager.Instance.PlayerProfile.LastBossRushRefreshTime = new DateTime(0);
        }
    }

    /// <summary>
    /// The static BladeSlide.isEffectOn is always the opposite of _disableBladeSlide after a click.
    /// </summary>
    private void ProcessDisableBladeSlide()
    {
        if (_disableBladeSlide)
        {
            if (GUILayout.Button("Disable BladeSlide:   true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _disableBladeSlide = false;
                BladeSlide.isEffectOn = true;
            }
        }
        else
        {
            if (GUILayout.Button("Disable BladeSlide: false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _disableBladeSlide = true;
                BladeSlide.isEffectOn = false;
            }
        }
    }

    /// <summary>
    /// Unlike the S3 toggle, this one calls PlayerPrefs.Save so the choice is written to disk at
    /// once; the IsStageUseTestServer getter then returns it.
    /// </summary>
    private void ProcessStageUseTestServer()
    {
        if (_isStageUseTestServer)
        {
            if (GUILayout.Button("Use TestServer: true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _isStageUseTestServer = false;
                PlayerPrefs.SetInt("_isStageUseTestServer", 0);
                PlayerPrefs.Save();
            }
        }
        else
        {
            if (GUILayout.Button("Use TestServer: false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _isStageUseTestServer = true;
                PlayerPrefs.SetInt("_isStageUseTestServer", 1);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Only flips the static _isForceIapFailed; nothing else is called here.
    /// </summary>
    private void ProcessForceIapFail()
    {
        if (_isForceIapFailed)
        {
            if (GUILayout.Button("Force Iap Fail:true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _isForceIapFailed = false;
            }
        }
        else
        {
            if (GUILayout.Button("Force Iap Fail:false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _isForceIapFailed = true;
            }
        }
    }

    private void ProcessSuperManHalf()
    {
        if (_superManHalf)
        {
            if (GUILayout.Button("Super Namekian: true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _superManHalf = false;
                if (CombatController.Instance != null)
                {
                    CombatController.Instance.CheatSuperManHalf(_superManHalf);
                }
            }
        }
        else
        {
            if (GUILayout.Button("Super Namekian: false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _superManHalf = true;
                if (CombatController.Instance != null)
                {
                    CombatController.Instance.CheatSuperManHalf(_superManHalf);
                }
            }
        }
    }

    private void ProcessSuperMan()
    {
        if (_superMan)
        {
            if (GUILayout.Button("Super SAIYAJIN: true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _superMan = false;
                if (CombatController.Instance != null)
                {
                    CombatController.Instance.CheatSuperMan(_superMan);
                }
            }
        }
        else
        {
            if (GUILayout.Button("Super SAIYAJIN: false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _superMan = true;
                if (CombatController.Instance != null)
                {
                    CombatController.Instance.CheatSuperMan(_superMan);
                }
            }
        }
    }

    private void ProcessSuperMan2()
    {
        if (_superMan2)
        {
            if (GUILayout.Button("Super SAIYAJIN2: true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _superMan2 = false;
                if (CombatController.Instance != null)
                {
                    CombatController.Instance.CheatSuperMan2(_superMan2);
                }
            }
        }
        else
        {
            if (GUILayout.Button("Super SAIYAJIN2: false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _superMan2 = true;
                if (CombatController.Instance != null)
                {
                    CombatController.Instance.CheatSuperMan2(_superMan2);
                }
            }
        }
    }

    /// <summary>
    /// Sets CombatController.DisableSpawnEnemy when combat is running; otherwise only the static
    /// flag changes.
    /// </summary>
    private void ProcessDisableSpawnEnemy()
    {
        if (_disableSpawnEnemy)
        {
            if (GUILayout.Button("Disable Spawn Enemy:   true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _disableSpawnEnemy = false;
                if (CombatController.Instance != null)
                {
                    CombatController.Instance.DisableSpawnEnemy = _disableSpawnEnemy;
                }
            }
        }
        else
        {
            if (GUILayout.Button("Disable Spawn Enemy: false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _disableSpawnEnemy = true;
                if (CombatController.Instance != null)
                {
                    CombatController.Instance.DisableSpawnEnemy = _disableSpawnEnemy;
                }
            }
        }
    }

    private void ProcessDontReduceEnergy()
    {
        if (_dontReduceEnergy)
        {
            if (GUILayout.Button("Dont Reduce Energy:   true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _dontReduceEnergy = false;
                if (CombatController.Instance != null)
                {
                    CombatController.Instance.CheatDontReduceEnergy(_dontReduceEnergy);
                }
            }
        }
        else
        {
            if (GUILayout.Button("Dont Reduce Energy: false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _dontReduceEnergy = true;
                if (CombatController.Instance != null)
                {
                    CombatController.Instance.CheatDontReduceEnergy(_dontReduceEnergy);
                }
            }
        }
    }

    /// <summary>
    /// Starts a new game, enables saving, saves immediately and then quits half a second later.
    /// </summary>
    private void ProcessNewGame()
    {
        if (GUILayout.Button("Load New Game & Quit", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            // DontSave is cleared before SaveImmediately so the save is not skipped.
            _gameManager.NewGame();
            GameManager.Instance.DontSave = false;
            _gameManager.SaveImmediately();
            StartCoroutine(CoQuit());
        }
    }

    /// <summary>
    /// Waits on real time because the open menu has set Time.timeScale to 0, which would stall any
    /// wait measured in scaled time.
    /// </summary>
    private IEnumerator CoQuit()
    {
        // Polls one frame at a time until 0.5 seconds of real time have passed, then calls
        // Application.Quit.
        float quitTime = Time.realtimeSinceStartup + 0.5f;
        while (Time.realtimeSinceStartup < quitTime)
        {
            yield return null;
        }
        Application.Quit();
    }

    /// <summary>
    /// Closes the menu first, restoring time scale and input, then asks AppManager to restart when
    /// it exists.
    /// </summary>
    private void ProcessGameRestart()
    {
        if (GUILayout.Button("Game Restart", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            CheatMenuVisible = false;
            if (GameObject.Find("UIManager") != null)
                GameObject.Find("UIManager").GetComponent<UIManager>().blockInput = false;

            if (AppManager.Instance != null)
            {
                AppManager.Instance.Restart();
            }
        }
    }

    /// <summary>
    /// Draws nothing, so the first row of panel 5 is empty.
    /// </summary>
    private void ProcessRestAchievements()
    {
    }

    private void ProcessPvPSearchRoom()
    {
        if (_isSeachAgain)
        {
            if (GUILayout.Button("Random Room:YES", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _isSeachAgain = false;
            }
        }
        else
        {
            if (GUILayout.Button("Random Room:NO", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _isSeachAgain = true;
            }
        }
    }

    /// <summary>
    /// The label shows the PvPManager's current power score and the field holds the value to set,
    /// so both old and new values are visible.
    /// </summary>
    private void ProcessPvPPowerScore()
    {
        if (GUILayout.Button("Power Score\n" + PvPManager.Instance.PowerScore, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            PvPManager.Instance.setPowerScore(_pvpPowerScore);
        }
        int.TryParse(GUILayout.TextField(_pvpPowerScore.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _pvpPowerScore);
    }

    private void ProcessPvPTimeThisRank()
    {
        if (GUILayout.Button("pvp time\n" + GameManager.Instance.PlayerProfile.PvPTimeThisRank, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            GameManager.Instance.PlayerProfile.PvPTimeThisRank = _pvpTimeThisRank;
        }
        int.TryParse(GUILayout.TextField(_pvpTimeThisRank.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _pvpTimeThisRank);
    }

    /// <summary>
    /// Adds the typed amount to FreeMboxTime, so repeated clicks accumulate; the PvP time control
    /// instead replaces its value.
    /// </summary>
    private void ProcessFreeMboxTime()
    {
        if (GUILayout.Button("free mbox", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            GameManager.Instance.PlayerProfile.FreeMboxTime += _freeMboxTime;
        }
        int.TryParse(GUILayout.TextField(_freeMboxTime.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _freeMboxTime);
    }

    /// <summary>
    /// The float entry is cast to int before setScore, so a fractional entry is truncated.
    /// </summary>
    private void ProcessPvPScore()
    {
        if (GUILayout.Button("PvP Score\n" + PvPManager.Instance.Score, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            PvPManager.Instance.setScore((int)_pvpScore);
        }
        float.TryParse(GUILayout.TextField(_pvpScore.ToString(), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }), out _pvpScore);
    }

    private void ProcessPvPUsePowerScore()
    {
        if (GUILayout.Button("use power score:" + (_isPvPUsePowerToSearch ? "true" : "false"), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            _isPvPUsePowerToSearch = !_isPvPUsePowerToSearch;
        }
    }

    private void ProcessPvPForceCreateRoom()
    {
        if (GUILayout.Button("force create room:" + (_isForceToCreateRoom ? "true" : "false"), new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            _isForceToCreateRoom = !_isForceToCreateRoom;
        }
    }

    /// <summary>
    /// Draws two buttons; both mark missions finished with rewards not yet taken, which makes them
    /// ready to be claimed.
    /// </summary>
    private void ProcessFinishQuest()
    {
        if (GUILayout.Button("Finish All Achievement Quset", new GUILayoutOption[] { GUILayout.Height(70) }))
        {
            foreach (MissionDataBase database in MissionManager.Instance.Databases)
            {
                foreach (MissionData mission in database.Database.Values)
                {
                    // Only missions with a non-empty achievement id other than "0" count as
                    // achievement quests.
                    if (!String.IsNullOrEmpty(mission.AchievementId) && mission.AchievementId != "0")
                    {
                        GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(mission.Id, true);
                        GameManager.Instance.PlayerProfile.SetMissionGetRewardFlag(mission.Id, false);
                    }
                }
            }
        }

        // The second button applies the same flags to every mission in every database, with no
        // filter.
        if (GUILayout.Button("Finish All Quset", new GUILayoutOption[] { GUILayout.Height(70) }))
        {
            foreach (MissionDataBase database in MissionManager.Instance.Databases)
            {
                foreach (MissionData mission in database.Database.Values)
                {
                    GameManager.Instance.PlayerProfile.SetMissionFinishedFlag(mission.Id, true);
                    GameManager.Instance.PlayerProfile.SetMissionGetRewardFlag(mission.Id, false);
                }
            }
        }
    }

    /// <summary>
    /// Drawn in green on every panel; closing restores time scale and releases UIManager's input
    /// block.
    /// </summary>
    private void ProcessCloseCheatMenu()
    {
        GUI.color = Color.green;
        if (GUILayout.Button("Close Cheats", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.MinHeight(70) }))
        {
            CheatMenuVisible = false;
            if (GameObject.Find("UIManager") != null)
                GameObject.Find("UIManager").GetComponent<UIManager>().blockInput = false;
        }
        GUI.color = Color.white;
    }

    /// <summary>
    /// Opening switches the console to damage output and writes a first line to it; closing only
    /// closes the console.
    /// </summary>
    private void ProcessOutput()
    {
        if(_outputIsOpen)
        {
            if (GUILayout.Button("Close Output", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _outputIsOpen = false;
                if(ConsoleManager.Instance != null)
                    ConsoleManager.Instance.CloseConsole();
            }
        }
        else
        {
            if (GUILayout.Button("Open Output", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _outputIsOpen = true;
                if (ConsoleManager.Instance != null)
                {
                    ConsoleManager.Instance.OpenConsole();
                    ConsoleManager.Instance.ActiveOutput = EW_OUTPUT_TYPE.DAMAGE;
                    ConsoleManager.Instance.OutputToConsole("console is open", EW_OUTPUT_TYPE.MAX);
                }
            }
        }
    }

    /// <summary>
    /// Clicks cycle the state 0 to -1 to 1 and back to 0, with labels none, stop and start.
    /// </summary>
    private void ProcessPromotion()
    {
        if (_forcePromotionState == 0)
        {
            if (GUILayout.Button("promotion: none", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _forcePromotionState = -1;
            }
        }
        else if (_forcePromotionState == -1)
        {
            if (GUILayout.Button("promotion: stop", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _forcePromotionState = 1;
            }
        }
        else
        {
            if (GUILayout.Button("promotion: start", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _forcePromotionState = 0;
            }
        }
    }

    private void ProcessTestTip()
    {
        if (_isTestLoadingTip)
        {
            if (GUILayout.Button("test tip:true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _isTestLoadingTip = false;
            }
        }
        else
        {
            if (GUILayout.Button("test tip:false", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _isTestLoadingTip = true;
            }
        }
    }

    /// <summary>
    /// The label names the current state: "Disable hit info: true" while disabled and "Show hit
    /// info: true" otherwise.
    /// </summary>
    private void ProcessShowHitInfo()
    {
        if (_disableHitInfo)
        {
            if (GUILayout.Button("Disable hit info: true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _disableHitInfo = false;
            }
        }
        else
        {
            if (GUILayout.Button("Show hit info: true", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _disableHitInfo = true;
            }
        }
    }

    /// <summary>
    /// Pushes the flag to CameraController when one exists; otherwise only the static flag changes.
    /// </summary>
    private void ProcessShowFullScreenEffect()
    {
        if (_IsOpenFullScreenEffect)
        {
            if (GUILayout.Button("Disable FullScreen Effect", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _IsOpenFullScreenEffect = false;
                if (CameraController.Inst() != null)
                {
                    CameraController.Inst().IsFullScreenEffectEnabled = _IsOpenFullScreenEffect;
                }
            }
        }
        else
        {
            if (GUILayout.Button("Show FullScreen Effect", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                _IsOpenFullScreenEffect = true;
                if (CameraController.Inst() != null)
                {
                    CameraController.Inst().IsFullScreenEffectEnabled = _IsOpenFullScreenEffect;
                }
            }
        }
    }

    /// <summary>
    /// The menu is closed before the player dies so the game is unpaused.
    /// </summary>
    private void ProcessPlayerDead()
    {
        if (GUILayout.Button("Kill Player", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            CheatMenuVisible = false;
            if (GameObject.Find("UIManager") != null)
                GameObject.Find("UIManager").GetComponent<UIManager>().blockInput = false;

            if (CombatController.Instance != null)
            {
                CombatController.Instance.CheatPlayerDead();
            }
        }
    }

    private void ProcessReducePlayerHp()
    {
        if (GUILayout.Button("- 10%HP", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            if (CombatController.Instance != null)
            {
                CombatController.Instance.ReducePlayerHp();
            }
        }
    }

    /// <summary>
    /// The menu closes first, then CombatController is told to complete the mission.
    /// </summary>
    private void ProcessMissionComplete()
    {
        if (GUILayout.Button("Mission Complete", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            CheatMenuVisible = false;
            if (GameObject.Find("UIManager") != null)
                GameObject.Find("UIManager").GetComponent<UIManager>().blockInput = false;

            if (CombatController.Instance != null)
            {
                CombatController.Instance.CheatMissionComplete();
            }
        }
    }
    /// <summary>
    /// Saving happens only when a TutorialManager instance exists, in the same branch as the finish
    /// call.
    /// </summary>
    private void ProcessTutorial()
    {
        if (GUILayout.Button("finish tutorial", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            CheatMenuVisible = false;
            if (GameObject.Find("UIManager") != null)
                GameObject.Find("UIManager").GetComponent<UIManager>().blockInput = false;

            if (TutorialManager.Instance != null)
            {
                TutorialManager.CheatFinishTutorial();
                GameManager.Instance.DontSave = false;
                GameManager.Instance.SaveImmediately();
            }
        }
    }

    /// <summary>
    /// Unlocks every level, then clears DontSave and saves at once so the unlock is kept.
    /// </summary>
    private void ProcessUnlockAll()
    {
        if (GUILayout.Button("Unlock All", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            CheatMenuVisible = false;
            if (GameObject.Find("UIManager") != null)
                GameObject.Find("UIManager").GetComponent<UIManager>().blockInput = false;

            GameManager.Instance.CheatUnlockAllLevel();
            GameManager.Instance.DontSave = false;
            GameManager.Instance.SaveImmediately();
        }
    }

    /// <summary>
    /// Calls the crash cheat on CombatController when it exists and then on GameManager.
    /// </summary>
    private void ProcessCrash()
    {
        if (GUILayout.Button("Crash", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            if (CombatController.Instance != null)
            {
                CombatController.Instance.CheatCrash();
            }
            GameManager.Instance.CheatCrash();
        }
    }

    /// <summary>
    /// Hiding sets the UI camera's culling mask to 0, so it renders no layers; showing restores a
    /// mask of bit 16 only, so the camera then draws layer 16 alone.
    /// </summary>
    private void ProcessUICamera()
    {
        if (showUI)
        {
            if (GUILayout.Button("Hide UI", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                GameObject objCam = GameObject.FindWithTag("UICamera");
                if (objCam != null)
                {
                    Camera cam = objCam.GetComponent<Camera>();
                    cam.cullingMask = 0;
                    showUI = false;
                }
            }
        }
        else
        {
            if (GUILayout.Button("Show UI", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                GameObject objCam = GameObject.FindWithTag("UICamera");
                if (objCam != null)
                {
                    Camera cam = objCam.GetComponent<Camera>();
                    // 1 << 16 is 65536, a mask with only the bit for layer 16 set.
                    cam.cullingMask = 1 << 16;
                    showUI = true;
                }
            }
        }
    }

    /// <summary>
    /// Flips the static GameObjectPool._disable flag and nothing else.
    /// </summary>
    private void ProcessGameObjectPool()
    {
        if(GameObjectPool._disable)
        {
            if (GUILayout.Button("Object Pool Disable:  True", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                GameObjectPool._disable = false;
            }
        }
        else
        {
            if (GUILayout.Button("Object Pool Disable:  False", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
            {
                GameObjectPool._disable = true;
            }
        }
    }

    /// <summary>
    /// Opens the menu after the first touch has stayed inside the top-left square for longer than
    /// _openCheatsMenuTime; only touch 0 is checked.
    /// </summary>
    private void ProcessCheatMenuVisibility()
    {
        if (!_cheatsMenuVisible)
        {
            if (Input.touches.Length > 0)
            {
                Vector3 curPos = Input.GetTouch(0).position;
                // Touch positions count y from the bottom of the screen, but GUI rectangles count
                // from the top, so y is flipped before the area test.
                curPos.y = Screen.height - curPos.y;

                if (Input.GetTouch(0).phase != TouchPhase.Canceled &&
                    Input.GetTouch(0).phase != TouchPhase.Ended)
                {
                    float y = 0;
                    float x = 0;

                    Rect validArea = new Rect(x, y, _openCheatMenuAreaWidth, _openCheatMenuAreaHeight);
                    // The bounds are strict, so a touch exactly on an edge such as x = 0 or x = 70
                    // does not count.
                    if (curPos.x > validArea.x && curPos.x < validArea.x + validArea.width &&
                        curPos.y > validArea.y && curPos.y < validArea.y + validArea.height)
                    {
                        // Unscaled time is not needed here because the timer only runs while the
                        // menu is closed and time scale is 1; at 60 fps the hold passes 1 second
                        // after about 61 frames.
                        _openCheatsMenuTimer += Time.deltaTime;
                        if (_openCheatsMenuTimer > _openCheatsMenuTime)
                        {
                            _openCheatsMenuTimer = 0;
                            CheatMenuVisible = true;
                            if (GameObject.Find("UIManager") != null)
                                GameObject.Find("UIManager").GetComponent<UIManager>().blockInput = true;
                        }
                    }
                    // While a touch is active the method returns here, so a finger that slides out
                    // of the square pauses the timer without resetting it.
                    return;
                }
            }

            // Reached when there is no touch or the touch ended or was cancelled, so releasing
            // starts the count again.
            _openCheatsMenuTimer = 0;
        }
    }

    /// <summary>
    /// Averages per-frame rates over each interval: at 0.02 seconds per frame each frame adds 50,
    /// and after 0.5 seconds and 25 frames the label reads 50.00 FPS.
    /// </summary>
    private void ProcessFPS()
    {
        _timeleft -= Time.deltaTime;
        // Time.timeScale / Time.deltaTime gives the frame rate because Time.deltaTime is scaled
        // time; at scale 1 it is 1 / deltaTime.
        _accum += Time.timeScale / Time.deltaTime;
        ++_frames;

        if (_timeleft <= 0.0)
        {
            float fps = _accum / _frames;
            _fpsText = string.Format("{0:F2} FPS", fps);

            // Resets the window only after a refresh, so the label changes about twice a second
            // with the default interval.
            _timeleft = _updateInterval;
            _accum = 0.0f;
            _frames = 0;
        }
    }

    /// <summary>
    /// Input is polled here rather than in OnGUI because touches and key state are per-frame
    /// values.
    /// </summary>
    void Update()
    {
        if (!AppManager._isStageBuild)
        {
            return;
        }

        ProcessCheatMenuVisibility();
        ProcessFPS();

        // GetKey is true every frame the key is held, so the close runs repeatedly while Escape
        // stays down.
        if(Input.GetKey(KeyCode.Escape))
        {
            CheatMenuVisible = false;
            if (GameObject.Find("UIManager") != null)
                GameObject.Find("UIManager").GetComponent<UIManager>().blockInput = false;
        }
    }

    /// <summary>
    /// Builds a file path two folders above Application.dataPath: for "/a/b/c/Data" the first cut
    /// gives "/a/b/c", the second leaves "/a/b", and with fileCounter 3 the result is
    /// "/a/b/Documents/003.log".
    /// </summary>
    private string LogFilename
    {
        get
        {
            string path = Application.dataPath;

            // cut last ""
            int ind = path.LastIndexOf('/');
            path = path.Substring(0, ind);

            // cut last
            ind = path.LastIndexOf('/');
            // The {0:000} format pads the counter to three digits; counts above 999 keep all their
            // digits.
            path = Path.Combine(path.Substring(0, ind), string.Format("Documents/{0:000}.log", fileCounter));

            return path;
        }
    }

    /// <summary>
    /// The Stat button disappears while a run is active, and the four labels show the counts from
    /// the last run, 0 before any run.
    /// </summary>
    private void ReportMemUsage()
    {
        GUILayout.BeginHorizontal();
        if (!_isStatWorking && GUILayout.Button("Stat", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) }))
        {
            StartCoroutine(Stat());
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginVertical();
        GUILayout.Label("All objects: " + _allObjectCount);
        GUILayout.Label("Mesh: " + _meshCount);
        GUILayout.Label("Texture 2D: " + _textureCount);
        GUILayout.Label("Anim Clip: " + _animCount);
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Gathers the names of loaded objects by type into one list, yielding between groups so the
    /// work is spread over several frames, then writes the list to a numbered log file.
    /// </summary>
    private IEnumerator Stat()
    {
        _isStatWorking = true;
        Debug.Log("Object stat starts...");

        List<string> log = new List<string>();

        UnityEngine.Object[] objs = Resources.FindObjectsOfTypeAll(typeof(AnimationClip));
        WriteObjNamesToLog(objs, log, typeof(AnimationClip).Name);
        // FindObjectsOfTypeAll is called a second time here just for the count, which includes any
        // null entries that WriteObjNamesToLog leaves out.
        _animCount = Resources.FindObjectsOfTypeAll(typeof(AnimationClip)).Length;
        objs = null;

        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(AssetBundle)), log, typeof(AssetBundle).Name);
        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(AudioClip)), log, typeof(AudioClip).Name);
        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(Component)), log, typeof(Component).Name);

        // Each yield return null resumes on the next frame, keeping each frame's share of these
        // costly scans smaller.
        yield return null;

        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(Flare)), log, typeof(Flare).Name);
        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(Font)), log, typeof(Font).Name);
        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(GameObject)), log, typeof(GameObject).Name);

        yield return null;

        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(LightProbes)), log, typeof(LightProbes).Name);
        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(Material)), log, typeof(Material).Name);

        yield return null;

        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(NavMesh)), log, typeof(NavMesh).Name);
        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(PhysicMaterial)), log, typeof(PhysicMaterial).Name);
        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(QualitySettings)), log, typeof(QualitySettings).Name);
        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(ScriptableObject)), log, typeof(ScriptableObject).Name);
        
        yield return null;

        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(Shader)), log, typeof(Shader).Name);
        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(TerrainData)), log, typeof(TerrainData).Name);
        WriteObjNamesToLog(Resources.FindObjectsOfTypeAll(typeof(TextAsset)), log, typeof(TextAsset).Name);

        objs = Resources.FindObjectsOfTypeAll(typeof(Texture)) as Texture[];
        WriteObjNamesToLog(objs, log, typeof(Texture).Name);
        // The texture count is taken from the array length, so it also includes null entries that
        // the per-type log count excludes.
        _textureCount = objs.Length;
        objs = null;

        yield return null;

        // Yielding on a nested StartCoroutine makes Stat wait until WriteMeshLog has finished, so
        // _meshCount is set before the header below is built.
        yield return StartCoroutine(WriteMeshLog(log));

        _allObjectCount = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object)).Length;

        yield return null;

        int count = 0;
        // Each Insert uses the next index, so the five header lines end up at the top in the order
        // written, before all type sections.
        log.Insert(count++, "================ Start of object stat ============== No. " + fileCounter);
        log.Insert(count++, "All objects count: " + _allObjectCount);
        log.Insert(count++, "Mesh count: " + _meshCount);
        log.Insert(count++, "Texture count: " + _textureCount);
        log.Insert(count++, "Anim clip count: " + _animCount);
        log.Add("================ end of object stat ==============");

        // File errors are caught and written with Console.WriteLine; the counter is not advanced
        // in that case, so the next run reuses the same file name.
        try
        {
            string filePath = LogFilename;
            Debug.Log("Log will be written to file " + filePath);

            using (StreamWriter file = new StreamWriter(filePath))
            {
                foreach (string line in log)
                {
                    file.WriteLine(line);
                }

                // The using block would also close the writer on exit; the explicit Close runs
                // first and the later dispose has nothing left to do.
                file.Close();
            }

            Debug.Log("Log file writing OK.");
            fileCounter++;
        }
        catch (Exception e)
        {
            Console.WriteLine("Wrting log failed: " + e.Message);
        }

        // Cleared after the file step whether or not writing failed, so the Stat button comes
        // back; an exception thrown before this point would leave it hidden.
        _isStatWorking = false;
    }

    /// <summary>
    /// Appends a header line with the number of non-null objects, followed by one sorted "Type:
    /// name" line per object.
    /// </summary>
    private void WriteObjNamesToLog(UnityEngine.Object[] objs, List<string> logList, string typeName)
    {
        List<string> nameList = new List<string>();
        foreach (UnityEngine.Object o in objs)
        {
            // Null entries are skipped and not counted, so the count in the header can be smaller
            // than the array length.
            if (o != null)
            {
                nameList.Add(typeName + ": " + o.name);
            }
        }

        nameList.Sort();

        logList.Add(string.Format("==== Type: {0}\t\tCount: {1} ====", typeName, nameList.Count));
        foreach (string name in nameList)
        {
            logList.Add(name);
        }
    }

    /// <summary>
    /// Logs every loaded mesh with its triangle count, and counts separately any mesh that is null
    /// or has no triangle array.
    /// </summary>
    private IEnumerator WriteMeshLog(List<string> logList)
    {
        Mesh[] meshes = Resources.FindObjectsOfTypeAll(typeof(Mesh)) as Mesh[];
        // The count is the full array length, including meshes that are skipped below.
        _meshCount = meshes.Length;

        int skipCount = 0;

        List<string> nameList = new List<string>();
        foreach (Mesh m in meshes)
        {
            if (m == null || m.triangles == null)
            {
                skipCount++;
            }
            else
            {
                // Names are left-aligned in 30 characters and triangle counts right-aligned in 6;
                // triangles holds three indices per triangle, so 36 indices make 12 triangles.
                string name = string.Format("Mesh name: {0,-30}\tTriangles: {1,6:d0}",
                    m.name, m.triangles.Length / 3);

                nameList.Add(name);
            }
        }

        // This header is added before the sorted names so it heads the mesh section; its count
        // excludes skipped meshes.
        logList.Add(string.Format("==== Type: Mesh\t\tCount: {0}, Null meshes skipped: {1} ====", nameList.Count, skipCount));

        nameList.Sort();
        foreach (string s in nameList)
        {
            logList.Add(s);
        }

        // A single yield makes this an iterator that Stat can wait on; all the work above runs in
        // the first step.
        yield return null;
    }
#endregion
}
