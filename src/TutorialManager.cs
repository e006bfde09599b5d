/*
 * Runs scripted tutorials from three asset tables. In tutorial levels, each enabled Tutorial polls
 * its enter conditions every combat frame and runs its enter actions once they hold; it then polls
 * its exit conditions and runs its exit actions. Outside tutorial levels, a player death can pop a
 * revive hint from the game table, and menu hints are shown and hidden by id from the UI table.
 * Game code reports pickups, chest breaks, triggers, button presses and kills to the singleton,
 * which passes them on through delegates that conditions subscribe to only while being checked.
 * Finish flags are static and are persisted with per-hint show counts through Save and Load.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Kinds of out-of-level hint; OnPlayerDie and OnReviveButton act only on revive.
/// </summary>
public enum TutorialGameType
{
    revive, // 复活
}

/// <summary>
/// One out-of-level hint row; _id keys its entry in the saved count dictionary, and after _maxTimes
/// showings that entry is marked finished.
/// </summary>
[Serializable]
public class TutorialGame
{
    public string _id = "NA";
    public bool _enable = true;
    public TutorialGameType _type;
    /// <summary>
    /// With the default of 3, the third showing marks the hint finished, so OnPlayerDie shows it at
    /// most three times.
    /// </summary>
    public int _maxTimes = 3;

    // Common
    public string _strId = "NA";
    public float _percent;                                          // 位置
    public GameObject _textPrefab;                                              // UI
    public float _time;                                                         // 时间

    // UI
    public GameObject _uiPrefab;                                            // UI
}

/// <summary>
/// Per-hint progress stored under the hint's _id; created in EnterTutorialGame and round-tripped by
/// SaveDictionary and LoadDictionary.
/// </summary>
public class TutorialGameSave
{
    public bool _finish;
    public int _times;
}

/// <summary>
/// Asset holding the hint rows that OnPlayerDie scans in array order.
/// </summary>
public class TutorialDataGame : ScriptableObject
{
    public TutorialGame[] _tutorials;

    public TutorialGame[] Tutorials
    {
        get
        {
            return _tutorials;
        }
    }
}

/// <summary>
/// One gate of a Tutorial. Event kinds become true when a manager delegate fires while subscribed
/// between BeginCheck and EndCheck; polled kinds are evaluated in Check. _isOK only turns false
/// again through Reset or, for tutorial_id, through Check.
/// </summary>
[Serializable]
public class TutorialCondition
{
    public ConditionType _type;
    public string _valueStr = "NA";
    public int _valueInt;
    /// <summary>
    /// Realtime stamp taken by BeginCheck for timer conditions; Check measures elapsed seconds from
    /// it.
    /// </summary>
    private float _beginTime;

    private bool _isOK;
    public bool IsOk
    {
        get
        {
            return _isOK;
        }
    }

    /// <summary>
    /// Clears the result and the timer start but leaves any event subscription in place, so a
    /// condition between BeginCheck and EndCheck keeps listening.
    /// </summary>
    public void Reset()
    {
        _isOK = false;
        _beginTime = 0.0f;
    }
   
    /// <summary>
    /// Subscribes the handler matching _type to the manager delegate, or stamps the start time for
    /// timer; polled kinds need no setup. Pair it with EndCheck on the same condition, or the
    /// handler stays attached and can still set _isOK.
    /// </summary>
    public void BeginCheck()
    {
        if (_type == ConditionType.pickup_money)
        {
            TutorialManager.Instance.OnEventPickMoney += OnEventPickMoney; 
        }
        else if (_type == ConditionType.pickup_weapon)
        {
            TutorialManager.Instance.OnEventPickWeapon += OnEventPickWeapon; 
        }
        else if (_type == ConditionType.destroy_box)
        {
            TutorialManager.Instance.OnEventDestroyChest += OnEventDestroyBox; 
        }
        else if (_type == ConditionType.press_button)
        {
            TutorialManager.Instance.OnEventPressButton += OnEventPressButton;
        }
        else if (_type == ConditionType.trigger_id)
        {
            TutorialManager.Instance.OnEventTrigger += OnEventTrigger;
        }
        else if (_type == ConditionType.timer)
        {
            // Realtime is not affected by Time.timeScale, so a paused game does not stop the
            // timer.
            _beginTime = Time.realtimeSinceStartup; 
        }
    }

    /// <summary>
    /// Removes the same handler BeginCheck added; timer and polled kinds have nothing to undo.
    /// </summary>
    public void EndCheck()
    {
        if (_type == ConditionType.pickup_money)
        {
            TutorialManager.Instance.OnEventPickMoney -= OnEventPickMoney; 
        }
        else if (_type == ConditionType.pickup_weapon)
        {
            TutorialManager.Instance.OnEventPickWeapon -= OnEventPickWeapon; 
        }
        else if (_type == ConditionType.destroy_box)
        {
            TutorialManager.Instance.OnEventDestroyChest -= OnEventDestroyBox; 
        }
        else if (_type == ConditionType.press_button)
        {
            TutorialManager.Instance.OnEventPressButton -= OnEventPressButton;
        }
        else if (_type == ConditionType.trigger_id)
        {
            TutorialManager.Instance.OnEventTrigger -= OnEventTrigger;
        }
    }

    /// <summary>
    /// Only the button id stored in _valueInt sets the result; any other id leaves it unchanged.
    /// </summary>
    public void OnEventPressButton(int id)
    {
        if (id == (int)_valueInt)
            _isOK = true;
    }

    public void OnEventTrigger(int id)
    {
        if (id == (int)_valueInt)
            _isOK = true;
    }

    /// <summary>
    /// Any single pickup satisfies it; there is no count.
    /// </summary>
    public void OnEventPickMoney()
    {
        _isOK = true;
    }

    public void OnEventPickWeapon()
    {
        _isOK = true;
    }

    public void OnEventDestroyBox()
    {
        _isOK = true;
    }

    /// <summary>
    /// Polled conditions. kill_number, timer and auto_Complete latch true once met, but
    /// tutorial_id follows the current state and can turn false again.
    /// </summary>
    public void Check()
    {
        // Compares against the manager's kill total, which ResetTutorialLevel zeroes; with
        // _valueInt 3, the third OnKillEnemy call makes it true on the next Check.
        if (_type == ConditionType.kill_number)
        {
            if (TutorialManager.Instance.TotalKill >= _valueInt)
            {
                _isOK = true;
            }
        }
        else if (_type == ConditionType.tutorial_id)
        {
            _isOK = TutorialManager.Instance.IsFinish(_valueStr);
        }
        else if (_type == ConditionType.timer)
        {
            // Example: started at 10.0 with _valueInt 5, it becomes true on the first Check at or
            // after 15.0 seconds.
            if (Time.realtimeSinceStartup - _beginTime >= _valueInt)
            {
                _isOK = true;
            }
        }
        else if (_type == ConditionType.auto_Complete)
        {
            _isOK = true;
        }
    }
}

/// <summary>
/// HUD visibility flags handed whole to CombatController.SetHudState by a hud action; every flag
/// defaults to true.
/// </summary>
[Serializable]
public class HudState
{
    public bool _head = true;
    public bool _sc = true;
    public bool _hc = true;
    public bool _pause = true;
    public bool _bag = true;
    public bool _mana = true;
    public bool _hp = true;
    public bool _skill_1 = true;
    public bool _skill_2 = true;
    public bool _skill_3 = true;
    public bool _skill_4 = true;
    public bool _attack = true;
    public bool _special = true;
}

/// <summary>
/// One step run by DoActions; which fields matter depends on _type.
/// </summary>
[Serializable]
public class TutorialAction
{
    public ActionType _type;
    public string _strId = "NA";        // show_text destroy_text
    /// <summary>
    /// Used instead of _strId when a gamepad is enabled and this value is neither "NA" nor empty.
    /// </summary>
    public string _strIdGamepad = "NA";
    /// <summary>
    /// Message duration for show_text, auto-hide delay for show_ui, and wait before removal for
    /// destroy_ui.
    /// </summary>
    public float _time;                 // show_* hide_*
    public HudState _hud;
    public GameObject _uiPrefab;
}

/// <summary>
/// Level tutorial state machine: it stays idle until every enter condition holds, is then active
/// until every exit condition holds, and is then finished. Other tutorials read Finish through
/// tutorial_id conditions via TutorialManager.IsFinish.
/// </summary>
[Serializable]
public class Tutorial
{
    public string _id = "NA";
    public bool _enable = true;
    private bool _finish;
    private bool _active;

    /// <summary>
    /// Empty by default, so a tutorial with no enter conditions activates on its first Update.
    /// </summary>
    public TutorialCondition[] _enterConditions = new TutorialCondition[0];
    public TutorialAction[] _enterActions = new TutorialAction[0];
    public TutorialCondition[] _exitConditions = new TutorialCondition[0];
    public TutorialAction[] _exitActions = new TutorialAction[0];

    /// <summary>
    /// Returns the tutorial to idle and clears all condition results; subscriptions are not
    /// touched.
    /// </summary>
    public void Reset()
    {
        _finish = false;
        _active = false;
        foreach (TutorialCondition condition in _enterConditions)
        {
            condition.Reset();
        }
        foreach (TutorialCondition condition in _exitConditions)
        {
            condition.Reset();
        }
    }

    /// <summary>
    /// BeginTutorial calls this once for each unfinished enabled tutorial, so event conditions can
    /// start latching before Update polls them.
    /// </summary>
    public void BeginEnterCheck()
    {
        foreach (TutorialCondition condition in _enterConditions)
        {
            condition.BeginCheck();
        }
    }
    public void EndEnterCheck()
    {
        foreach (TutorialCondition condition in _enterConditions)
        {
            condition.EndCheck();
        }
    }

    /// <summary>
    /// Called only from Update after activation, so exit timers count from the moment the tutorial
    /// enters.
    /// </summary>
    public void BeginExitCheck()
    {
        foreach (TutorialCondition condition in _exitConditions)
        {
            condition.BeginCheck();
        }
    }
    public void EndExitCheck()
    {
        foreach (TutorialCondition condition in _exitConditions)
        {
            condition.EndCheck();
        }
    }

    /// <summary>
    /// Calls Check on every condition without stopping early, so all polled ones refresh each
    /// frame. The result is true only if all are OK, and true for an empty array.
    /// </summary>
    public bool EnterCheck()
    {
        bool ok = true;
        foreach (TutorialCondition condition in _enterConditions)
        {
            condition.Check();
            if (!condition.IsOk)
            {
                ok = false;
            }
        }
        return ok;
    }

    public bool ExitCheck()
    {
        bool ok = true;
        foreach (TutorialCondition condition in _exitConditions)
        {
            condition.Check();
            if (!condition.IsOk)
            {
                ok = false;
            }
        }
        return ok;
    }

    /// <summary>
    /// Called every combat frame by TutorialManager.Update. In each branch, listeners are removed
    /// before the state flag changes.
    /// </summary>
    public void Update()
    {
        if (_finish)
        {
            return;
        }

        if (_active)
        {
            // 退出新手关卡
            if (ExitCheck())
            {
                // 退出新手关卡
                EndExitCheck();
                _finish = true;
                TutorialManager.Instance.ExitTutorialLevel(this);
            }
        }
        else
        {
            // 进入新手关卡
            if (EnterCheck())
            {
                // 进入新手关卡
                EndEnterCheck();
                _active = true;
                // Exit listeners are attached only after the enter actions have run, so an event
                // raised during those actions does not count toward exit.
                TutorialManager.Instance.EnterTutorialLevel(this);
                BeginExitCheck();
            }
        }
    }

    /// <summary>
    /// The setter lets callers mark a tutorial finished without running its exit actions;
    /// BeginTutorial and Update skip finished tutorials.
    /// </summary>
    public bool Finish
    {
        get
        {
            return _finish;
        }
        set
        {
            _finish = value;
        }
    }
}

/// <summary>
/// Asset holding the level tutorials that the manager iterates in array order.
/// </summary>
public class TutorialDataLevel : ScriptableObject
{
    public Tutorial[] _tutorials;

    public Tutorial[] Tutorials
    {
        get
        {
            return _tutorials;
        }
    }
}

/// <summary>
/// Menu hint row looked up by _id in EnterTutorialUI and ExitTutorialUI.
/// </summary>
[Serializable]
public class TutorialUI
{
    public string _id;
    public string _strId;
    public string _strIdGamepad;
    public GameObject _textPrefab;
    public GameObject _uiPrefab;
}

public class TutorialDataUI : ScriptableObject
{
    public TutorialUI[] _tutorials;

    public TutorialUI[] Tutorials
    {
        get
        {
            return _tutorials;
        }
    }
}

/// <summary>
/// Singleton kept across scene loads. Each tutorial area has an instance flag saying whether it
/// should run now and a static flag saying it is done. The static flags survive a replaced instance
/// and are the ones Save and Load persist.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    // 新手流程部分
    public TutorialDataLevel _tutorialDataLevel;
    public TutorialDataGame _tutorialDataGame;
    public TutorialDataUI _tutorialDataUI;

    // 玩家提示
    public TutorialTip _tutorialTip;

    // 是否需要显示简易强化的按钮
    private bool _isTutorialUpgradeFail = false;
    private static bool _isTutorialUpgradeFailFinish = false;
    // 是否可以显示格挡教程
    private bool _isTutorialBlock = false;
    private static bool _isTutorialBlockFinish = false;
    // 是否可以显示推荐
    private static bool _isTutorialAPFinished = false;
    // 是否可以显示推荐
    private static bool _isTutorialPvPFinished = false;
    // 是否需要显示闪光弹的教程
    private bool _isTutorialSkill = false;
    private static bool _isTutorialSkillFinish = false;
    // 是否需要显示武器图腾的主界面
    private bool _isTutorialUI = false;
    private static bool _isTutorialUIFinish = false;
    private static bool _isTutorialLevelFinish = false;
    private bool _isTutorialLevel = false;

    #region 属性
    /// <summary>
    /// Id of the last menu hint started by EnterTutorialUI; exiting the hint does not clear it.
    /// </summary>
    public string CurTutorialUIId
    {
        get
        {
            return _curTutoriaUIId;
        }
    }

    public bool IsTutorialUpgradeFail
    {
        get
        {
            return _isTutorialUpgradeFail;
        }
        set
        {
            _isTutorialUpgradeFail = value;
        }
    }

    public bool IsTutorialUpgradeFailFinish
    {
        get
        {
            return _isTutorialUpgradeFailFinish;
        }
        set
        {
            _isTutorialUpgradeFailFinish = value;
        }
    }    

    public bool IsTutorialBlock
    {
        get
        {
            return _isTutorialBlock;
        }
        set
        {
            _isTutorialBlock = value;
        }
    }    

    public bool IsTutorialBlockFinish
    {
        get
        {
            return _isTutorialBlockFinish;
        }
        set
        {
            _isTutorialBlockFinish = value;
        }
    }

    public bool IsTutorialAPFinished
    {
        get
        {
            return _isTutorialAPFinished;
        }
        set
        {
            _isTutorialAPFinished = value;
        }
    }

    public bool IsTutorialPvPFinished
    {
        get
        {
            return _isTutorialPvPFinished;
        }
        set
        {
            _isTutorialPvPFinished = value;
        }
    }

    public bool IsTutorialSkill
    {
        get
        {
            return _isTutorialSkill;
        }
        set
        {
            _isTutorialSkill = value;
        }
    }    

    public bool IsTutorialSkillFinish
    {
        get
        {
            return _isTutorialSkillFinish;
        }
        set
        {
            _isTutorialSkillFinish = value;
        }
    }    

    /// <summary>
    /// Once the UI finish flag is set, reading returns false and also clears the instance flag.
    /// </summary>
    public bool IsTutorialUI
    {
        get
        {
            if (_isTutorialUIFinish)
            {
                _isTutorialUI = false;
            }
            return _isTutorialUI;
        }
        set
        {
            _isTutorialUI = value;
        }
    }

    public bool IsTutorialUIFInish
    {
        get
        {
            return _isTutorialUIFinish;
        }
        set
        {
            _isTutorialUIFinish = value;
        }
    }

    public bool IsTutorialLevelFinish
    {
        get
        {
            return _isTutorialLevelFinish;
        }
        set
        {
            _isTutorialLevelFinish = value;
        }
    }

    public bool IsTutorialLevel
    {
        get
        {
            return _isTutorialLevel;
        }
        set
        {
            _isTutorialLevel = value;
        }
    }

    /// <summary>
    /// Number of OnKillEnemy calls since the last ResetTutorialLevel, read by kill_number
    /// conditions.
    /// </summary>
    public int TotalKill
    {
        get
        {
            return _totalKill;
        }
    }
    #endregion

    #region 缓存
    private string _curTutoriaUIId = string.Empty;

    private bool _enable = true;
    // 静态访问
    private static TutorialManager _instance = null;
    /// <summary>
    /// Keyed by TutorialGame._id; static, so counts carry across instances and through Save and
    /// Load.
    /// </summary>
    private static Dictionary<string, TutorialGameSave> _tutorialGameSave = new Dictionary<string, TutorialGameSave>();

    // world space UI prefab
    private GameObject _textObject;
    private SpriteText _spriteText;
    /// <summary>
    /// A single slot shared by level UI, revive hint UI and menu hint UI. Creating a new object
    /// replaces the reference, and each hide coroutine destroys whatever the slot holds when its
    /// wait ends.
    /// </summary>
    private GameObject _uiObject;


    // 新手流程开始了没有
    private bool _start = false;
    // 杀的敌人个数
    private int _totalKill = 0;
    // 当前处于游戏暗示状态
    private TutorialGame _currentTutorialGame = null;
    /// <summary>
    /// Limits revive hints to one per BeginTutorial call.
    /// </summary>
    private int _playerDieTimes = 0;
    #endregion


    /// <summary>
    /// 事件触发
    /// </summary>
    #region 事件
    public System.Action OnEventDestroyChest;
    /// <summary>
    /// These delegates are the only path from game events to conditions. Each On* forwarding method
    /// below invokes one, and FinishTutorialLevel sets all of them to null.
    /// </summary>
    public System.Action OnEventPickMoney;
    public System.Action OnEventPickWeapon;
    public System.Action<int> OnEventTrigger;
    public System.Action<int> OnEventPressButton;
    #endregion

    /// <summary>
    /// Falls back to a scene search when the cached reference is null or points to a destroyed
    /// object; Unity's bool test catches the destroyed case. Returns null if no manager exists.
    /// </summary>
    public static TutorialManager Instance
    {
        get
        {
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(TutorialManager)) as TutorialManager;
            }

            return _instance;
        }
    }

    public void Awake()
    {
        // The most recent Awake takes the singleton slot.
        _instance = this;
        DontDestroyOnLoad(this);
    }

    public void OnDestroy()
    {
        _instance = null; 
    }

    private void Start()
    {
        // Runs once per manager object; because the object survives scene loads, it does not run
        // again for each scene.
        ResetTutorialLevel();
    }

    /// <summary>
    /// Zeroes the kill count and resets only enabled tutorials; disabled ones keep their state.
    /// </summary>
    private void  ResetTutorialLevel ()
    {
        _totalKill = 0;
        foreach (Tutorial tutorial in _tutorialDataLevel.Tutorials)
        {

            if (!tutorial._enable)
            {
                continue;
            }
            tutorial.Reset();
        }
    }

    /// <summary>
    /// 战斗场景开始使用
    /// </summary>
    public void BeginTutorial()
    {
        // Call at battle start after IsTutorialLevel is set. In a tutorial level it subscribes the
        // enter conditions of unfinished tutorials; otherwise it clears the revive hint state so
        // one hint may show again.
        if (!_enable)
        {
            return;
        }

        _start = true;

        if (_isTutorialLevel)
        {
            foreach (Tutorial tutorial in _tutorialDataLevel.Tutorials)
            {
                if (!tutorial._enable)
                {
                    continue;
                }

                if (tutorial.Finish)
                {
                    continue;
                }

                tutorial.BeginEnterCheck();
            }
        }
        else
        {
            _currentTutorialGame = null;
            _playerDieTimes = 0;
        }
    }

    /// <summary>
    /// Shows at most one revive hint per battle. Only the first enabled revive row is considered:
    /// if its save is finished nothing shows, and later revive rows are never reached.
    /// </summary>
    public void OnPlayerDie()
    {
        if (_isTutorialLevel)
        {
            return;
        }

        // 当前正在弹框，不在检测
        if (_currentTutorialGame != null)
        {
            return;
        }

        // 每次只能弹一次
        if (_playerDieTimes > 0)
        {
            return;
        }
        // Counted before the lookup, so a death that shows nothing still uses up this battle's
        // chance.
        _playerDieTimes++;

        foreach (TutorialGame tutorialGame in _tutorialDataGame._tutorials)
        {
            if (!tutorialGame._enable)
            {
                continue;
            }

            if (tutorialGame._type == TutorialGameType.revive)
            {
                string id = tutorialGame._id;
                TutorialGameSave gameSave = GetTutorialGameSave(id);

                if (gameSave != null)
                {
                    if (gameSave._finish)
                    {
                        return;   
                    }
                }

                // gameSave is null the first time this id is seen; EnterTutorialGame creates the
                // entry.
                EnterTutorialGame(tutorialGame, gameSave);
                return;
            }
        }
    }

    public TutorialGameSave GetTutorialGameSave(string id)
    {
        if (_tutorialGameSave.ContainsKey(id))
        {
            return _tutorialGameSave[id];
        }

        return null;
    }

    /// <summary>
    /// Counts a showing, then shows the hint. Example with _maxTimes 3: the first call creates
    /// times 1, the second makes 2, and the third makes 3 and sets finish. That third showing still
    /// happens, and afterwards OnPlayerDie stops at the finished check.
    /// </summary>
    public void EnterTutorialGame(TutorialGame tutorialGame, TutorialGameSave gameSave)
    {
        if (gameSave == null)
        {
            gameSave = new TutorialGameSave();
            gameSave._finish = false;
            gameSave._times = 1;
        }
        else
        {
            gameSave._times++;
        }

        if (gameSave._times >= tutorialGame._maxTimes)
        {
            gameSave._finish = true;
        }

        // Stored back so that a new entry is kept and OnReviveButton can index it by _id.
        _tutorialGameSave[tutorialGame._id] = gameSave;
        _currentTutorialGame = tutorialGame;
        ShowTutorialGame(tutorialGame);
    }

    /// <summary>
    /// Closes an open revive hint at once. Choosing revive also marks it finished so it never shows
    /// again; declining only closes it, leaving the count to decide.
    /// </summary>
    public void OnReviveButton(bool revive)
    {
        // 战斗中的
        if (_isTutorialLevel)
        {
            return;
        }

        if (_currentTutorialGame == null)
        {
            return;
        }

        if (_currentTutorialGame._type != TutorialGameType.revive)
        {
            return;
        }

        StartCoroutine(HideTutorialGame(0f));

        if (revive)
        {
            // The entry exists because EnterTutorialGame stored it before setting
            // _currentTutorialGame.
            _tutorialGameSave[_currentTutorialGame._id]._finish = true;
        }
    }

    public void OnDestroyChest()
    {
        if (OnEventDestroyChest != null)
        {
            OnEventDestroyChest();
        }
    }

    public void OnPickupMoeny()
    {
        if (OnEventPickMoney != null)
        {
            OnEventPickMoney();
        }
    }

    public void OnPickupWeapon()
    {
        if (OnEventPickWeapon != null)
        {
            OnEventPickWeapon();
        }
    }
    
    /// <summary>
    /// Forwards the id to trigger_id conditions, which compare it with their _valueInt.
    /// </summary>
    public void OnTrigger(int id)
    {
        if (OnEventTrigger != null)
        {
            OnEventTrigger(id);
            if (id >= 3)
                OnEventPickMoney = null;
        }
    }

    public void OnKillEnemy()
    {
        _totalKill++;
    }

    /// <summary>
    /// Static callback with a trigger signature; only triggerId is used, and it goes to the current
    /// _instance.
    /// </summary>
    public static void HandleTrigger(Collider me, Collider other, int triggerId, TRIGGER_STATE state)
    {
        _instance.OnTrigger(triggerId);
    }

    /// <summary>
    /// Outside tutorial levels, button 3 with a revive hint open closes the hint and marks it
    /// finished, as accepting revive does. If no hint is open, that case returns before
    /// press_button conditions receive the id.
    /// </summary>
    public void OnPressButton(int id)
    {
        if (!_isTutorialLevel && (int)id == 3) // 躲闪
        {
            if (_currentTutorialGame == null)
            {
                return;
            }

            if (_currentTutorialGame._type != TutorialGameType.revive)
            {
                return;
            }

            StartCoroutine(HideTutorialGame(0f));
            _tutorialGameSave[_currentTutorialGame._id]._finish = true;
        }

        if (OnEventPressButton != null)
        {
            OnEventPressButton(id);
        }
    }

    /// <summary>
    /// Polls only after BeginTutorial, in a tutorial level, and while GameManager is in COMBAT.
    /// Timer conditions measure realtime, so time spent outside combat still counts once polling
    /// resumes.
    /// </summary>
    void Update()
    {
        if (!_enable)
        {
            return;
        }

        if (_start && _isTutorialLevel && GameManager.Instance.CurrentState == GameManager.State.COMBAT)
        {
            foreach (Tutorial tutorial in _tutorialDataLevel.Tutorials)
            {
                if (!tutorial._enable)
                {
                    continue;
                }

                if (tutorial.Finish)
                {
                    continue;
                }
                tutorial.Update();
            }
        }
    }

    /// <summary>
    /// The first enabled tutorial with a matching id decides; an unknown or disabled id reads as
    /// not finished.
    /// </summary>
    public bool IsFinish(string id)
    {
        foreach (Tutorial tutorial in _tutorialDataLevel.Tutorials)
        {
            if (!tutorial._enable)
            {
                continue;
            }

            if (tutorial._id.Equals(id))
            {
                return tutorial.Finish;
            }
        }

        return false;
    }

    /// <summary>
    ///  新手关卡相关
    /// </summary>
    /// <param name="tutorial"></param>
    public void EnterTutorialLevel(Tutorial tutorial)
    {
        DoActions(tutorial._enterActions);
    }

    /// <summary>
    /// Reports the tutorial id to PluginManager before running the exit actions; this path passes
    /// false, while ExitTutorialUI passes true.
    /// </summary>
    public void ExitTutorialLevel(Tutorial tutorial)
    {
        PluginManager.Instance.trackTutorial(tutorial._id, false); 
        DoActions(tutorial._exitActions);
    }
    /// <summary>
    /// Runs the actions in array order; types not listed here are ignored.
    /// </summary>
    public void DoActions(TutorialAction[] _actions)
    {
        foreach (TutorialAction _action in _actions)
        {
            if (_action._type == ActionType.hud)
            {
                SetHudState(_action._hud);
            }
            else if (_action._type == ActionType.show_text)
            {
                // Gamepad text is used only when a gamepad is enabled and a gamepad id is set;
                // both "NA" and an empty value fall back to _strId.
                if (GamePadManager.Instance.GamePadEnabled && _action._strIdGamepad != "NA" && _action._strIdGamepad != string.Empty)
                {
                    MessageController.Instance.AddMessage(LanguageTextManager.GetString(_action._strIdGamepad), _action._time);
                }
                else
                {
                    MessageController.Instance.AddMessage(LanguageTextManager.GetString(_action._strId), _action._time);
                }
            }
            else if (_action._type == ActionType.show_ui)
            {
                ShowTutorialLevel(_action._uiPrefab, _action._time);
            }
            else if (_action._type == ActionType.destroy_text)
            {
                // Uses the same selection as show_text, so the removal looks up the same localized
                // string that was added.
                if (GamePadManager.Instance.GamePadEnabled && _action._strIdGamepad != "NA" && _action._strIdGamepad != string.Empty)
                {
                    MessageController.Instance.RemoveMessage(LanguageTextManager.GetString(_action._strIdGamepad));
                }
                else
                {
                    MessageController.Instance.RemoveMessage(LanguageTextManager.GetString(_action._strId));
                }
            }
            else if (_action._type == ActionType.destroy_ui)
            {
                StartCoroutine(HideTutorialLevel(_action._time));
            }
            else if (_action._type == ActionType.show_move)
            {
                CombatController.Instance._joyStick.TutorialShow();
            }
            else if (_action._type == ActionType.hide_move)
            {
                CombatController.Instance._joyStick.TutourialHide();
            }
            else if (_action._type == ActionType.show_skill1)
            {
                CombatController.Instance._buttonInput.PlayParticle(ButtonInput.BUTTONID.SKILL1);
            }
            else if (_action._type == ActionType.destroy_skill1)
            {
                // destroy_skill1 and destroy_attack both call this same stop method.
                CombatController.Instance._buttonInput.StopPartilce();
            }
            else if (_action._type == ActionType.show_attack)
            {
                CombatController.Instance._buttonInput.PlayParticle(ButtonInput.BUTTONID.ATTACK);
            }
            else if (_action._type == ActionType.destroy_attack)
            {
                CombatController.Instance._buttonInput.StopPartilce();
            }
        }
    }

    private void SetHudState(HudState hudState)
    {
        // Skipped when no CombatController exists.
        if (CombatController.Instance != null)
        {
            CombatController.Instance.SetHudState(hudState);
        }
    }

    /// <summary>
    /// A null prefab does nothing. A time of zero or less leaves the object in place until a
    /// destroy_ui action or FinishTutorialLevel hides it.
    /// </summary>
    private void ShowTutorialLevel(GameObject uiPrefab, float time)
    {
        if (uiPrefab != null)
        {
            _uiObject = Instantiate(uiPrefab) as GameObject;

            if (time > 0.0f)
            {
                StartCoroutine(HideTutorialLevel(time));
            }
        }
    }

    private IEnumerator HideTutorialLevel(float time)
    {
        yield return new WaitForSeconds(time);
        // The slot may by now hold a newer object than the one this call was scheduled for; that
        // newer object is the one destroyed.
        if (_uiObject)
        {
            Destroy(_uiObject);
        }
    }

    /// <summary>
    /// Schedules removal of the level UI and drops every condition listener, so no further events
    /// reach tutorial conditions.
    /// </summary>
    public void FinishTutorialLevel(float time)
    {
        StartCoroutine(HideTutorialLevel(time));
        OnEventDestroyChest = null;
        OnEventPickMoney = null;
        OnEventPickWeapon = null;
        OnEventTrigger = null;
        OnEventPressButton = null;
    }

    /// <summary>
    /// 游戏引导相关
    /// </summary>
    /// <param name="tutorialGame"></param>
    private void ShowTutorialGame(TutorialGame tutorialGame)
    {
        // A null or empty id skips the message; the prefab is still shown.
        if (tutorialGame._strId != null && !tutorialGame._strId.Equals(String.Empty))
        {
            MessageController.Instance.AddMessage(LanguageTextManager.GetString(tutorialGame._strId), tutorialGame._time);
        }
        if (tutorialGame._uiPrefab != null)
        {
            _uiObject = Instantiate(tutorialGame._uiPrefab) as GameObject;
        }

        // A positive time closes the hint automatically; otherwise it stays until OnReviveButton
        // or button 3 closes it.
        if (tutorialGame._time > 0)
        {
            StartCoroutine(HideTutorialGame(tutorialGame._time));
        }
    }

    private IEnumerator HideTutorialGame(float time)
    {
        yield return new WaitForSeconds(time);
        if (_uiObject)
        {
            Destroy(_uiObject);
        }
        // Clearing this lets OnPlayerDie consider a hint again, though _playerDieTimes still
        // limits it to one per battle.
        _currentTutorialGame = null;
    }

    /// <summary>
    /// 对话相关
    /// </summary>
    /// <param name="id"></param>
    public void EnterTutorialUI(string id)
    {
        if (!_enable)
        {
            return;
        }

        // Menu hints are skipped once the UI, skill and upgrade-fail areas are all finished.
        if (_isTutorialUIFinish && _isTutorialSkillFinish && _isTutorialUpgradeFailFinish)
        {
            return;
        }

        // Every row with this id is started, not only the first.
        foreach (TutorialUI tutorialUI in _tutorialDataUI.Tutorials)
        {
            if (tutorialUI._id.Equals(id))
            {
                EnterTurorialUIAction(tutorialUI);
            }
        }
    }

    public void ExitTutorialUI(string id)
    {
        if (!_enable)
        {
            return;
        }

        if (_isTutorialUIFinish && _isTutorialSkillFinish && _isTutorialUpgradeFailFinish)
        {
            return;
        }

        // Every id except these four is reported to PluginManager on exit.
        if (!(id == "skill_10" || id == "skill_20" || id == "upgradeFail_10" || id == "upgradeFail_20"))
        {
            PluginManager.Instance.trackTutorial(id, true); 
        }

        foreach (TutorialUI tutorialUI in _tutorialDataUI.Tutorials)
        {
            if (tutorialUI._id.Equals(id))
            {
                ExitTurorialUIAction(tutorialUI);
            }
        }
    }

    private void EnterTurorialUIAction(TutorialUI tutorialUI)
    {
        _curTutoriaUIId = tutorialUI._id;
        // The id is recorded at once; the UI appears after a 0.1 second wait.
        StartCoroutine(ShowTutorialUI(tutorialUI, 0.1f));
    }

    private void ExitTurorialUIAction(TutorialUI tutorialUI)
    {
        StartCoroutine(HideTutorialUI(0f));
    }

    /// <summary>
    /// Destroys the current text and UI objects, then builds the new ones. Here only an empty
    /// gamepad id falls back to _strId, so "NA" is passed to LanguageTextManager as it is.
    /// </summary>
    private IEnumerator ShowTutorialUI(TutorialUI tutorialUI, float time)
    {
        yield return new WaitForSeconds(time);

        if (_textObject != null)
        {
            Destroy(_textObject);
        }

        if (_uiObject != null)
        {
            Destroy(_uiObject);
        }

        if (tutorialUI._textPrefab != null)
        {
            _textObject = Instantiate(tutorialUI._textPrefab) as GameObject;
        }

        if (_textObject != null)
        {
            _spriteText = _textObject.GetComponentInChildren<SpriteText>();
        }

        if (_spriteText != null)
        {
            if (GamePadManager.Instance.GamePadEnabled && tutorialUI._strIdGamepad != string.Empty)
            {
                _spriteText.Text = LanguageTextManager.GetString(tutorialUI._strIdGamepad);
            }
            else
            {
                _spriteText.Text = LanguageTextManager.GetString(tutorialUI._strId);
            }
        }

        if (tutorialUI._uiPrefab != null)
        {
            _uiObject = Instantiate(tutorialUI._uiPrefab) as GameObject;
        }
    }

    private IEnumerator HideTutorialUI(float time)
    {
        yield return new WaitForSeconds(time);
        if (_textObject != null)
        {
            Destroy(_textObject);
        }

        if (_uiObject != null)
        {
            Destroy(_uiObject);
        }
    }

    public void FinishTutorialUI()
    {
        // Hides the current menu hint after 0.2 seconds.
        StartCoroutine(HideTutorialUI(0.2f));
    }

    /// <summary>
    /// Marks six areas finished in the static flags, then turns off the five per-run flags through
    /// Instance.
    /// </summary>
    public static void CheatFinishTutorial()
    {
        _isTutorialLevelFinish = true;
        _isTutorialUIFinish = true;
        _isTutorialSkillFinish = true;
        _isTutorialUpgradeFailFinish = true;
        _isTutorialBlockFinish = true;
        _isTutorialAPFinished = true;

        Instance.IsTutorialUI = false;
        Instance.IsTutorialBlock = false;
        Instance.IsTutorialLevel = false;
        Instance.IsTutorialSkill = false;
        Instance.IsTutorialUpgradeFail = false;
    }

    // version 1.3
    public static void FixVersion_13()
    {
        // Runs CheatFinishTutorial when GameManager's Versions list contains VER_1 or VER_3; Load
        // calls this after reading the save.
        if (GameManager.Instance.Versions.Contains(GameManager.VER_1) || GameManager.Instance.Versions.Contains(GameManager.VER_3))
        {
            CheatFinishTutorial();
        }
    }

    /// <summary>
    /// Writes the seven finish flags under fixed keys, plus the revive counts as an array of Key,
    /// Finish and Times objects.
    /// </summary>
    public static void Save(SaveObject saveObject, SaveDocument document)
    {
        saveObject["TutorialLevelFinish"] = _isTutorialLevelFinish;
        saveObject["TutorialUIFinish"] = _isTutorialUIFinish;
        saveObject["TutorialSkillFinish"] = _isTutorialSkillFinish;
        saveObject["TutorialUpgradeFailFinish"] = _isTutorialUpgradeFailFinish;
        saveObject["TutorialBlockFinish"] = _isTutorialBlockFinish;
        saveObject["TutorialAPFinish"] = _isTutorialAPFinished;
        saveObject["TutorialPvPFinish"] = _isTutorialPvPFinished;

        SaveDictionary(saveObject, _tutorialGameSave, "TutorialGameSave");
    }

    /// <summary>
    /// A null saveObject leaves everything unchanged. Every key except TutorialLevelFinish is
    /// optional, and a missing one keeps the current static value.
    /// </summary>
    public static void Load(SaveObject saveObject, SaveDocument document)
    {
        if (saveObject == null)
        {
            return;
        }

        _isTutorialLevelFinish = (bool)saveObject["TutorialLevelFinish"];
        if (saveObject["TutorialUIFinish"] != null)
        {
            _isTutorialUIFinish = (bool)saveObject["TutorialUIFinish"];
        }
        if (saveObject["TutorialSkillFinish"] != null)
        {
            _isTutorialSkillFinish = (bool)saveObject["TutorialSkillFinish"];
        }
        if (saveObject["TutorialUpgradeFailFinish"] != null)
        {
            _isTutorialUpgradeFailFinish = (bool)saveObject["TutorialUpgradeFailFinish"];
        }
        if (saveObject["TutorialBlockFinish"] != null)
        {
            _isTutorialBlockFinish = (bool)saveObject["TutorialBlockFinish"];
        }
        if (saveObject["TutorialAPFinish"] != null)
        {
            _isTutorialAPFinished = (bool)saveObject["TutorialAPFinish"];
        }
        if (saveObject["TutorialPvPFinish"] !=null)
        {
            _isTutorialPvPFinished = (bool)saveObject["TutorialPvPFinish"];
            
        }
        // Cleared first because LoadDictionary uses Add, which throws on a key that is already
        // present.
        _tutorialGameSave.Clear();
        LoadDictionary(saveObject, _tutorialGameSave, "TutorialGameSave");

        FixVersion_13();
    }

    static private void SaveDictionary(SaveObject saveObject, Dictionary<string, TutorialGameSave> dictionary, string name)
    {
        SaveArray saveArray = new SaveArray();

        foreach (string key in dictionary.Keys)
        {
            SaveObject tutorialSaveObject = new SaveObject();

            tutorialSaveObject["Key"] = key;
            tutorialSaveObject["Finish"] = dictionary[key]._finish;
            tutorialSaveObject["Times"] = dictionary[key]._times;

            saveArray.Add(tutorialSaveObject);
        }

        saveObject[name] = saveArray;
    }

    static private void LoadDictionary(SaveObject saveObject, Dictionary<string, TutorialGameSave> dictionary, string name)
    {
        // A missing array leaves the dictionary empty after Load's Clear; each element is read as
        // Key, Finish and Times.
        if (saveObject[name] != null)
        {
            SaveArray saveArray = saveObject[name] as SaveArray;

            foreach (SaveObject tutorialSaveObject in saveArray)
            {
                string key = (string)tutorialSaveObject["Key"];
                bool finish = (bool)tutorialSaveObject["Finish"];
                int times = (int)tutorialSaveObject["Times"];

                TutorialGameSave gameSave = new TutorialGameSave();
                gameSave._finish = finish;
                gameSave._times = times;
                dictionary.Add(key, gameSave);
            }
        }
    }
}
