/*
 * Queues PvP server requests, posts them one at a time and routes each reply to the matching
 * PvPManager or GameManager handler. Public request methods build an HttpMeta with a method name
 * and parameters, requestPvP adds identity and version fields, and request appends the meta to
 * _queue. Update starts send for the head only while _isSending is false, so at most one request
 * is in flight at a time. send posts the encoded meta and then either records an error or passes
 * the parsed reply to onReceive. LateUpdate turns a recorded error into a popup, an onError call
 * or a scheduled resend. Every timer registered with this object reports back through onTimeUp,
 * which uses the id to tell the send timeout apart from the resend and wait-timeout timers.
 */
using System;
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Serves as the singleton set in Awake and as the TimerCallBack for every timer it registers. All
/// timer ids arrive at the one onTimeUp, so the delay ids (10–13), the timeout ids (20–23) and 0
/// for the send timeout must stay distinct.
/// </summary>
public class HttpManager : MonoBehaviour, TimerCallBack {

	/// <summary>
	/// none means no error is pending; LateUpdate resets _error to none every frame after handling
	/// it.
	/// </summary>
	public enum HttpError
	{
		server_error = 0,
		connect_error = 1,
		time_out = 2,
		none = 3,
	}

	private const string URL_TEST = "http://10.5.4.142:9999/v1/private/pvp";
	/// <summary>
	/// Seconds before the in-flight send is abandoned as time_out.
	/// </summary>
	private const int TIME_OUT_TIME = 60;
	/// <summary>
	/// Resend delay timer ids, also used as keys in _resendDict, so each request kind can have only
	/// one pending resend.
	/// </summary>
	private const int DELAYID_GETPVPTIME = 10;
	private const int DELAYID_GETREWARD = 11;
	private const int DELAYID_SETTLE = 12;
	private const int DELAYID_TOKEN = 13;
	private const int DELAYTIME_GETPVPTIME = 1;
	private const int DELAYTIME_GETREWARD = 1;
	private const int DELAYTIME_SETTLE = 1;
	private const int DELAYTIME_TOKEN = 1;
	/// <summary>
	/// Wait-timeout timer ids, also used as keys in _waitTimeoutDict.
	/// </summary>
	private const int TIMEOUTID_GETPVPTIME = 20;
	private const int TIMEOUTID_GETREWARD = 21;
	private const int TIMEOUTID_SETTLE = 22;
	private const int TIMEOUTID_TOKEN = 23;
	/// <summary>
	/// Seconds a sent request waits in _waitTimeoutDict before it moves to the resend stage.
	/// </summary>
	private const int TIMEOUTTIME_GETPVPTIME = 30;
	private const int TIMEOUTTIME_GETREWARD = 30;
	private const int TIMEOUTTIME_SETTLE = 15;
	private const int TIMEOUTTIME_TOKEN = 5;

	/// <summary>
	/// Awake pairs these strings by index into a one-to-one character substitution. Both strings
	/// need the same length and no repeated characters, or later pairs overwrite earlier ones.
	/// </summary>
	private const string CHAR_SET_FIRST = "+/ACBEDGFIHKJMLONQPSRUTWVYXZacbedgfihkjmlonqpsrutwvyxz";
	private const string CHAR_SET_SECOND = "._LydeYoXAuspvwxkOhTZMHCDmfNPVJBtEGUaqIgQzlRFcbijnWSrK";

	/// <summary>
	/// Stage builds use the test address when the cheat flag is set and the stage address
	/// otherwise; every other build uses the live address.
	/// </summary>
	private string URL
	{
		get
		{
			if (AppManager._isStageBuild)
			{
				if (CheatManager._useURLTest)
				{
					return URL_TEST;
				}
				else
				{
					return GameManager.Instance.LateGameConst.PVPServerAddrStage;
				}
			}
			else
			{
				return GameManager.Instance.LateGameConst.PVPServerAddrLive;
			}
		}
	}

	/// <summary>
	/// Invoked from LateUpdate with the failed request's method name and error, after any popup or
	/// resend has been scheduled.
	/// </summary>
	public System.Action<string, HttpError> onError;
	/// <summary>
	/// Requests waiting to be sent, in FIFO order; Update takes only the head.
	/// </summary>
	private LinkedList<HttpMeta> _queue = new LinkedList<HttpMeta>();
	/// <summary>
	/// Requests keyed by ResendDelayID whose delay timer will put them back into _queue.
	/// </summary>
	private Dictionary<int, HttpMeta> _resendDict = new Dictionary<int, HttpMeta>();
	/// <summary>
	/// Requests keyed by ResendTimeoutID that were sent successfully; they move to _resendDict if
	/// their timer fires before onReceive removes them.
	/// </summary>
	private Dictionary<int, HttpMeta> _waitTimeoutDict = new Dictionary<int, HttpMeta>();
	/// <summary>
	/// The request owned by the newest send coroutine; an older coroutine that finds a different
	/// value here disposes its own request and stops.
	/// </summary>
	private WWW _currentWWW;
	private string _version = string.Empty;
	private static HttpManager _instance;
	private string _macAddr;
    /// <summary>
    /// Error recorded during a frame. reportError keeps only the first one, and LateUpdate consumes
    /// it.
    /// </summary>
    private HttpError _error = HttpError.none;
	/// <summary>
	/// True while a send is in flight. It is cleared on completion, on timeout or by cancel, and
	/// clearing it lets Update start the next queued request.
	/// </summary>
	private bool _isSending;
	private bool _isTimeOut;
	private string _gcID = string.Empty;
	private float _timeOutTimer;
	/// <summary>
	/// Meta of the most recent send, which LateUpdate uses to choose between a popup and a resend.
	/// </summary>
	private HttpMeta _lastMeta;
	
	public static Dictionary<char, char> _encodeMap;
	public static Dictionary<char, char> _decodeMap;
	
	public static HttpManager Instance
	{
		get { return _instance; }
	}

	public string MacAddr
	{
		get { return _macAddr; }
	}

	/// <summary>
	/// Fetched lazily from the player service and cached. A null or empty result is stored as
	/// empty, so the next read tries again.
	/// </summary>
	public string GCID
	{
		get
		{
			if(_gcID == string.Empty)
			{
				_gcID = Zenmetor.Plugins.ASocial.PlayGameServices.GetPlayerID();
				
				if(string.IsNullOrEmpty(_gcID))
				{
					_gcID = string.Empty;
				}
			}
			return _gcID;
		}
		set{_gcID = value;}
	}

	/// <summary>
	/// Cached after the first read: the build's app version when bundles are enabled, otherwise the
	/// stage version constant.
	/// </summary>
	public string Version
	{
		get
		{	
			if(string.IsNullOrEmpty(_version))
			{
				if(AppManager.Instance != null && AppManager.Instance.BundlesEnabled)
				{
					_version = AppManager.Instance.BuildInfo.AppVersion;
				}
				else
				{
					_version = EW_CONST.PVP_SERVER_STAGE_VERSION;
				}
			}
		
			return _version;
		}
	}

	/// <summary>
	/// Registers the singleton and builds the static encode and decode maps as inverses of each
	/// other.
	/// </summary>
	void Awake()
	{
		_instance = this;
		_encodeMap = new Dictionary<char,char>();
		_decodeMap = new Dictionary<char,char>();
		for(int i=0;i<CHAR_SET_FIRST.Length;i++)
		{
			_encodeMap[CHAR_SET_FIRST[i]]=CHAR_SET_SECOND[i];
			_decodeMap[CHAR_SET_SECOND[i]]=CHAR_SET_FIRST[i];
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	// Use this for initialization
	void Start()
	{
		// Fills _gcID once at start; requestPvP reads this field directly rather than through the
		// lazy GCID property.
		_macAddr = GetUserInfo.GetMacaddress();
		_gcID = Zenmetor.Plugins.ASocial.PlayGameServices.GetPlayerID();
	}
	
	// Update is called once per frame
	void Update()
	{
		// The head is dequeued only when no send is running, and _isTimeOut is reset so the new
		// send starts clean.
		if(_queue.Count != 0 && _isSending == false)
		{
			LinkedListNode<HttpMeta> node = _queue.First;
			_isSending = true;
			_isTimeOut = false;

			StartCoroutine(send(node.Value));

			_queue.RemoveFirst();
		}
	}

	void LateUpdate()
	{
        if (_error != HttpError.none)
        {
            // A request without a resend delay id fails visibly: outside combat it shows a
            // localized tip popup, unless it was marked InBg or no PopupManager exists.
            if (_lastMeta.ResendDelayID <= 0)
            {
                if (GameManager.Instance.CurrentState != GameManager.State.COMBAT)
                {
                    string tip = string.Empty;
                    switch (_error)
                    {
                        case HttpError.connect_error: tip = "IDS_PVP_SERVER_UNABLE"; break;
                        case HttpError.server_error: tip = "IDS_PVP_SERVER_DOWN"; break;
						case HttpError.time_out: tip = "IDS_CONNECTING_TIME_OUT"; break;
						default: break;
                    }
                    Logger.log(LOG_TYPE.PvPLobby, _error + "  " + _lastMeta.getParam("method"));

                    if (!_lastMeta.InBg && PopupManager.Instance != null)
                    {							
                        ButtonConfig buttonConfig = new ButtonConfig();
                        buttonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
                        buttonConfig.script = this;
                        buttonConfig._method = "onClosePopup";
                        PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString(tip), string.Empty, string.Empty, null, null, buttonConfig, null, null);
                    }
                }
            }
            else
            {
                // A request with a resend delay id is retried silently through its resend timer
                // instead of showing a popup.
                Logger.log(LOG_TYPE.PvPLobby, _error + "  " + _lastMeta.getParam("method"));
                AddHttpToResendDict(_lastMeta);
            }
            // onError fires in both branches, even during combat.
            if(onError != null)
            {
                onError(_lastMeta.getParam("method"), _error);
            }
		}
        // Cleared unconditionally so that each error is handled only once.
        _error = HttpError.none;
	}

	/// <summary>
	/// Starts a real-time timer of ResendTimeout seconds under ResendTimeoutID. If that id is
	/// already waiting, it returns false and starts nothing.
	/// </summary>
	private bool AddHttpToWaitTimeoutDict(HttpMeta hm)
	{
		if(!_waitTimeoutDict.ContainsKey(hm.ResendTimeoutID))
		{
			TimerManager.Instance.registerReal(hm.ResendTimeout, this, hm.ResendTimeoutID, false);
			_waitTimeoutDict.Add(hm.ResendTimeoutID, hm);
            Logger.log(LOG_TYPE.PvPLobby, "http [" + hm.getParam("method") + "] added to waitTimeoutDict and will be added to resendDict in " + hm.ResendTimeout + " seconds");
			return true;
		}
		else
		{
			Logger.log(LOG_TYPE.PvPLobby, "http [" + hm.getParam("method") + "] is already in waitTimeoutDict");
			return false;
		}
	}

	/// <summary>
	/// Cancels the wait-timeout timer and drops the entry; returns false when the id is not
	/// waiting.
	/// </summary>
	private bool RemoveHttpFromWaitTimeoutDict(HttpMeta hm)
	{
		if(_waitTimeoutDict.ContainsKey(hm.ResendTimeoutID))
		{			
			TimerManager.Instance.removeEventReal(this, hm.ResendTimeoutID);
			_waitTimeoutDict.Remove(hm.ResendTimeoutID);
			Logger.log(LOG_TYPE.PvPLobby, "http [" + hm.getParam("method") + "] removed from waitTimeoutDict");
			return true;
		}
		else
		{
			Logger.log(LOG_TYPE.PvPLobby, "http [" + hm.getParam("method") + "] is not in waitTimeoutDict");
			return false;
		}
	}

	/// <summary>
	/// The first failure registers the delay timer and stores the meta. Later failures of the same
	/// object re-arm the timer and count ResendTimes until ResendTimesMax is reached, then remove
	/// the entry and its timer, which ends the retries. Example: with ResendTimes 0 and a maximum
	/// of 10, the timer is re-armed ten more times before removal.
	/// </summary>
	private bool AddHttpToResendDict(HttpMeta hm)
	{
		if(!_resendDict.ContainsKey(hm.ResendDelayID))
		{
			TimerManager.Instance.registerReal(hm.ResendDelay, this, hm.ResendDelayID, false);
			_resendDict.Add(hm.ResendDelayID, hm);
			Logger.log(LOG_TYPE.PvPLobby, "http [" + hm.getParam("method") + "] added to resendDict and will be added to queue in " + hm.ResendDelay + " seconds");
			return true;
		}
		else 
		{
			if(hm.ResendTimes < hm.ResendTimesMax)
			{
				Logger.log(LOG_TYPE.PvPLobby, "http [" + hm.getParam("method") + "] has been resent " + hm.ResendTimes + " times, and max resent times is " + hm.ResendTimesMax);
				TimerManager.Instance.registerReal(hm.ResendDelay, this, hm.ResendDelayID, false);
				hm.ResendTimes++;
				Logger.log(LOG_TYPE.PvPLobby, "http [" + hm.getParam("method") + "] is already in resendDict, and will be added to queue in " + hm.ResendDelay + " seconds");
				return false;
			}
			else
			{
				Logger.log(LOG_TYPE.PvPLobby, "http [" + hm.getParam("method") + "] has been reached max resent times: " + hm.ResendTimesMax);
				RemoveHttpFromResendDict(hm);
				return false;
			}
		}
	}

	/// <summary>
	/// Cancels the resend timer and drops the entry; returns false when the id is not pending.
	/// </summary>
	private bool RemoveHttpFromResendDict(HttpMeta hm)
	{
		if(_resendDict.ContainsKey(hm.ResendDelayID))
		{
			TimerManager.Instance.removeEventReal(this, hm.ResendDelayID);
			_resendDict.Remove(hm.ResendDelayID);
			Logger.log(LOG_TYPE.PvPLobby, "http [" + hm.getParam("method") + "] removed from resendDict");
			return true;
		}
		else
		{
			Logger.log(LOG_TYPE.PvPLobby, "http [" + hm.getParam("method") + "] is not in resendDict");
			return false;
		}
	}

	/// <summary>
	/// Called by name from the button of the error popup configured in LateUpdate.
	/// </summary>
	private void onClosePopup()
	{
		PopupManager.Instance.Close();
	}

	public void cheatClearServer()
	{
		HttpMeta hm = new HttpMeta("clear", false);
		requestPvP(hm);
	}

	/// <summary>
	/// inBg suppresses the error popup in LateUpdate.
	/// </summary>
	public void requestIsBindID(bool inBg)
	{
		HttpMeta hm = new HttpMeta("get_info", false);
		if(inBg)
			hm.InBg = true;
		requestPvP(hm);
	}

	public void requestBindID()
	{
		HttpMeta hm = new HttpMeta("bind_mac", false);
		requestPvP(hm);
	}

	/// <summary>
	/// A power request sends only power=1 and gets no resend ids, so its failures show a popup. A
	/// score request adds scores, the practice flag and, unless scores are computed locally, the
	/// opponent's rank score. It is then retried through the token timers.
	/// </summary>
	public void requestToken(bool isPower, int score, bool isPractice)
	{
		HttpMeta hm = new HttpMeta("get_token", false);
		if(isPower)
		{
			hm.addParam("power", "1");
		}
		else
		{
			hm.addParam("scores", score.ToString());
			
			if(isPractice)
			{
				hm.addParam("practice", "1");
			}
			else
			{
				hm.addParam("practice", "0");
			}

			if(PvPManager.Instance.LocalCalc)
			{
			}
			else
			{
				hm.addParam("otherscore", PvPManager.Instance.OtherRankScore.ToString());
			}

			hm.ResendDelayID = DELAYID_TOKEN;
			hm.ResendDelay = DELAYTIME_TOKEN;
			hm.ResendTimeoutID = TIMEOUTID_TOKEN;
			hm.ResendTimeout = TIMEOUTTIME_TOKEN;
		}
		requestPvP(hm);
	}

    /// <summary>
    /// Same as requestToken, but the opponent score and the gc_id come from the caller instead of
    /// PvPManager and _gcID.
    /// </summary>
    public void requestToken1(bool isPower, int score, bool isPractice, string gcid, int otherscore)
    {
        HttpMeta hm = new HttpMeta("get_token", false);
        if (isPower)
        {
            hm.addParam("power", "1");
        }
        else
        {
            hm.addParam("scores", score.ToString());

            if (isPractice)
            {
                hm.addParam("practice", "1");
            }
            else
            {
                hm.addParam("practice", "0");
            }

            if (PvPManager.Instance.LocalCalc)
            {
            }
            else
            {
                hm.addParam("otherscore", otherscore.ToString());
            }

            hm.ResendDelayID = DELAYID_TOKEN;
            hm.ResendDelay = DELAYTIME_TOKEN;
            hm.ResendTimeoutID = TIMEOUTID_TOKEN;
            hm.ResendTimeout = TIMEOUTTIME_TOKEN;
        }
        requestPvP(hm,gcid);
    }

	//only used for Simulation on pc
	private IEnumerator SimRcvTokenData()
	{
		int score = 0;
		int other = 0;
		int selfstreakbonus = 0;
		int otherstreakbonus = 0;
		print(PvPManager.Result.E_LOSE + " " + PvPManager.Instance.Score + " " + PvPManager.Instance.OtherRankScore);
		PvPManager.Instance.SimCalc(PvPManager.Result.E_LOSE, PvPManager.Instance.Score, PvPManager.Instance.OtherRankScore, ref score, ref other, ref selfstreakbonus, ref otherstreakbonus);
		int preLoseScore = score;
		HttpMeta hm = new HttpMeta("get_token", false);
		Hashtable ht = new Hashtable();
		ht.Add("hash_key", "test_token");
		ht.Add("power", "0");
		ht.Add("energy", PvPManager.Instance.LeftTimes.ToString());
		ht.Add("t","test_tokeninrank");
		ht.Add("prelosescore",preLoseScore.ToString());
		hm.RcvTable = ht;
		float delay = UnityEngine.Random.Range(0f,10f);
		print("simulate " + delay + " seconds delay");
		yield return new WaitForSeconds(delay);
		onReceive(hm);
	}

	/// <summary>
	/// Local settle sends the player's own score. Every settle variant is retried through the
	/// settle timers with a 15-second wait timeout.
	/// </summary>
	public void requestSettleLocal(int result, int score, string token)
	{
		HttpMeta hm = new HttpMeta("settle", false);
		hm.addParam("result",result.ToString());
		hm.addParam("scores", score.ToString());
		hm.addParam("token", token);
		hm.addParam("t", PvPManager.Instance.TokenInRank);
		hm.addParam("powerscore", PvPManager.Instance.PowerScore.ToString());
		hm.ResendDelayID = DELAYID_SETTLE;
		hm.ResendDelay = DELAYTIME_SETTLE;
		hm.ResendTimeoutID = TIMEOUTID_SETTLE;
		hm.ResendTimeout = TIMEOUTTIME_SETTLE;
		hm.ResendTimesMax = DELAYID_GETPVPTIME;
		requestPvP(hm);
	}

	/// <summary>
	/// Remote settle sends the opponent's score and both streaks instead of the player's own score.
	/// </summary>
	public void requestSettleRemote(int result, int otherScore, string token, int selfStreak, int otherStreak)
	{
		HttpMeta hm = new HttpMeta("settle", false);
		hm.addParam("result",result.ToString());
		hm.addParam("otherscore", otherScore.ToString());
		hm.addParam("token", token);
		hm.addParam("selfstreak", selfStreak.ToString());
		hm.addParam("otherstreak", otherStreak.ToString());
		hm.addParam("t", PvPManager.Instance.TokenInRank);
		hm.addParam("powerscore", PvPManager.Instance.PowerScore.ToString());
		hm.ResendDelayID = DELAYID_SETTLE;
		hm.ResendDelay = DELAYTIME_SETTLE;
		hm.ResendTimeoutID = TIMEOUTID_SETTLE;
		hm.ResendTimeout = TIMEOUTTIME_SETTLE;
		hm.ResendTimesMax = DELAYID_GETPVPTIME;
		requestPvP(hm);
	}

    /// <summary>
    /// Same as requestSettleRemote, but with an explicit gc_id.
    /// </summary>
    public void requestSettleRemote1(int result, int otherScore, string token, int selfStreak, int otherStreak,string gcid)
    {
        HttpMeta hm = new HttpMeta("settle", false);
        hm.addParam("result", result.ToString());
        hm.addParam("otherscore", otherScore.ToString());
        hm.addParam("token", token);
        hm.addParam("selfstreak", selfStreak.ToString());
        hm.addParam("otherstreak", otherStreak.ToString());
        hm.addParam("t", PvPManager.Instance.TokenInRank);
        hm.addParam("powerscore", PvPManager.Instance.PowerScore.ToString());
        hm.ResendDelayID = DELAYID_SETTLE;
        hm.ResendDelay = DELAYTIME_SETTLE;
        hm.ResendTimeoutID = TIMEOUTID_SETTLE;
        hm.ResendTimeout = TIMEOUTTIME_SETTLE;
        hm.ResendTimesMax = DELAYID_GETPVPTIME;
        requestPvP(hm,gcid);
    }

	//only used for Simulation on pc
	private IEnumerator SimRcvSettleData()
	{
		int scBonus_Win = 300;
		int scBonus_Lose = 100;
		int scBonus_Draw = 70;

		PvPManager.Result result = PvPManager.Instance.matchResult;
		int selfStartScore = PvPManager.Instance.Score;
		int otherStartScore = PvPManager.Instance.OtherRankScore;
		int selfChangeScore = 0;
		int otherChangeScore = 0;
		int selfStreakBonus = PvPManager.Instance.SelfStreakBonus;
		int otherStreakBonus = PvPManager.Instance.OtherStreakBonus;
		
		PvPManager.Instance.SimCalc(result, PvPManager.Instance.Score, PvPManager.Instance.OtherRankScore, ref selfChangeScore, ref otherChangeScore, ref selfStreakBonus, ref otherStreakBonus);
		selfStartScore += selfChangeScore;
		otherStartScore += otherChangeScore;

		int energy = PvPManager.Instance.LeftTimes;
		energy--;

		int selfScBonus = 0;
		int otherScBonus = 0;
		if(result == PvPManager.Result.E_WIN)
		{
			selfScBonus = scBonus_Win;
			otherScBonus = scBonus_Lose;
		}
		else if(result == PvPManager.Result.E_DRAW)
		{
			selfScBonus = scBonus_Draw;
			otherScBonus = scBonus_Draw;
		}
		else if(result == PvPManager.Result.E_LOSE)
		{
			selfScBonus = scBonus_Lose;
			otherScBonus = scBonus_Win;
		}

		HttpMeta hm = new HttpMeta("settle", false);
		Hashtable ht = new Hashtable();
		ht.Add("rc", "2");
		ht.Add("power", energy.ToString());
		ht.Add("selffinalscore", selfStartScore.ToString());
		ht.Add("otherfinalscore", otherStartScore.ToString());
		ht.Add("selfscbonus", selfScBonus.ToString());
		ht.Add("otherscbonus", otherScBonus.ToString());
		ht.Add("selfstreakbonus", selfStreakBonus.ToString());
		ht.Add("otherstreakbonus", otherStreakBonus.ToString());
		hm.RcvTable = ht;
		
		float delay = UnityEngine.Random.Range(0f,10f);
		print("simulate " + delay + " seconds delay");
		yield return new WaitForSeconds(delay);
		onReceive(hm);
	}

	public void requestEnergyInfo()
	{
		HttpMeta hm = new HttpMeta("get_power_info", false);
		requestPvP(hm);
	}

	public void requestRank()
	{
		Logger.log(LOG_TYPE.PvPLobby, "requestRank");
		HttpMeta hm = new HttpMeta("rank", false);
		hm.addParam("num", "100");
		requestPvP(hm);
	}

	public void requestAddPower(string token)
	{
		HttpMeta hm = new HttpMeta("add_power", false);
		hm.addParam("token", token);
		requestPvP(hm);
	}
	
	public void requestUnbind()
	{
		HttpMeta hm = new HttpMeta("unbind", false);
		requestPvP(hm);
	}

	public void requestRecevieScore()
	{
		HttpMeta hm = new HttpMeta("receive_scores", false);
		requestPvP(hm);
	}

	/// <summary>
	/// Retried through the pvp-time timers; inBg suppresses the popup.
	/// </summary>
	public void requestRankTime(bool inBg)
	{
		HttpMeta hm = new HttpMeta("get_pvp_time", false);
		if(inBg)
			hm.InBg = true;
		hm.ResendDelayID = DELAYID_GETPVPTIME;
		hm.ResendDelay = DELAYTIME_GETPVPTIME;
		hm.ResendTimeoutID = TIMEOUTID_GETPVPTIME;
		hm.ResendTimeout = TIMEOUTTIME_GETPVPTIME;
		hm.ResendTimesMax = DELAYID_GETPVPTIME;
		requestPvP(hm);
	}

	/// <summary>
	/// Retried through the reward timers; onReceive only clears its wait-timeout.
	/// </summary>
	public void requestGetReward()
	{
		HttpMeta hm = new HttpMeta("verify_award", false);
		hm.ResendDelayID = DELAYID_GETREWARD;
		hm.ResendDelay = DELAYTIME_GETREWARD;
		hm.ResendTimeoutID = TIMEOUTID_GETREWARD;
		hm.ResendTimeout = TIMEOUTTIME_GETREWARD;
		hm.ResendTimesMax = DELAYID_GETPVPTIME;
		requestPvP(hm);
	}

	public void requestPvPTimesReward()
	{
		HttpMeta hm = new HttpMeta("verify_battle_times", false);
		hm.addParam("times", PvPManager.Instance.PvPTimes + string.Empty);
		requestPvP(hm);
	}

	public void RequestAllTimeReward(int index)
	{
		Logger.log(LOG_TYPE.PvPLobby, "RequestAllTimeReward " + index);
		HttpMeta hm = new HttpMeta("get_alltimebonus", false);
		hm.addParam("award_rank", index.ToString());
		requestPvP(hm);
	}

	/// <summary>
	/// Goes straight to request, so it carries no gc_id, mac_id or version, and it never shows a
	/// popup.
	/// </summary>
	public void requestServerTime()
	{
		HttpMeta hm = new HttpMeta("get_time", false);
		hm.InBg = true;
		request(hm);
	}

	/// <summary>
	/// Adds the identity and version fields that every PvP call carries. _gcID is used as it
	/// stands, so it may be empty.
	/// </summary>
	private void requestPvP(HttpMeta hm)
	{
        Debug.Log("devuser: gc_id "+_gcID);
		hm.addParam("gc_id", _gcID);
        Debug.Log("devuser: mac_id " + GameManager.Instance.PlayerProfile.OpenUDID); 
		hm.addParam("mac_id", GameManager.Instance.PlayerProfile.OpenUDID);
		hm.addParam("version", Version);
		request(hm);
	}

     private void requestPvP(HttpMeta hm,string gcid)
    {
        hm.addParam("gc_id", gcid);
        hm.addParam("mac_id", GameManager.Instance.PlayerProfile.OpenUDID);
        hm.addParam("version", Version);
        request(hm);
    }

	/// <summary>
	/// Only enqueues the request; sending happens in Update.
	/// </summary>
	private void request(HttpMeta hm)
	{
		_queue.AddLast(hm);
		Logger.log(LOG_TYPE.PvPLobby, "http [" + hm.OP + "] added to queue");
	}

	/// <summary>
	/// Id 0 is the send timeout; any other id is a resend delay or a wait-timeout.
	/// </summary>
	public void onTimeUp(int id, float passTime)
	{
		if(id == 0)
		{
			// A timeout that arrives after the send already finished is ignored.
			if(_isSending)
			{
                _error = HttpError.time_out;
				_isSending = false;
				_isTimeOut = true;
			}
			return;
		}

		// The meta is re-queued but stays in _resendDict. A later successful send removes it, and
		// a later failure re-arms it through AddHttpToResendDict.
		if(_resendDict.ContainsKey(id))
		{
			request(_resendDict[id]);
		}
		else if(_waitTimeoutDict.ContainsKey(id))
		{
			// Added to the resend stage before removal because the second lookup needs the entry
			// to still be present.
			AddHttpToResendDict(_waitTimeoutDict[id]);
			RemoveHttpFromWaitTimeoutDict(_waitTimeoutDict[id]);
		}
	}

	/// <summary>
	/// Makes send drop the current request at its next frame without setting an error; Update may
	/// then start the next request.
	/// </summary>
	public void cancel()
	{
		_isSending = false;
	}
	
	private IEnumerator send(HttpMeta hm)
	{
        _lastMeta = hm;
		// Starts the 60-second guard for this send.
		TimerManager.Instance.registerReal(TIME_OUT_TIME, this, false);
		
		string data = hm.encode();
		WWWForm form = new WWWForm();
		form.AddField("data", data);
		
		Logger.log(LOG_TYPE.PvPLobby, "now sending http [" + hm.OP + "]");
		WWW www = new WWW(URL, form);
		_currentWWW = www;
		// Polls each frame until the request finishes, a newer send replaces it, the timeout fires
		// or cancel is called.
		while(www.isDone == false && _currentWWW == www && _isTimeOut == false && _isSending)
		{
			yield return null;
		}

		//a newer send has taken over
		if(_currentWWW != www)
		{
			// Returns before removeEventReal so the newer send's timeout timer stays armed.
			www.Dispose();
			yield break;
		}

		TimerManager.Instance.removeEventReal(this);

		//if is time out, or connect canceled
		if(_isTimeOut || _isSending == false)
		{
			// No error is set here: onTimeUp has already set time_out, and cancel leaves none.
			_currentWWW.Dispose();
			_currentWWW = null;
			yield break;
		}

		_isSending = false;

		// A transport error becomes connect_error for LateUpdate, and the reply is not parsed.
		if(_currentWWW.error != null)
		{
            _error = HttpError.connect_error;
            Logger.log(LOG_TYPE.PvPLobby, _currentWWW.error);
        }
		else
		{
			// For retried request kinds, any pending resend is cancelled and the wait-timeout
			// starts. onReceive clears that wait-timeout when it handles the reply, so only
			// unhandled replies lead to another resend.
			if(hm.ResendDelayID > 0 && hm.ResendTimeoutID > 0)
			{
				if(_resendDict.ContainsKey(hm.ResendDelayID))
				{
					RemoveHttpFromResendDict(hm);
				}
				AddHttpToWaitTimeoutDict(hm);
			}

			// The reply text is parsed into a new meta whose OP selects the handler in onReceive.
			onReceive(new HttpMeta(_currentWWW.text, true));
		}

		_currentWWW.Dispose();
		_currentWWW = null;
	}

	/// <summary>
	/// Shows the update popup at most once per showBindPopup flag. It appears only on the home
	/// screen with the PvP UI present and no purchase in progress, and only for get_info.
	/// </summary>
	private void onVersionError(string method)
	{  
        // final step, only show bind popup on home screen
		if(PvPUIController.Instance == null || !PvPManager.Instance.showBindPopup
			||GameManager.Instance.CurrentState != GameManager.State.HOME
			||IAPManager.Instance._isPurchaseTransactionning)
		{
			return;
		}

		PvPManager.Instance.showBindPopup = false;

		if(method == "get_info")
		{
			PopupManager.Instance.ShowGeneralPopup(
				LanguageTextManager.GetString("IDS_PVP_VERSION_UPDATE"),
				LanguageTextManager.GetString("IDS_BUTTON_OK"),
				this,
				"gotoAppStore"
				);
		}
	}

	private void gotoAppStore()
	{
		PopupManager.Instance.Close();

		Application.OpenURL(LocalizationHelper.getRateGameURL);
	}

	/// <summary>
	/// An error reply only records its error for LateUpdate, and a version error goes to
	/// onVersionError. In both cases the wait-timeout entry is kept, so retried kinds are resent
	/// after their timeout.
	/// </summary>
	private void onReceive(HttpMeta hm)
	{
		Logger.log(LOG_TYPE.PvPLobby, "received http [" + hm.OP + "]");
										    
		if(hm.Error != HttpError.none)
		{
			_error = hm.Error;
			return;
		}

		if(hm.hasKey("version_error"))
		{
			onVersionError(hm.OP);
			return;
		}

		Logger.log(LOG_TYPE.PvPLobby, "now processing http [" + hm.OP + "]");

		switch(hm.OP)
		{
		case "get_info":
			PvPManager.Instance.onRevIsBind(hm);
			break;
		case "bind_mac":
			PvPManager.Instance.onRevBindMac(hm);
			break;
		case "get_token":
			// Clears the wait-timeout before the handler runs, so a handled token reply is not
			// resent.
			if(_waitTimeoutDict.ContainsKey(TIMEOUTID_TOKEN))
			{
				RemoveHttpFromWaitTimeoutDict(_waitTimeoutDict[TIMEOUTID_TOKEN]);
			}
			PvPManager.Instance.onRevToken(hm);
			break;
		case "settle":
			if(_waitTimeoutDict.ContainsKey(TIMEOUTID_SETTLE))
			{
				RemoveHttpFromWaitTimeoutDict(_waitTimeoutDict[TIMEOUTID_SETTLE]);
			}
			PvPManager.Instance.onRevSettle(hm);
			break;
		case "unbind":
			PvPManager.Instance.onRevUnbind(hm);
			break;
		case "rank":
			PvPManager.Instance.onRevRank(hm);
			break;
		case "receive_scores":
			PvPManager.Instance.onReciveScore(hm);
			break;
		case "add_power":
			PvPManager.Instance.onRevRequestAddPower(hm);
			break;
		case "verify_battle_times":
			PvPManager.Instance.onRevGetPvPTimesReward(hm);
			break;
		// verify_award only clears its wait-timeout; no handler is called.
		case "verify_award":
			if(_waitTimeoutDict.ContainsKey(TIMEOUTID_GETREWARD))
			{
				RemoveHttpFromWaitTimeoutDict(_waitTimeoutDict[TIMEOUTID_GETREWARD]);
			}
			break;
		case "get_power_info":
			PvPManager.Instance.onRecGetEnergyInfo(hm);
			break;
		case "get_pvp_time":
			if(_waitTimeoutDict.ContainsKey(TIMEOUTID_GETPVPTIME))
			{
				RemoveHttpFromWaitTimeoutDict(_waitTimeoutDict[TIMEOUTID_GETPVPTIME]);
			}
			PvPManager.Instance.onRevRankTime(hm);
			break;
		case "get_alltimebonus":
			PvPManager.Instance.OnRcvAllTimeReward(hm);
			break;
		case "get_time":
			GameManager.Instance.onRevServerTime(hm);
			break;
		default:
			break;
		}

        hm.reportError();
    }

    /// <summary>
    /// Keeps the first error reported in a frame; later ones are ignored until LateUpdate clears
    /// _error.
    /// </summary>
    public void reportError(HttpError error)
    {
        if (_error == HttpError.none)
        {
            _error = error;
        }
    }
}
