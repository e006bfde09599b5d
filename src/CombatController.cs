/*
 * Runs a combat scene from one MonoBehaviour. Awake registers the static instance, builds the
 * EnemyManager and finds this level's enemy cache entry. Start wires the revive button, hides
 * locked skill buttons and sets the camera focus, then either calls Begin at once or waits for
 * every networked player to load. Revive requests and results travel as VALMELOR packets when
 * UsingVALMELOR is set, and otherwise as Photon RPCs. Player HP changes feed a dead-player count
 * that pauses the boss-rush timer in arena levels, and the tutorial block step freezes
 * Time.timeScale until the block button is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class CombatController : MonoBehaviour {
	/// <summary>
	/// Sizes both arena wave arrays below, _arenaWaveGroupdata and _arenaWaveTimeLimitedArr, so
	/// each has five slots.
	/// </summary>
	const int ArenaWavesMaxCount		= 5;
	
	/// <summary>
	/// Multiplied by MAX_SCENE to size the per-trigger arrays: 10 × 3 gives 30 slots each for the
	/// spawn flags and trigger objects.
	/// </summary>
	const int MAX_ENEMY_SWAPN_TRIGGER	= 10; 
	const int MAX_SCENE					= 3;
	const int MAX_ENEMY_COUNT			= 20;
	const string ENEMY_TYPE_NORMAL		= "enemy";
	const string ENEMY_TYPE_BOSS		= "boss";
	const string ENEMY_TYPE_SPECIAL		= "special";
	const string ENEMY_TYPE_CRYSTAL		= "crystal";
	
	private const float TIMER_LIMITED_ENTER_DOOR = 30.0f;//开门时，限制30秒

	/// <summary>
	/// Static, so a change is seen through every CombatController and lasts across scene loads.
	/// </summary>
	public static float EnemyCommonScaleFactor = 2f;

	/// <summary>
	/// Set by Awake and cleared in OnDestroy, so after this controller is destroyed the Instance
	/// getter searches the scene again.
	/// </summary>
	private static CombatController _instance;
	
    #region 复活
    /// <summary>
    /// Running total of hard currency spent in this fight. UseHcInGame mirrors it into PlayerPrefs
    /// under "CrashHc", and ClearCrashHc zeroes it.
    /// </summary>
    private int _crashHc = 0;
    /// <summary>
    /// Changed only in arena levels, by changeDeadPlayerCount. A value of 2 is what pauses the
    /// boss-rush timer.
    /// </summary>
    private int _deadPlayerCount = 0;
    public SpriteText _reviveText;
    public SpriteText _reviveValue;
    public UIButton _reviveButton;
    private bool _isAddBossRushTime = false;
    private bool _isShowTimeUpWindow = false;
    [HideInInspector]
    public GameObject _crystalWallGroupCollide;
    public static float BULLET_RANDOM_SEED;
    public static float PVP_RANDOM_BUFF_SEED;
    private int _killButNotDieCount = 0;
    private GameObject _focus_obj;
    public EnemyList _enemyList;
    private EnemyManager _enemyManager;
    private GameObject _blockTextObj;
    private bool _blockTipStart = false;
    private Vector3 _tutorialBlockEnemyPos;
	public bool isMultiFailed = false;
	private bool _canUseGangnan;
	
	/// <summary>
	/// Falls back to FindObjectOfType when Awake has not run yet or the cached reference was
	/// cleared. It returns null when the scene has no CombatController, so static callers such as
	/// OnTutorialBlock check for null.
	/// </summary>
	public static CombatController Instance
	{
		get
		{
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(CombatController)) as CombatController;
			}
			return _instance;
		}
	}
	
	public string GangnanMusic
	{
		set
		{
			_gangnanMusic = value;
		}
	}
	
	/// <summary>
	/// Adds to the running total and writes it to disk at once with PlayerPrefs.Save, so the stored
	/// value holds even if the app does not exit normally. Example: calls with 5 and then 10 leave
	/// "CrashHc" at 15.
	/// </summary>
	public void UseHcInGame(int hc) {
		_crashHc += hc;
		PlayerPrefs.SetInt("CrashHc",_crashHc);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Zeroes both the in-memory total and the stored "CrashHc" value, then flushes to disk.
	/// </summary>
	public void ClearCrashHc() {
		_crashHc = 0;
		PlayerPrefs.SetInt("CrashHc",0);
		PlayerPrefs.Save();
	}





     /// <summary>
     /// Returns the array itself, so a caller that writes into its elements changes the
     /// controller's values directly.
     /// </summary>
     public float[] DamagePercentFromPlayer {
		get {
			return _damagePercentFromPlayer;
		}
		set {
			_damagePercentFromPlayer = value;
		}
	}




    public GameObject Focus_obj
    {
        get { return _focus_obj; }
    }

    /// <summary>
    /// Called first in Start. The button calls its handler by the method-name string "ReviveOther",
    /// so renaming ReviveOther breaks the button without a compile error. ShowReviveButton later
    /// rewrites the value text with the profile's revive cost.
    /// </summary>
    public void InitRevive()
    {
        _reviveText.Text = LanguageTextManager.GetString("IDS_BUTTON_REVIVE");
        _reviveValue.Text = "x5";
        _reviveButton.scriptWithMethodToInvoke = this;
        _reviveButton.methodToInvoke           = "ReviveOther";
        _reviveButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Compares the profile's revive cost with the current hard currency. With cost 5 and balance 5
    /// the request is sent; with balance 4 the purchase popup opens instead. No currency is
    /// deducted here.
    /// </summary>
    public void ReviveOther()
    {
        int nHcNum = GameManager.Instance.PlayerProfile.GetReviveHc();
        if (nHcNum <= GameManager.Instance.PlayerProfile.CurrentHardCurrency)
        {
            // Disabled before sending so the button cannot start a second request for the same
            // revive.
            _reviveButton.controlIsEnabled = false;
            SendDataReviveOther();
        }
        else 
        {
            GoIAPPopup();
        }
    }

    /// <summary>
    /// With VALMELOR in use the result goes out as a packet and Photon is skipped. Without Photon or VALMELOR
    /// nothing is sent.
    /// </summary>
    public void SendDataReviveResult(bool result)
    {
        if ( VALMELORNetworkManager.UsingVALMELOR)
        {
            Zenmetor.Plugins.ASocial.Packet pkt = Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(Zenmetor.Plugins.ASocial.PlayGameServices.ParticipantID,
                                                                                           name, GetType().FullName, "ReceiveDataReviveResult", result);
            pkt.SendPacket(false);
            return;
        }
        if (NetworkManager.Instance.IsPhotonEnabled)
        {
            // PhotonTargets.Others leaves out the local client, so the sender does not receive its
            // own result.
            PhotonView.RPC("ReceiveDataReviveResult", PhotonTargets.Others, result);
        }
        else
        {
        }
    }

     /// <summary>
     /// Under VALMELOR the request is sent only in multiplayer mode, and the method returns either way,
     /// so Photon is never used alongside VALMELOR.
     /// </summary>
     public void SendDataReviveOther()
    {
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            if (VALMELORNetworkManager.Instance.IsMultiplayerMode)
            {
                // The payload is string.Empty; only the method name "ReceiveDataOtherReviveSelf"
                // carries meaning.
                Zenmetor.Plugins.ASocial.Packet pkt = Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(Zenmetor.Plugins.ASocial.PlayGameServices.ParticipantID,
                                                                                           name, GetType().FullName, "ReceiveDataOtherReviveSelf", string.Empty);
                pkt.SendPacket(false);
            }
            return;
        }
        if (NetworkManager.Instance.IsPhotonEnabled)
        {
            PhotonView.RPC("ReceiveDataOtherReviveSelf", PhotonTargets.Others, string.Empty);
        }
        else
        {
        }
    }

    /// <summary>
    /// Counts only in arena levels. A first death raises the count to 1 and keeps the timer running
    /// and shown unless it has finished. A second death reaches 2, which pauses and hides it, and a
    /// revive drops back to 1 and resumes it. Correct counts depend on OnPlayerHPChange calling
    /// this only when HP crosses zero.
    /// </summary>
    private void changeDeadPlayerCount(bool isAdd)
     {
         //特殊关卡外
         if (!IsArenaLevel() )
         {
             return;
         }
        
        //根据情况改变计数
        if (isAdd)
        {
            _deadPlayerCount++;
        }
        else 
        {
            _deadPlayerCount--;
        }
        
        //如果2个人都死了则暂停
        if (_deadPlayerCount == 2 )
        {
            BossRushTimerController.Instance.pause();
            BossRushTimerController.Instance.hide();
        }
        else if(!BossRushTimerController.Instance.isFinish())
        {
            BossRushTimerController.Instance.resume();
            BossRushTimerController.Instance.show();
        }
        
     }

    /// <summary>
    /// Shows the current revive cost from the profile. The button is disabled only in multiplayer
    /// when the balance is below the cost. In single play it stays enabled even on a short balance,
    /// and ReviveOther then sends the press to the purchase popup.
    /// </summary>
    public void ShowReviveButton()
    {
        int nHcNum = GameManager.Instance.PlayerProfile.GetReviveHc();
        _reviveValue.Text = "x" + nHcNum;
        _reviveButton.gameObject.SetActive(true);
        if (NetworkManager.Instance.IsMultiplayerEnabled
            && GameManager.Instance.PlayerProfile.CurrentHardCurrency < nHcNum)
        {
            _reviveButton.controlIsEnabled = false;
        }
        else 
        {
            _reviveButton.controlIsEnabled = true;
        }
    }

    public void HideReviveButton()
    {
        // Unity's bool conversion treats a destroyed UIButton as false, so this also skips a
        // button that is already gone during teardown.
        if (_reviveButton)
        {
            _reviveButton.gameObject.SetActive(false);
        }
    }
    #endregion
	
	public EnemyManager EnemyManager
	{
		get { return _enemyManager; }
	}
	
	/// <summary>
	/// Has the trigger-callback signature but ignores every argument. It forwards only when a
	/// controller exists.
	/// </summary>
	public static void OnTutorialBlock(Collider me, Collider other, int triggerId, TRIGGER_STATE state) {
		if (Instance != null) {
			Instance.StartTutorialBlock();
		}
	}
	
	/// <summary>
	/// Runs only in single play and only until the block tutorial is marked finished. It turns off
	/// the special move, stops joystick movement and forces the player idle before unlocking the
	/// defense skill, so the player stands still while the tip appears.
	/// </summary>
	public void StartTutorialBlock() {
		if (!TutorialManager.Instance.IsTutorialBlockFinish && GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay) {
			_canUseGangnan = false;
			TutorialManager.Instance.IsTutorialBlock = true;
			
			_joyStick.ReleaseMove();
			
			_playerController.ForceToIdleSP();
			
			GameManager.Instance.PlayerProfile.UnlockSkill("IDS_SKILL_DEFENSE");
			MessageController.Instance.ShowMessage("IDS_SKILL_UNLOCK_BLOCK");
		}
	}
	
	/// <summary>
	/// Turns the special move back on and opens the block skill button. It then records the
	/// tutorial as finished, which stops StartTutorialBlock from running it again.
	/// </summary>
	public void FinishTutorialBlock() {
		
		_canUseGangnan = true;
		
		//显示对应技能按钮
		OpenTutorialBlock();
		
		TutorialManager.Instance.IsTutorialBlockFinish = true;
		TutorialManager.Instance.IsTutorialBlock = false;
	}

	public void ShowBlockTip() {
		// Reuses the charge-unlock tip prefab. The lookups are not null-checked, so it must have a
		// child named "Text" that carries a SpriteText.
		_blockTextObj = Instantiate(_chargeUnlockTipText) as GameObject;
		SpriteText tipText = _blockTextObj.transform.FindChild("Text").gameObject.GetComponent<SpriteText>();
		if (GamePadManager.Instance.GamePadEnabled) {
			tipText.Text = LanguageTextManager.GetString("IDS_TUTORIAL_USE_BLOCK_CONTROLER");
		}
		else
		{
			tipText.Text = LanguageTextManager.GetString("IDS_TUTORIAL_USE_BLOCK");
		}
		
		// Points at the SKILL2 slot, the same button that Start hides while IDS_SKILL_DEFENSE is
		// locked.
		_buttonInput.ShowBlockArrow();
		_buttonInput.PlayParticle(ButtonInput.BUTTONID.SKILL2);
	}
	
	public void CloseBlockTip() {
		_buttonInput.DestroyBlockArrow();
		_buttonInput.StopPartilce();
		Destroy(_blockTextObj);
	}
	
	/// <summary>
	/// Ignored unless the block tutorial is active. Time scale is restored first because
	/// DoBlockPause froze the game. The parry then aims at the enemy position that
	/// TutorialBlockReady stored.
	/// </summary>
	public void PressBlockButton() {
		if (TutorialManager.Instance.IsTutorialBlock) {
			Time.timeScale = 1f;
			CloseBlockTip();
			FinishTutorialBlock();
			_playerController.ForceToFireParry(_tutorialBlockEnemyPos);
		}
	}
	
	/// <summary>
	/// Every call updates the stored position, but only the first call shows the tip and starts the
	/// pause, guarded by _blockTipStart.
	/// </summary>
	public void TutorialBlockReady(Vector3 enemyPos) {
		_tutorialBlockEnemyPos = enemyPos;
		if (!_blockTipStart)
		{
			_blockTipStart = true;
			ShowBlockTip();
			StartCoroutine(DoBlockPause(0.02f));
		}
	}
	
	/// <summary>
	/// WaitForSeconds runs on scaled time, so a brief 0.02 s of motion plays before the freeze.
	/// PressBlockButton sets the time scale back to 1.
	/// </summary>
	IEnumerator DoBlockPause(float time) {
		yield return new WaitForSeconds(time);
		Time.timeScale = 0f;
	}

    /// <summary>
    /// When asset bundles are enabled, clears every enemy's prefab reference. It then clears the
    /// item list, the sound clip resources and the object pool cache, skipping the pool if it does
    /// not exist.
    /// </summary>
    void ClearCache()
    {
		Debug.Log("clear enemy list");
		if(AppManager.Instance != null &&  AppManager.Instance.BundlesEnabled)
		{
			foreach(Enemy enemy in _enemyList._allEnemys)
			{
				enemy._prefab = null;
			}
		}
		
		Debug.Log("clear item list"); 
		GameManager.Instance.ClearItemList();
		
		Debug.Log("clear sound clip resource");
		SoundManager.Instance.ClearSoundClipResource();
		
		Debug.Log("clear cache");
		//GameObjectPool
		if(GameObjectPool.Instance != null )
		{
			GameObjectPool.Instance.ClearCache();
		}
    }

    /// <summary>
    /// Clears the enemy list and then nulls it, so Enemys returns null afterwards. With bundles
    /// enabled it also drops the enemy and player prefab references, and PlayerPrefab and
    /// PlayerDualPrefab would then resolve again by id on the next access.
    /// </summary>
    void OnDestroy()
    {
        _enemyManager = null;
        _enemys.Clear();
        _enemys = null;

            if (AppManager.Instance != null &&  AppManager.Instance.BundlesEnabled)
            {
                foreach (Enemy _enemy in _enemyList._allEnemys)
                {
                    _enemy._prefab = null;
                }

                _playerDualPrefab = null;
                _playerPrefab = null;
            }
		
            // Clearing the static reference lets the next scene's controller be found or
            // registered fresh.
            _instance = null;

            if (AppManager._isStageBuild)
            {
                CheatManager.ClearParticleManager();
            }
    }

    /// <summary>
    /// False while the block tutorial runs and true once it finishes.
    /// </summary>
    public bool CanUseGangnan
    {
        get { return _canUseGangnan; }
        set { _canUseGangnan = value; }
    }

    /// <summary>
    /// Looks up the PhotonView on first use and caches it. Awake goes through this getter to set
    /// the fixed view id.
    /// </summary>
    public PhotonView PhotonView
    {
        get
        {
            if (_photonView == null)
            {
                _photonView = GetComponent<PhotonView>();
            }
            return _photonView;
        }
    }

    public PlayerWarrior PlayerController
    {
        get { return _playerController; }
        set { _playerController = value; }
    }

    public GameObject Player
    {
        get { return _player; }
    }

    public Object[] Terrains
    {
        get { return _terrains; }
    }

    public int CameraFocusPlayerIdx
    {
        get { return _cameraFocusPlayerIdx; }
        set { _cameraFocusPlayerIdx = value; }
    }

    public bool MissionFinishInvoded
    {
        get { return _missionFinishInvoked; }
    }

    public bool DisableSpawnEnemy
    {
        set { _disableSpawnEnemy = value; }
    }


    public float[] Timers
    {
        get { return _timers; }
    }

    public bool IsArenaBattleStart
    {
        get { return _isArenaBattleStart; }
    }

    public bool BoxIsOpen
    {
        get { return _boxIsOpen; }
        set { _boxIsOpen = value; }
    }

    /// <summary>
    /// Returns the live list rather than a copy; CheatKillOneEnemy walks it directly.
    /// </summary>
    public List<ActionController> Enemys
    {
        get { return _enemys; }
    }
    

    [Late]
    public GameObject _playerDualPrefab = null;
    [HideInInspector]
    public string _playerDualPrefabId;


    [Late]
    public GameObject _playerPrefab = null;
    [HideInInspector]
    public string _playerPrefabId;

    /// <summary>
    /// Caches the first non-null result. If resolution yields null, every later access tries again.
    /// </summary>
    public GameObject PlayerDualPrefab
    {
        get
        {
            if (_playerDualPrefab != null)
            {
                return _playerDualPrefab;
            }
            _playerDualPrefab = AssetId.Resolve<GameObject>(_playerDualPrefab, _playerDualPrefabId);
            return _playerDualPrefab;
        }
    }

    public GameObject PlayerPrefab
    {
        get
        {
            if (_playerPrefab != null)
            {
                return _playerPrefab;
            }
            _playerPrefab = AssetId.Resolve<GameObject>(_playerPrefab, _playerPrefabId);
            return _playerPrefab;
        }
    }
	
	public int CurPvpRound{
		get{return _curr_pvp_round;}
	}	
	
	public HardModeConf HardModeConfData{
		get{return _hardModeConfData;}
	}

    /// <summary>
    /// Clamps the cheat wave id into the range 0 to Length − 2 of the current map's wave groups.
    /// Example: with 6 groups, 10 becomes 4 and −3 becomes 0.
    /// </summary>
    public void CheatNextWaveId(int waveId)
    {
        _nextWaveId = waveId;
        if (_nextWaveId < 0)
        {
            _nextWaveId = 0;
        }
        if (_nextWaveId >= _map._waveGroup.Length - 1)
        {
            _nextWaveId = _map._waveGroup.Length - 2;
        }
    }

    /// <summary>
    /// Changes only slot 1 of _timers. A positive value adds seconds and a negative one removes
    /// them.
    /// </summary>
    public void CheatAddSeconds(int addSeconds)
    {
	    _timers[1] += addSeconds;
    }

    public void CheatSuperManHalf(bool superman)
    {
        if (_playerController != null)
        {
            if (superman)
            {
                _playerController.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
            }
            else
            {
                _playerController.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_NAMEKIAN);
            }
        }
    }

    /// <summary>
    /// Keeps the two super flags exclusive: turning one on clears the other, and turning either off
    /// clears both. So CheatSuperMan(false) and CheatSuperMan2(false) have the same effect.
    /// </summary>
    public void CheatSuperMan(bool superman)
    {
        if (_playerController != null)
        {
            if (superman)
            {
                _playerController.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_SAIYAJIN);
                _playerController.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_SAIYAJIN2);
            }
            else
            {
                _playerController.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_SAIYAJIN);
                _playerController.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_SAIYAJIN2);
            }
        }
    }

    public void CheatSuperMan2(bool superman)
    {
        if (_playerController != null)
        {
            if (superman)
            {
                _playerController.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_SAIYAJIN2);
                _playerController.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_SAIYAJIN);
            }
            else
            {
                _playerController.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_SAIYAJIN2);
                _playerController.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_SUPER_SAIYAJIN);
            }
        }
    }

    public void CheatDontReduceEnergy(bool dontReduce)
    {
        if (_playerController != null)
        {
            if (dontReduce)
            {
                _playerController.SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NO_COST_WITH_SKILL);
            }
            else
            {
                _playerController.ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NO_COST_WITH_SKILL);
            }
        }
    }

    /// <summary>
    /// The enemy id must exist in GameManager's EnemyManager, and a player must exist. The spawn
    /// coroutine places the enemy one unit right of and one unit above the player. The wave count
    /// rises at once, so _curWaveEnemyCount includes the cheat enemy even before it appears.
    /// </summary>
    public void CheatSpawnOneEnemy(string enemyId)
    {
        if ( GameManager.Instance.EnemyManager[enemyId] != null && _playerController != null)
        {
            StartCoroutine(SpawnOneEnemy(enemyId, "cheat enemy", _playerController.gameObject.transform.position + new Vector3(1, 1, 0), Quaternion.identity, 0));
            _curWaveEnemyCount++;
        }
    }

    /// <summary>
    /// Tries enemies in list order and stops at the first whose KillSelf reports success. If none
    /// succeeds, nothing changes.
    /// </summary>
    public void CheatKillOneEnemy()
    {
        foreach (ActionController controller in Enemys )
        {
            if (controller.KillSelf())
            {
                break;
            }
        }
    }

    /// <summary>
    /// Calls MissionFinished with both flags true.
    /// </summary>
    public void CheatMissionComplete()
    {
        MissionFinished(true, true);
    }

    /// <summary>
    /// The literals select the int overload of Random.Range, which excludes its upper bound. So x
    /// and z each come out as −1 or 0, and the loot lands one unit above the player within that
    /// offset.
    /// </summary>
    public void CheatDropItem(string itemId) {
	    if (_playerController != null) {
			    Vector3 randomV = new Vector3(0, 1, 0);
			    randomV.x = Random.Range(-1, 1);
			    randomV.z = Random.Range(-1, 1);
			    LootManager.GenerateLoot(itemId, _playerController.gameObject.transform.position + randomV);
	    }
    }

    /// <summary>
    /// Passes the same state to both the HUD and the button input so the two stay in step.
    /// </summary>
    public void SetHudState(HudState hudState)
    {
        _hud.SetHudState(hudState);
        _buttonInput.SetHudState(hudState);
    }

    public SpriteText _leaveMessage;
    private float _leaveTimer;
    public GameObject _scIconPrefab;
    public GameObject _elementPrefab;
    public GameObject _misssionTextPrefab;
    private SpriteText _missingText;
    public GameObject _levelUpPrefab;
    private GameObject _levelUpObj;
    private SpriteText _levelUpText;
    private bool _showLevelUpEffect;
    private GameObject _misssionObj;
    public ResurgeWindow _resureWindow;
    public CombatBag _combatBag;
    public PauseWindow _pauseWindow;
    public Joystick _joyStick;
    public ButtonInput _buttonInput;
    public static bool _inPause;
    private GameObject spawnPoint;
    public GameObject _playerspawn;
    private PhotonView _photonView;
    public HUD _hud;
    private GameObject _player;
    private PlayerWarrior _playerController;
    private Object[] _terrains;
    private CombatConfig _combatConfig;
	
	/// <summary>
	/// Two slots, exposed through DamagePercentFromPlayer.
	/// </summary>
	private float[] _damagePercentFromPlayer = new float[2];
    private ArenaWaveGroupData[] _arenaWaveGroupdata = new ArenaWaveGroupData[ArenaWavesMaxCount];
	private int[] _arenaWaveTimeLimitedArr = new int[ArenaWavesMaxCount];

    public float FORCE_START_NEW_WAVE_TIMER = 20.0f;//战斗时间超过20秒，显示继续战斗圆环

    private int _nextWaveId;
    private int _curMapId;
    private int _curWaveEnemyCount;
    private float _nextWaveWaitingTime;
    private float _lastWaveTime;
    private Wave _nextWave;
    private Wave _curWave;
    private MapData _map;

    private bool[] _enemySpawnActive = new bool[MAX_ENEMY_SWAPN_TRIGGER*MAX_SCENE];//是否触发特定怪物生成MonsterState.ON_TRIGGER_ZONE
    private bool[] _enemySpawnCanActive = new bool[MAX_ENEMY_SWAPN_TRIGGER * MAX_SCENE];//关卡开始就激活，出生的时候控制
    private GameObject[] _triggers = new GameObject[MAX_ENEMY_SWAPN_TRIGGER * MAX_SCENE];
    private GameObject[] _branchTriggers = new GameObject[MAX_ENEMY_SWAPN_TRIGGER * MAX_SCENE];
    private bool[] _branchEnemyHaveSpawned = new bool[MAX_ENEMY_SWAPN_TRIGGER * MAX_SCENE];

    private ArrayList spawnPoints_Normal = new ArrayList();
    private ArrayList spawnPoints_Boss = new ArrayList();
    private ArrayList spawnPoints_Special = new ArrayList();

    public bool isShowingIAPPopUp = false;
	public bool isShowingRecommendedIAPPopUp = false;
    public bool isShowingGiveUpPopUp = false;
    public bool isShowingResurgeWindow = false;


    private int _cameraFocusPlayerIdx;

    private bool _isOver;
    private bool _missionFinishInvoked;
    private float _beginTime;
    private bool _disableSpawnEnemy;
    private bool _pauseTimer;
    private GameObject[] _scenes = new GameObject[MAX_SCENE];
    private GameObject[] _doors = new GameObject[2];
    private GameObject[] mechanismArr = new GameObject[3];//0-left 1-right
    private GameObject[] collisionArr = new GameObject[3];//0-left 1-right
    private Arrow _doorArrow;
    private int _openedDoorCount;	// the doors opened so far; door i leads from map i to map i + 1
    private bool _isArenaBattleStart;
    private bool _boxIsOpen;

    public RndPool<float> _bulletRndPool;

    public string[] _playerPrefabNames;

    private int _curr_pvp_round;

    //////////////
    void Awake() {
        // Built first so EnemyManager is available to anything that runs later in Awake or Start.
        _enemyManager = new EnemyManager(_enemyList);

        // Set here as well as in the Instance getter, so the static reference points at this
        // component even if FindObjectOfType would return another.
        _instance = this;

        _inPause = false;

        _leaveMessage.Hide(true);
        _leaveTimer = -1;

        // If GameManager is missing, _combatConfig stays null and the cache search is skipped.
        if (GameManager.Instance != null) {
            _combatConfig = GameManager.Instance.CombatConfig;

            // Find cache enemy data
            LevelEnemyCacheConfig levelEnemyCacheConfig = GameManager.Instance._levelCacheEnemyCfg;

            // Reset first so a level with no cache entry ends up with null rather than the
            // previous level's data. The first entry whose _levelId matches wins.
            GameManager.Instance.CurrlevelCacheEnemyData = null;
            for (int i = 0; i < levelEnemyCacheConfig._dataTable.Length; i++) {
                if (levelEnemyCacheConfig._dataTable[i]._levelId.Equals(_combatConfig._level._levelId)) {
                    GameManager.Instance.CurrlevelCacheEnemyData = levelEnemyCacheConfig._dataTable[i];
                    break;
                }
            }
        }

        // A fixed view id of 2 gives this object the same PhotonView id on every client, so RPCs
        // sent through PhotonView reach the matching controller on each peer. Unity's networkView
        // is disabled at the same time.
        if (NetworkManager.Instance.IsPhotonEnabled)
        {
            PhotonView.viewID = 2;
            networkView.enabled = false;
        }

        // Both lookups by name return null when the object is absent; StartGame checks
        // _playerspawn before using it.
        spawnPoint  = GameObject.Find("/pool_spawn_point");
        _playerspawn = GameObject.Find("playerspawn");

        
    }

    void Start ()
		{
		    GameManager.Instance.NeedTryShowFailRecommendInStore = false;
		    
		    InitRevive();
		    
		    // Each skill button stays hidden until its skill is unlocked in the profile: SKILL2
		    // needs IDS_SKILL_DEFENSE and SKILL3 needs IDS_SKILL_CHARGE.
		    if (!GameManager.Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_DEFENSE"))
		    {
			    _buttonInput.SetButtonActive(ButtonInput.BUTTONID.SKILL2, false);
		    }
		    
		    if (!GameManager.Instance.PlayerProfile.SkillUnlock.ContainsKey("IDS_SKILL_CHARGE"))
		    {
			    _buttonInput.SetButtonActive(ButtonInput.BUTTONID.SKILL3, false);
		    }
		    
		    // Captured before StartGame and Begin run.
		    _mainCamera = Camera.main;
		    _uiCamera   = UIManager.mainCamera;
		    StartGame();
		    
		    if (AppManager._isStageBuild)
		    {
			    CheatManager.SetParticleManager();
		    }
		    
		    if (NetworkManager.Instance.IsPVPEnabled)
		    {
			    PvPManager.Instance.CurRound = 0;
		    }
		    
		    // The VALMELOR path returns early, so the Photon/Unity multiplayer handshake below runs
		    // only when VALMELOR is not in use.
		    if (VALMELORNetworkManager.UsingVALMELOR)
		    {
			    if (VALMELORNetworkManager.Instance.IsMultiplayerMode)
			    {
				    // Data transfer is turned on here only if it was not already turned on during
				    // loading.
				    if (!GameManager.Instance.LateGameConst.IsTransferDataInLoading)
				    {
					    NetworkManager.Instance.TransferDataEnabled(true);
				    }
				    
				    // The same packet is sent to peers and also passed to the local manager, so
				    // this client's own load is counted along with the others'.
				    Zenmetor.Plugins.ASocial.Packet pkt = Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(
					    Zenmetor.Plugins.ASocial.PlayGameServices.ParticipantID,
					    VALMELORNetworkManager.Instance.name,
					    VALMELORNetworkManager.Instance.GetType().FullName,
					    "OnNetworkPlayerLoadedInLevel");
				    
				    pkt.SendPacket(false);
				    VALMELORNetworkManager.Instance.OnNetworkPlayerLoadedInLevel(pkt);
				    
				    StartCoroutine(DoWaitingForOthers());
			    }
			    else
			    {
				    Begin();
			    }
			    return;
		    }
		    
		    // multiplayer
		    if (!NetworkManager.Instance.IsMultiplayerEnabled)
		    {
			    Begin();
		    }
		    else
		    {
			    if (!GameManager.Instance.LateGameConst.IsTransferDataInLoading)
			    {
				    NetworkManager.Instance.TransferDataEnabled(true);
			    }
			    
			    if (NetworkManager.Instance.IsPhotonEnabled)
			    {
				    // AllBuffered delivers the call to every client, this one included, and keeps
				    // it for players who join later.
				    NetworkManager.Instance.PhotonView.RPC("OnRPCLoadLevelFinish", PhotonTargets.AllBuffered, true);
			    }
			    else
			    {
				    NetworkManager.Instance.networkView.RPC("OnRPCLoadLevelFinishUnity",
				                                            RPCMode.AllBuffered, true);
				    Debug.Log("send OnRPCLoadLevelFinishUnity");
			    }
			    
			    StartCoroutine(DoWaitingForOthers());
		    }
    }

    /// <summary>
    /// Polls until every participant has reported loading, then calls Begin exactly once. Under VALMELOR
    /// it compares the participant count with LoadedPlayersCount every 0.1 s. Otherwise it recurses
    /// every 0.2 s until the Photon player list or the Unity connection count plus the local player
    /// matches the loaded list. No timeout is applied, so a player who never reports loading keeps
    /// this waiting.
    /// </summary>
    IEnumerator DoWaitingForOthers()
    {
        if (IsArenaLevel() )
        {
            CameraController.Inst().IsCameraArenaEnabled = true;
        }
        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            while(Zenmetor.Plugins.ASocial.PlayGameServices.Participants.Count != VALMELORNetworkManager.Instance.LoadedPlayersCount)
            {
                yield return new WaitForSeconds(0.1f);
            }
            Logger.logError(LOG_TYPE.Normal,"DoWaitingForOthers()");
            GameManager.Instance._sceneManager._isMultiplayerLoaded = true;
            Begin();
            yield break;
        }

        if ((NetworkManager.Instance.IsPhotonEnabled && PhotonNetwork.playerList.Length == NetworkManager.Instance.LoadLevelSuccessPlayerList.Count) ||
                (NetworkManager.Instance.LoadLevelSuccessPlayerList_Unity.Count == Network.connections.Length + 1))
        {
            Logger.log(LOG_TYPE.PvPBattle, "Ready to begin");
            GameManager.Instance._sceneManager._isMultiplayerLoaded = true;
            Begin();
            yield break;
        }
        else
        {
            yield return new WaitForSeconds(0.2f);
            yield return StartCoroutine(DoWaitingForOthers());
        }
    }

    /// <summary>
    /// Gives XP only while the local player is alive and GameManager exists. An active XP promotion
    /// rescales the amount first, and the floating text shows the rescaled value.
    /// </summary>
    public void EnemyDeadAddXp(int xp) {
        {
            if (_playerController != null && _playerController.HitPoint > 0 && GameManager.Instance != null)
            {
                if (PromotionManager.Instance.XPPromotion.isInTime())
                {
                    xp = PromotionManager.Instance.XPPromotion.scaleInt(xp);
                }

                GameManager.Instance.PlayerProfile.AddXP(xp);
                ShowFloatUpPickupXp(xp);
            }
        }
    }

    /// <summary>
    /// Subscribes to the profile's level-up and XP events so the HUD follows XP gained during the
    /// fight. The camera first targets the spawn point. The focus index comes from the participant
    /// index under VALMELOR and from the network id otherwise.
    /// </summary>
    void StartGame() {
        if (GameManager.Instance != null) {
            if (_hud != null) {
                _hud.SetLevelText(GameManager.Instance.PlayerProfile.CurrentLevel + "");
                _hud.SetXpPrecent(GameManager.Instance.PlayerProfile.CurrentXpPercent);
            }

            GameManager.Instance.PlayerProfile.OnLevelUp += OnLevelUp;
            GameManager.Instance.PlayerProfile.OnXpPerCentChange += OnXpPercentChange;
        }

        CameraController c = FindObjectOfType(typeof(CameraController)) as CameraController;
        if (c != null && _playerspawn != null)
        {
            c.SetTarget(_playerspawn.transform);
        }

        if (VALMELORNetworkManager.UsingVALMELOR)
        {
            Logger.log(LOG_TYPE.Normal, "Participant's IDX = " + VALMELORNetworkManager.Instance.LocalParticipant.ParticipantIndex);
            Instance.CameraFocusPlayerIdx = VALMELORNetworkManager.Instance.LocalParticipant.ParticipantIndex;
        }
        else
        {
            Instance.CameraFocusPlayerIdx = NetworkManager.Instance.NID;
        }
    }
	
    /// <summary>
    /// Only a crossing of zero changes the dead count: 0.1→0 is a death, 0→0.5 is a revive, and
    /// 0.3→0.2 is neither. Every player's HP bar is updated, but the flashes and the HP tip below
    /// apply only to the local player's nid.
    /// </summary>
    public void OnPlayerHPChange(int nid, float percent, float oldPercent) {
        if (_hud != null) {
            if (percent <= 0 && oldPercent > 0)
            {
                //玩家死亡
                changeDeadPlayerCount(true);
            }
            else if (percent > 0 && oldPercent <= 0)
            {
                //玩家复活
                changeDeadPlayerCount(false);
            }

            _hud.changeHpValue(nid, percent);

            if (VALMELORNetworkManager.UsingVALMELOR)
            {
                if (nid != NetworkManager.Instance.NID)
                {
                    return;
                }
            }
            else if (nid != NetworkManager.Instance.NID)
            {
                return;
            }

            // Any drop in HP flashes the head icon.
            if (percent < oldPercent) {
                _hud.HeadFlash(true);
            }

            // The frame flashes on a large single hit or on low HP. Example with FlashValue 0.2
            // and FlashValue2 0.3: 0.9→0.6 flashes because of the 0.3 drop, and 0.35→0.28 flashes
            // because it falls below 0.3.
            if (oldPercent - percent > GameManager.Instance.LateGameConst.FlashValue || percent < GameManager.Instance.LateGameConst.FlashValue2) {
                _hud.FrameFlash(true);
            }
            // The HP tip shows once per profile and is recorded under "HP_TIP". It needs single
            // play, both tutorials finished, the fight not over, no revive window, HP above 0.02
            // and at most HpTipValue, and no rage tip running.
            if (!GameManager.Instance.PlayerProfile.TutorialTip.ContainsKey("HP_TIP") && GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay
                && TutorialManager.Instance.IsTutorialLevelFinish && TutorialManager.Instance.IsTutorialUIFInish && !_isOver
                && !_resureWindow.IsShowing() && percent > 0.02f && percent <= GameManager.Instance.LateGameConst.HpTipValue
                && !_inRageTip) {
                GameManager.Instance.PlayerProfile.TutorialTip.Add("HP_TIP", 1);
                StartHpTip();
            }
        }
    }

    /// <summary>
    /// Uses the same once-per-profile rule as the HP tip, recorded under "RAGE_TIP". It triggers
    /// when rage is at or below RageTipValue and is blocked while the HP tip runs.
    /// </summary>
    public void OnPowerPointChange(int nid, float percent) {
        if (_hud != null) {
            _hud.changeEnergyValue(nid, percent);
            if (!GameManager.Instance.PlayerProfile.TutorialTip.ContainsKey("RAGE_TIP") && GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay && TutorialManager.Instance.IsTutorialLevelFinish && TutorialManager.Instance.IsTutorialUIFInish && !_isOver
                && !_resureWindow.IsShowing() && percent <= GameManager.Instance.LateGameConst.RageTipValue && !_inHpTip) {
                GameManager.Instance.PlayerProfile.TutorialTip.Add("RAGE_TIP", 1);
                StartCoroutine(ReadyRageTip());
            }
        }
    }

    /// <summary>
    /// In PvP the XP bar shows stamina percent instead of experience.
    /// </summary>
    public void OnStaminaPointChange(int nid, float percent) {
        if (NetworkManager.Instance.IsPVPEnabled) {
            if (_hud != null) {
                _hud.SetXpPrecent(percent);
            }
        }
    }
	
	private HardModeConf _hardModeConfData;

    private bool _playerAcceptInput = true;
    private bool _isSpawnEnemyEnabled = true;
    /// <summary>
    /// Four timer slots. CheatAddSeconds writes slot 1, and Timers returns the array itself.
    /// </summary>
    private float[] _timers = new float[4];
    private List<ActionController> _enemys = new List<ActionController>();
    private List<GameObject> _players = new List<GameObject>();
	private List<ActionController> _playerControllers= new List<ActionController>();
    public List<GameObject> Players
    {
        get { return _players; }
    }
    public List<ActionController> PlayerControllers
    {
        get { return _playerControllers; }
    }
    public bool IsLevelStart
    {
        get { return _isLevelStart; }
        set { _isLevelStart = value; }
    }

    bool _isLevelStart = false;
    bool _showPlayerIndicator = false;
 


    /// <summary>
    /// Three source values; _fromButton starts at 1, which matches FROM_INVENTORY.
    /// </summary>
    int FROM_NEXT = 3;
    int FROM_SKILL = 2;
    int FROM_INVENTORY = 1;

    int _fromButton = 1;
	 
	int _dragonCrystalWaveId = 0;
	bool _dragonCryStalFlag = false;
	bool _dragonNomalEnemy = false;
	bool _spawnOneCrystalFlag = false;
	int _needMoreCrystal = 0;
	
	bool _showChargeUnlock = false;
	
	public GameObject _chargeUnlockTipText;
	public GameObject _hpTipText;
	public GameObject _rageTipText;
	public GameObject _hpTipArrow;
	public GameObject _rageTipArrow;
	
	int _nextCrystalPos = 0;
	
	/// <summary>
	/// These two flags stop the HP tip and the rage tip from starting together: each tip's start
	/// condition requires the other flag to be false.
	/// </summary>
	bool _inHpTip = false;
	bool _inRageTip = false;
	GameObject _hpTipObj;
	GameObject _hpTipArrowObj;
	GameObject _rageTipObj;
	GameObject _rageTipArrowObj;
	Camera _mainCamera;
	Camera _uiCamera;
	
	int _CameraCutSceneStep = 0;
	
    private bool _canAddHp = true;
    private bool _canAddMana = true;

    public int _hpPotionAmount = 0;
    public int _ragePotionAmount = 0;

	float _lowerHpFlashTimer = 1.5f;
	
	/// <summary>
	/// Starts empty and is written only through the write-only GangnanMusic setter.
	/// </summary>
	string _gangnanMusic = string.Empty;
}
