/*
 * Models timed promotions and drives their countdowns. PromotionData turns comma-separated date
 * strings into start and end times and keeps one signed timer. A negative value counting up toward
 * zero means the promotion has not started, a non-negative value counting down means it is
 * running, and -1 means it has ended. PromotionManager indexes the ScriptableObject list in Awake.
 * Update then ticks every non-IAP promotion plus the main IAP promotion once per elapsed real
 * second and opens the IAP promotion timer when it is active. A triggered IAP promotion's end time
 * is saved in the player profile, and TryOpenIAPPromotion prefers that saved end time over the
 * main IAP promotion's window.
 */
using UnityEngine; 
using System.Collections.Generic;
using System;
using LitJson;

[System.Serializable]
public class PotionPriceData
{
	public int _level;
	public int _price;
}

public class PotionPriceDataBase : ScriptableObject
{
	public PotionPriceData[] _dataTable;
}


[System.Serializable]
public class IAPFreeSpinsData
{
	public string _id;
	public int _freeSpins;
}
/// <summary>
/// PromotionData
/// Because xml cannot read C# datetime class, so there are need two types of property
/// one is string type as xml reading source, the other is datetime type as existing inside of the game;
/// </summary>
[System.Serializable]
public class PromotionData
{
	public string _id;           	//设置一个唯一的标识
	public string _start;        	//活动开始时间
	public string _end;          	//活动结束时间
	public float _duration;      	//活动持续时间
	public float _ratio;         	//活动数值比例
	public bool _isIAPPromotion;    //iap promotion
	
	private DateTime _startTime;	//str转换后的时间info
	private DateTime _endTime;
	/// <summary>
	/// Signed seconds: a negative value counts up to the start while _shouldAdd is set, a value of
	/// zero or more counts down to the end, and -1 means ended.
	/// </summary>
	private int _timer;				//每次有效的计时器 为正表示还在活动时间中 为负表示不在活动时间中
	private List<PromotionUI> _ui;   
	/// <summary>
	/// True while the timer is counting up toward the start. subTimer then adds instead of
	/// subtracts, and the flag clears once the start is reached.
	/// </summary>
	private bool _shouldAdd; 		//还未到开始时间 随着时间的过去增加_timer到远航启动间差值
	public PromotionData()
	{
	}
	
	/// <summary>
	/// Gets the remaining sec.
	/// </summary>
	/// <value>The remaining sec.</value>
	public int RemainingSec
	{
		get { return _timer;}
	}
	//计算一下开始时间 结束时间
	public void init()
	{
		// "0" leaves the time at default(DateTime), year 1. Otherwise the string must hold six
		// comma-separated integers in the order year, month, day, hour, minute, second. Each
		// parsed time is then moved eight hours later before being compared with UtcNow.
		if (_start == "0")
		{
			_startTime = new DateTime();
		}
		else
		{
			string[] ss = _start.Split(',');
			_startTime = new DateTime(Convert.ToInt32(ss[0]),Convert.ToInt32(ss[1]),Convert.ToInt32(ss[2]),Convert.ToInt32(ss[3]),Convert.ToInt32(ss[4]),Convert.ToInt32(ss[5]));
			_startTime = _startTime.AddHours(8);
		}
		if (_end == "0")
		{
			_endTime = new DateTime();
		}
		else
		{
			string[] ss = _end.Split(',');
			_endTime = new DateTime(Convert.ToInt32(ss[0]),Convert.ToInt32(ss[1]),Convert.ToInt32(ss[2]),Convert.ToInt32(ss[3]),Convert.ToInt32(ss[4]),Convert.ToInt32(ss[5]));
			_endTime = _endTime.AddHours(8);
		}
		
		// An IAP promotion with no fixed dates but a positive duration instead runs from the
		// moment init is called, for _duration hours.
		if(_start == "0" && _end == "0" && _isIAPPromotion && _duration > 0)
		{
			_startTime = DateTime.UtcNow;
			_endTime = _startTime.AddHours(_duration);
		}
	}
	//根据活动比例的出一个计算数值
	public int scaleInt(int number)
	{
		// Scales by _ratio and truncates toward zero, but never returns 0. For example, 3 × 0.2 =
		// 0.6 truncates to 0 and returns 1, while 10 × 1.5 returns 15.
		number = (int)(number * this._ratio);
		if (number == 0)
		{
			return 1;
		}
		return number; 
	}
	
	/// <summary>
	/// 附着UI到属性上 以便进行比例计乘
	/// </summary>
	/// <param name="ui">Ui.</param>
	public void addUI(PromotionUI ui)
	{
		if (_ui == null)
		{
			_ui = new List<PromotionUI>();
		}
		// The UI receives the current timer and ratio even when it is already attached; only the
		// second add is skipped.
		ui.onAttch(_timer,_ratio);
		foreach (PromotionUI u in _ui)
		{
			if (u == ui)
			{
				return; //已经在了不在加入
			}
		}
		_ui.Add(ui);
	}
	
	/// <summary>
	/// 取消关注
	/// </summary>
	/// <param name="ui">Ui.</param>
	public void removeUI(PromotionUI ui)
	{
		if (_ui == null)
		{
			return;	//还没有 无法移除
		}
		_ui.Remove(ui);
	}
	
	
	
	/// <summary>
	/// Gets or sets the Timer.
	/// </summary>
	/// <value>The Timer.</value>
	public int Timer
	{
		get
		{
			return this._timer;
		}
		// Setting the timer also ends any count-up toward the start, so the value is treated as a
		// countdown from then on.
		set
		{
			this._timer = value;
			this._shouldAdd = false;
		}
	}
	
	/// <summary>
	/// 计数器计数
	/// </summary>
	/// <param name="count">Count.</param>
	public void subTimer(int count)
	{
		// Counting up, the timer becomes a countdown once it reaches the start. For example, -5
		// plus five ticks reaches 0, and the timer is recomputed as the seconds from UtcNow to the
		// end. Once the timer is below zero without _shouldAdd, it stops changing, but attached
		// UIs are still notified.
		if (_shouldAdd)
		{
			_timer += count;
			if (_timer >= 0)
			{
				_shouldAdd = false;
				this._timer = (int)this._endTime.Subtract(System.DateTime.UtcNow).TotalSeconds;
			}
		}
		else if (this._timer >= 0)
		{
			this._timer -= count;
		}
		if (_ui != null)
		{
			foreach (PromotionUI ui in _ui)
			{
				ui.onChange(_timer);
			}
		}
	}

	public bool shouldSub()
	{
		// False only when the promotion has ended, which lets the manager skip ticking it.
		return _timer >= 0 || _shouldAdd;
	}

	public DateTime StartTime
	{
		get { return _startTime;}
	}

	public DateTime EndTime
	{
		get { return _endTime;}
	}

	/// <summary>
	/// The cheat override forces the result to false at -1 and to true at 1. Otherwise the
	/// promotion is active while the timer is zero or more.
	/// </summary>
	public bool isInTime()
	{
		if (CheatManager._forcePromotionState == -1)
		{
			return false;
		}
		if (CheatManager._forcePromotionState == 1)
		{
			return true;
		}
		return _timer >= 0;
	}
	
	/// <summary>
	/// Resets the timer from the wall clock. Before the start it is the negative number of seconds
	/// to the start, with count-up enabled; after the end it is -1; during the window it is the
	/// whole seconds left.
	/// </summary>
	public int getCountDownSeconds()
	{
		_shouldAdd = false;
		if (DateTime.Compare(DateTime.UtcNow,_startTime) < 0)
		{
			_timer = (int)-(this._startTime.Subtract(System.DateTime.UtcNow).TotalSeconds);
			_shouldAdd = true;					
		}
		else if(DateTime.Compare(DateTime.UtcNow,_endTime) > 0)
		{
			this._timer = -1;
		}
		else
		{
			this._timer = (int)this._endTime.Subtract(System.DateTime.UtcNow).TotalSeconds;
		}
		return _timer;
	}
	
	/// <summary>
	/// Unlike getCountDownSeconds, this returns positive seconds until the start (0 is turned into
	/// -1) and 0 after the end, and it does not change _timer.
	/// </summary>
	public int getLeftTime()
	{
		int timer = 0;
		if (DateTime.Compare(DateTime.UtcNow,_startTime) <= 0)
		{
			timer = (int)this._startTime.Subtract(System.DateTime.UtcNow).TotalSeconds;
			if(timer == 0)
				timer = -1;	
		}
		else if(DateTime.Compare(DateTime.UtcNow,_endTime) > 0)
		{
			timer = 0;
		}
		else
		{
			timer = (int)this._endTime.Subtract(System.DateTime.UtcNow).TotalSeconds;
		}
		return timer;
	}

	/// <summary>
	/// Full window length in whole seconds. With both dates at "0" and no IAP duration, this is 0.
	/// </summary>
	public int GetPromotionTotalTime()
	{
		return (int)EndTime.Subtract(StartTime).TotalSeconds;
	}
}

/// <summary>
/// PromotionDataList.
/// </summary>
public class PromotionDataList : ScriptableObject
{
	public List<PromotionData> _list;
	public List<IAPFreeSpinsData> _iapFreeSpinsList;
}


public class PromotionManager : MonoBehaviour 
{
	//活动类型的 标识
	public const string RECOMMOND_WEAPON 	= "Recommended_weapon_discount";	//推荐商店
	public const string BUFF_POITION 		= "Buff_potions_discount";			//药水
	public const string UPGRADE_SKILL_HC 	= "Upgrade_skill_discount_hc";		//技能钻石强化
	public const string UPGRADE_SKILL_SC 	= "Upgrade_skill_discount_sc";		//技能书强化
	public const string XP 					= "Multiple_exp";					//经验
	public const string BOSS_RUSH 			= "Multiple_boss_rush_reward";		//boss战
	public const string UPGRADE_HC 			= "Upgrade_equipment_discount_hc";  //金币钻石强化
	public const string UPGRADE_SC 			= "Upgrade_equipment_discount_sc";	//金币书强化
	public const string COIN 				= "Multiple_coins";					//金币
	public const string MBOX				= "Mbox_dicount_hc";				//mbox
	public const string IAP_PROMOTION		= "IAP_Promotion";					//IAP Promotion
	public const string IAP_PROMOTION_UNLOCK= "unlock_";						//IAP Promotion Unlock

	private PromotionData _xpPromotionData 		= null;				//属性快捷引用域	
	private PromotionData _coinPromotionData 	= null;
	private PromotionData _iapPromotionData 	= null;
	
	/// <summary>
	/// Non-IAP promotions by id. The id constants below are the keys, and getPromotionData throws
	/// for an id not present here.
	/// </summary>
	private	Dictionary<string, PromotionData> _map	= new Dictionary<string, PromotionData>();
	private Dictionary<string, int> _iapFreeSpinsMap = new Dictionary<string, int>();
	private Dictionary<string, PromotionData> _iapPromotionMap = new Dictionary<string, PromotionData>();
	
	public PromotionDataList _dataList; //活动数据表

	/// <summary>
	/// The fraction of a second left before the next tick. It starts at 1, so the first tick comes
	/// after one real second.
	/// </summary>
	private float _timeCounter = 1.0f;
	private float _lastTime = 0;
	private DateTime _promotionIAP_EndTime;
	private static PromotionManager _instance = null;
	
	public PromotionData XPPromotion
	{
		get {return _xpPromotionData;}
	}
	
	public PromotionData CoinPromotion
	{
		get{return _coinPromotionData;}
	}
	
	public PromotionData IAPPromotion
	{
		get{return _iapPromotionData;}
	}
	
	public static PromotionManager Instance
	{
		get{return _instance;}
	}
	
	/// <summary>
	/// Registers this component as the singleton and indexes the data list. Dictionary.Add throws
	/// on a repeated id in either map. Non-IAP promotions are initialized immediately. Among the
	/// IAP promotions, only IAP_PROMOTION is initialized here, and the others wait for
	/// ActivePromotionIAPData.
	/// </summary>
	void Awake()
	{
		_instance = this;
		_lastTime = Time.realtimeSinceStartup;
		
		foreach (PromotionData data in _dataList._list)
		{
			if(!data._isIAPPromotion)
			{	
				data.init();
				data.getCountDownSeconds();
				_map.Add(data._id,data);
			}
			else
			{
				_iapPromotionMap.Add(data._id,data);
				
				if(data._id == IAP_PROMOTION)
				{
					data.init();
					data.getCountDownSeconds();
					_iapPromotionData = data;
				}
			}
			
			if(data._id == XP)
			{	
				_xpPromotionData 	= data;
			}
			else if(data._id == COIN)
			{
				_coinPromotionData = data;
			}	
		}
		
		foreach (IAPFreeSpinsData data in _dataList._iapFreeSpinsList)
		{
			_iapFreeSpinsMap.Add(data._id,data._freeSpins);
		}
	}
	
	void Start()
	{
	
	}
	
	void Update()
	{
		// Uses real time, so the ticks continue when timeScale is 0.
		float interval = Time.realtimeSinceStartup - _lastTime;
		this._lastTime = Time.realtimeSinceStartup;
		this._timeCounter -= interval;
		if (this._timeCounter <= 0) //大于one second
		{
			int count = 0;//调用的次数
			// Converts the elapsed time into whole ticks and keeps the remainder. For example, a
			// counter of 0.3 with a 1.8 s frame drops to -1.5, the loop runs twice to reach 0.5,
			// and the tick count is 2.
			while (this._timeCounter <= 0) 
			{
				this._timeCounter++;
				count++;
			}
			
			foreach (PromotionData data in _dataList._list)
			{
				// Triggered IAP promotions other than IAP_PROMOTION are not ticked; their
				// countdown comes from the profile's saved end time.
				if(data._isIAPPromotion)
				{
					if(data._id != IAP_PROMOTION)
						continue;
				}
				
				// The cheat states pin every ticked promotion every second: -1 makes it ended, and
				// 1 makes it live with 9 seconds left after the tick.
				if (CheatManager._forcePromotionState == -1)
				{
					data.Timer = -1;
					data.subTimer( 1);
					continue;
				}
				
				if (CheatManager._forcePromotionState == 1)
				{
					data.Timer = 10;
					data.subTimer( 1);
					continue;
				}
				
				if (data.shouldSub())
				{
					data.subTimer( count);
				}

				#region promotion IAP
				if(data._id == IAP_PROMOTION)
				{
					// Reopens the IAP promotion timer whenever the main menu exists, the promotion
					// is live and the menu's promotion UI is not already active.
					if(MainMenuController.Instance != null && data.isInTime() && !MainMenuController.Instance.IsPromotionIAPAcitve)
					{
						TryOpenIAPPromotion();
					}
				}
				#endregion
			}
		}
	}
	
	public PromotionData getPromotionData(string id)
	{
		return _map[id];
	}
	
	public PromotionData GetPromotionIAPData(string id)
	{
		if(_iapPromotionMap.ContainsKey(id))
			return _iapPromotionMap[id];
		
		return null;
	}
	
	public int GetPromotionIAPFreeSpins(string product_id)
	{
		return _iapFreeSpinsMap[product_id];
	}
	
	/// <summary>
	/// Refuses, and records the conflict, if a triggered promotion is already saved or the main IAP
	/// promotion is live. Otherwise it initializes the named promotion, saves its end time to the
	/// profile and opens the timer. The id must be an IAP promotion, because GetPromotionIAPData
	/// returns null for any other id.
	/// </summary>
	public bool ActivePromotionIAPData(string id)
	{
		if(GameManager.Instance.PlayerProfile.IapPromotionEndTime.Length > 0)
		{
			PluginManager.Instance.trackPromotionIAPConflicted(id, GetPromtionIAPRemainingTime());
			return false;
		}
		
		if(Instance.IAPPromotion.isInTime())
		{
			PluginManager.Instance.trackPromotionIAPConflicted(id, Instance.IAPPromotion.RemainingSec);
			return false;
		}
		
		PromotionData data = GetPromotionIAPData(id);
		data.init();
		data.getCountDownSeconds();
		
		GameManager.Instance.PlayerProfile.IapPromotionEndTime = TimeUtils.ConvertTimeDataToSplitString(data.EndTime);
		GameManager.Instance.Save();
		
		PluginManager.Instance.trackPromotionIAPTrigger(id);
		
		return TryOpenIAPPromotion();
	}
	
	/// <summary>
	/// Seconds until the saved end time, negative once it has passed, or 0 when nothing is saved.
	/// It also caches the parsed time in _promotionIAP_EndTime.
	/// </summary>
	public int GetPromtionIAPRemainingTime()
	{
		if(GameManager.Instance.PlayerProfile.IapPromotionEndTime.Length > 0)
		{
			_promotionIAP_EndTime = TimeUtils.ConvertFromStringWithSplit(GameManager.Instance.PlayerProfile.IapPromotionEndTime,",");
			return (int)_promotionIAP_EndTime.Subtract(DateTime.UtcNow).TotalSeconds;
		}
		
		return 0;
	}
	
	public void CloseIAPPromotion()
	{
		MainMenuController.Instance.PromotionIAPTimer.stop();
		MainMenuController.Instance.PromotionIAPTimer.curTime = 0;
	}
	
	/// <summary>
	/// A positive saved remaining time wins and starts the menu timer with the special-event text.
	/// Otherwise the main IAP promotion's time left is used if it is live. If neither applies, the
	/// saved end time is cleared and false is returned. The timer and text are set only in the HOME
	/// state, but true is returned either way.
	/// </summary>
	public bool TryOpenIAPPromotion()
	{
		int startTime = Instance.GetPromtionIAPRemainingTime();
		if(startTime > 0)
		{
			if(GameManager.Instance.CurrentState == GameManager.State.HOME)
			{
				MainMenuController.Instance.PromotionIAPTimer.startTimer(Mathf.Abs(startTime));
				PromotionIAPController.Instance._message.Text = LanguageTextManager.GetString("IDS_PROMOTION_IAP_SPECIAL_EVENT_ANDROID");
			}
		}
		else
		{
			PromotionData data = Instance.IAPPromotion;
			if(data.isInTime())
			{
				startTime = data.getLeftTime();
				if(GameManager.Instance.CurrentState == GameManager.State.HOME)
				{
					MainMenuController.Instance.PromotionIAPTimer.startTimer(startTime);
					PromotionIAPController.Instance._message.Text = LanguageTextManager.GetString("IDS_PROMOTION_IAP_ANDROID");
				}
			}
			else
			{
				OnCloseIAPPromotion();
				return false;
			}
		}
		
		return true;
	}
	
	public void OnCloseIAPPromotion()
	{
		GameManager.Instance.PlayerProfile.IapPromotionEndTime = string.Empty;
		GameManager.Instance.Save();
	}
	
	[ContextMenu("TestActiveIAPPromotion")]
	public void TestActiveIAPPromotion()
	{
		ActivePromotionIAPData("unlock_tower_02_level_04_normal");
	}
	
	[ContextMenu("TestClearIAPPromotion")]
	public void TestClearIAPPromotion()
	{
		CloseIAPPromotion();
	}
}
