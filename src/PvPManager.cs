/*
 * Runs the client side of a player-versus-player mode in a Unity game. As a singleton
 * MonoBehaviour it holds the player's PvP profile (match counts, score, rank, energy,
 * leaderboards), sends requests through HttpManager and applies the server's replies in its
 * onRev/onRcv handlers. Entering the lobby moves _state from E_NO_INIT through a bind check to
 * E_OK, and Update finishes the navigation once E_OK is reached. In a match, startBattle requests
 * a token, OnRoundOver counts rounds, and Settle either scores the match locally or asks the
 * server to settle it. Timed events from TimerManager and TimerController return through onTimeUp
 * and onCountDownTimeUp, keyed by the *_ID constants or by the sending timer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using LitJson;
using ExitGames.Client.Photon;
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// The instance registers itself as the singleton in Awake. It implements TimerCallBack to receive
/// onTimeUp from TimerManager and CountDownCallBack to receive onCountDownTimeUp from its
/// TimerController instances.
/// </summary>
public class PvPManager : MonoBehaviour, TimerCallBack, CountDownCallBack {
    /// <summary>
    /// Connection state read by HasEnterPvP, Update and the lobby entry methods. Only E_OK lets a
    /// lobby open directly, and several timer events return it to E_NO_INIT so the next lobby entry
    /// runs the bind check again.
    /// </summary>
    public enum PvPState {
        E_NO_INIT = 0, //init
        E_NO_GAME_CENTER, //without game center login
        E_GAME_CENTER_USED, //using one game center id on different device
        E_OK, //bind successfully and could get all values
        E_SERVER_FAILED, //server response exception
        /// <summary>
        /// Set by the lobby entry methods while an energy refresh is outstanding.
        /// onRecGetEnergyInfo moves it back to E_OK on success or to E_SERVER_FAILED.
        /// </summary>
        E_CHECK_ENERGY
    };
    public enum PVP_GameMode {
        PVP_1VS1 = 0,
        PVP_DEATHMARCH 
    };
    /// <summary>
    /// The numeric values matter: the settle requests send (int)matchResult to the server, and
    /// setRoundResult maps E_WIN, E_DRAW and E_LOSE to sign offsets 0, 1 and 2.
    /// </summary>
    public enum Result {
        E_LOSE = 0,
        E_DRAW,
        E_WIN
    };

    public const int WIN_POINT = 2;
    public const int DRAW_POINT = 1;
    public const int LOSE_POINT = 0;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before the component wakes and
    /// after it is destroyed.
    /// </summary>
    static PvPManager _instance;


    int _rankRewardNumber;
    int _currentPoint;
    string _userID = string.Empty;
    string _playerID;
    bool _isPractice;
	bool _isPvPFighting;
    /// <summary>
    /// True when the next requestRank should go to the server. It is cleared after a request and
    /// set again by timers, by settle replies and by a granted daily score.
    /// </summary>
    bool _needRequestRank = true;
    /// <summary>
    /// Re-entry guard for the disconnect handlers, so a second disconnect event raised during
    /// Settle does not settle the match twice.
    /// </summary>
    bool _lock;
	int _preLoseScore;
    /// <summary>
    /// Starts at -1 so that the first read of PracticePopupTime yields 0.
    /// </summary>
    int _practicePopupTime = -1;
    bool _isGoToLobby;
    bool _isGoToPractice;
    PVP_GameMode _pvpGameMode;
    int _playerCount = 2;
    /// <summary>
    /// Stays -1 until the server reports the remaining energy in onRevBindMac, onRevToken or
    /// onRecGetEnergyInfo.
    /// </summary>
    int _leftTimes = -1;
    int _nextRecoverPowerTime;
    string _tokenInRank = string.Empty;
    int _nextReceiveScoreTime;
    bool _showScorePopup;
    /// <summary>
    /// -1 means the weekly match count is not known here, and PvPTimesThisWeek then falls back to
    /// the profile's PvPTimeThisRank. The reset code zeroes it only when it is already known.
    /// </summary>
    int _pvpTimesThisWeek = -1;
    /// <summary>
    /// Index into the all-time reward tables, taken from the rank reply. It is -1 when the server
    /// sent no reward table.
    /// </summary>
    int _allTimeRewardCurIndex = -1;

    /// <summary>
    /// Event ids passed to TimerManager.register and registerReal. onTimeUp dispatches on them, so
    /// each id must stay distinct.
    /// </summary>
    const int DAILY_END_ID = 1;
    const int NEXT_SCORE_ID = 2;
    const int NEXT_RANK_ID = 4;
    const int PVP_RANK_ID = 5;
    const int REST_STATE_ID = 6;
    const int RESET_LOGIN_ID = 7;
    /// <summary>
    /// Minimum gap between server rank requests, 300 seconds, enforced through the NEXT_RANK_ID
    /// timer in requestRank.
    /// </summary>
    const int MAX_RANK_TIME = 5 * 60;
    /// <summary>
    /// Seconds the int overload of TestFight waits for a token before it settles.
    /// </summary>
    const float TIME_OUT = 30.0f;

    public PvPDataList _dataList;

    int _winTimes;
    int _loseTimes;
    int _drawTimes;
    public int orgnScore;
    int _powerScore = 100;
	int	_score;
    int _rank;
    int _allTimeScore;
    int _allTimeRank;
    int[] _scores;
    int[] _lastWeekScores;
    int[] _allTimeScores;
    string[] _ids;
    string[] _lastIds;
    string[] _allTimeIds;
    int[] _allTimeRewardDemandScore;
    int[] _allTimeRewardDemandRank;
    int[] _allTimeRewardCount;
    int[] _allTimeRewardRcvIndexes;
    string _topRewardItem;
    int _topRewardMax;
    int _topRewardMin;
    int _topRewardRate;
    int _topRateReward;
    int _rankLength;
    PvPState _state;
    string _token;
    TimerSpan _powerSpan;
    int _otherRankScore;
    string _otherNickname;
    int _otherPowerScore;
	int	_otherOrgnScore;
    int _otherWinningStreak;
    int _selfStreakBonus;
    int _otherStreakBonus;
    /// <summary>
    /// Set when the rank reply carries no "rank" list, or when requestRank finds no cached id list.
    /// </summary>
    bool _isWeekEnded;
    int _selfScore;
    int _currentPvPTimeIndex;
    bool _isUsingGameCenter;
    bool _isPlayerQuitPvP;
    string _currentMatchConditionID;
    /// <summary>
    /// Chooses between scoring on the client (computeScore plus requestSettleLocal) and letting the
    /// server score (requestSettleRemote). It is read by startBattle, Settle and onRevSettle.
    /// </summary>
    bool _localCalc;
    /// <summary>
    /// Set once a match result is available: directly after a practice Settle, or when a successful
    /// remote settle reply arrives. ResetSelfData clears it at the start of each match.
    /// </summary>
    public bool settleReady;
    public int roundWinTimes;
    public int roundLoseTimes;
    public int roundDrawTimes;
    bool _showBindPopup;
    /// <summary>
    /// Soft currency granted to each side per result when scores are computed locally. The practice
    /// amounts further down are overwritten from LateGameConst inside Settle.
    /// </summary>
    const int scBonus_Win = 300;
    const int scBonus_Lose = 100;
    const int scBonus_Draw = 70;
    bool isPopup;
    /// <summary>
    /// Controls whether a daily score request may be sent. onReciveScore clears it and the
    /// NEXT_SCORE_ID timer sets it again.
    /// </summary>
    bool _canGetDaillyScore = true;
    int _addPowerCost;
    PromotionData _promoData;
    bool _inPromo;
    /// <summary>
    /// Key of the promotion that discounts energy refills. Start loads it and getAddPowerCost
    /// applies its ratio.
    /// </summary>
    string _promoId = "pvpenergy_discount_hc";
    public TimerController _promoTimer;
    
    /// <summary>
    /// Final scores from the previous remote settle, kept only for the test-mode consistency check
    /// in onRevSettle. The value -1 means no settle reply has been seen yet.
    /// </summary>
    int selffinal = -1;
    int otherfinal = -1;
    int settletimes = 1;

    int scBonusPractice_Win = 15;
    int scBonusPractice_Lose = 5;
    int scBonusPractice_Draw = 10;

    /// <summary>
    /// Set while StartFightTest runs. It makes onRevSettle log settle failures and keep processing
    /// replies outside combat.
    /// </summary>
    bool test = false;

    /// <summary>
    /// Each read advances a counter through 0..5 and wraps around. Starting from -1, successive
    /// reads return 0, 1, 2, 3, 4, 5, 0, 1 and so on, so reading this property has a side effect.
    /// </summary>
    public int PracticePopupTime {
        get {
            _practicePopupTime = _practicePopupTime + 1;
            if (_practicePopupTime > 5) {
                _practicePopupTime = 0;
            }
            return _practicePopupTime;
        } // get
    } // PracticePopupTime

    public bool IsPvPFighting {
        get {
            return _isPvPFighting;
        } // get
    } // IsPvPFighting

    public string UserID {
        get {
            return _userID;
        }
    }

    public bool HasEnterPvP {
        get {
            return (_state == PvPState.E_OK);
        }
    }

    public int RankRewardNumber {
        get {
            return _rankRewardNumber;
        } 
    }

    public int PreLoseScore {
        get {
            return _preLoseScore;
        } set {
            _preLoseScore = value;
        }
    }

    public bool IsPractice {
        get {
            return _isPractice;
        } set {
            _isPractice = value;
        } // set
    } // IsPractice

    public PVP_GameMode PvPGameMode {
        get {
            return _pvpGameMode;
        } set {
            _pvpGameMode = value;
        } // set
    } // PvPGameMode

	public string TokenInRank {
		get {
			return _tokenInRank;
		}
	}

    public bool ShouldShowScorePopup {
        get {
            return _showScorePopup;
        } set {
            _showScorePopup = value;
        } // set
    } // ShouldShowScorePopup

    public int PlayerCount {
        get {
            return _playerCount;
        } set {
            _playerCount = value;
        } // set
    } // PlayerCount

	public int LeftTimes {
		get {
			return _leftTimes;
		}
	}

	public int MaxTimes {
		get {
			return _dataList._maxPower;
		}
	} 

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static PvPManager Instance {
        get {
            return _instance;
        } // get
    } // Instance

    public int PvPTimes {
		get {
			return _drawTimes + _winTimes + _loseTimes;
		} // get
    } // PvPTimes

    /// <summary>
    /// Returns the local counter when it is known, otherwise the count persisted in the profile.
    /// </summary>
    public int PvPTimesThisWeek {
        get { 
            if (_pvpTimesThisWeek == -1) {
                return GameManager.Instance.PlayerProfile.PvPTimeThisRank;
            } else {
                return _pvpTimesThisWeek;
            }
        } set { 
            _pvpTimesThisWeek = value; 
        }
    }

    public int AllTimeScore {
        get {
            return _allTimeScore;
        } set {
            _allTimeScore = value;
        }
    }

    public int AllTimeRank {
        get {
            return _allTimeRank;
        } set {
            _allTimeRank = value;
        }
    }

    /// <summary>
    /// Gets the score.
    /// </summary>
    /// <value>The score.</value>
    public int Score {
        get {
            return _score;
        } set {
            _score = value;
        }
	} // Score

    public int[] Scores {
        get {
            return _scores;
        } // get
    } // Scores

    public int[] LastWeekScores {
        get {
            return _lastWeekScores;
        } // get
    }

    public int[] AllTimeScores {
        get {
            return _allTimeScores;
        } // get
    }

    public int[] AllTimeRewardDemandScore {
        get {
            return _allTimeRewardDemandScore;
        }
    }

    public int[] AllTimeRewardDemandRank {
        get {
            return _allTimeRewardDemandRank;
        }
    }

    public int[] AllTimeRewardCount {
        get {
            return _allTimeRewardCount;
        }
    }

    public int AllTimeRewardCurIndex {
        get {
            return _allTimeRewardCurIndex;
        }
    }

    public int[] AllTimeRewardRcvIndexes {
        get {
            return _allTimeRewardRcvIndexes;
        }
    }

    public string TopRewardItem {
        get {
            return _topRewardItem;
        }
    }

    public int RankLength {
        get {
            return _rankLength;
        }
    }

    public int OtherRankScore {
        get {
            return _otherRankScore;
        } set {
            _otherRankScore = value;
        }
    }

    public string OtherNickname {
        get {
            return _otherNickname;
        } set {
            _otherNickname = value;
        }
    }

    public int OtherPowerScore {
        get {
            return _otherPowerScore;
        } set {
            _otherPowerScore = value;
        }
    }

    public int OtherOrgnScore {
		get {
			return _otherOrgnScore;
		} set {
			_otherOrgnScore = value;
		}
	}

    public int OtherWinningStreak {
        get {
            return _otherWinningStreak;
        } set {
            _otherWinningStreak = value;
        }
    }

    public int SelfStreakBonus {
        get {
            return _selfStreakBonus;
        } set {
            _selfStreakBonus = value;
        }
    }

    public int OtherStreakBonus {
        get {
            return _otherStreakBonus;
        } set {
            _otherStreakBonus = value;
        }
    }


    public bool IsWeekEnded {
        get {
            return _isWeekEnded;
        } // get
    } // IsWeekEnded

    public int Rank {
        get {
            return _rank;
        } // get
    } // Rank

	public int WinTimes {
		get {
			return _winTimes;
		} // get
	} // WinTimes

    public int PowerScore {
        get {
            return _powerScore;
        }
    }

    public int RankScore {
        get {
            return _selfScore;
        } // get
    } // RankScore

    public void setScore(int score) {
        _score = score;
    }

    public void setPowerScore(int powerScore) {
        _powerScore = powerScore;
    }

    public void addPowerScore(int score) {
        _powerScore += score;
    }

    public int DailyRewardTimes {
        get {
            return _dataList._dailyTimes;
        } // get
    } // DailyRewardTimes

    public int DailyReward {
        get {
            return _dataList._dailyReward;
        } // get
    } // DailyReward

    /// <summary>
    /// Uses _currentPvPTimeIndex from initPvPTimesIndex. With _pvpTimes {10, 50, 100} and 30
    /// matches played the index is 0, so this returns 50. With 120 played the index is 2, the last
    /// one, and it returns -1 because there is no further level.
    /// </summary>
    public int NextPvPTimeLevel {
        get {
            if (_currentPvPTimeIndex >= _dataList._pvpTimes.Length - 1) {
                return -1;
            } else {
                return _dataList._pvpTimes[_currentPvPTimeIndex + 1];
            }
        } // get
    } // NextPvPTimeLevel

    /// <summary>
    /// An index of -1 means fewer matches than the first threshold, which earns nothing yet, so 0
    /// is returned instead of reading the table.
    /// </summary>
    public int CurrentPvPTimesReward {
        get {
            if (_currentPvPTimeIndex < 0) {
                return 0;
            } else {
                return _dataList._pvpTimeRewards[_currentPvPTimeIndex];
            }
        } // get
    } // CurrentPvPTimesReward

    /// <summary>
    /// Uses the same last-index test as NextPvPTimeLevel but reads _pvpTimeRewards at that index,
    /// so the reward array must be at least as long as _pvpTimes.
    /// </summary>
    public int NextPvPTimesReward {
        get {
            if (_currentPvPTimeIndex >= _dataList._pvpTimes.Length - 1) {
                return -1;
            } else {
                return _dataList._pvpTimeRewards[_currentPvPTimeIndex + 1];
            }
        } // get
    } // NextPvPTimesReward

    public bool IsUsingGameCenter {
        get {
            return _isUsingGameCenter;
        } set {
            _isUsingGameCenter = value;
        } // set
    } // IsUsingGameCenter

    public bool IsPlayerQuitPvP {
        get {
            return _isPlayerQuitPvP;
        } set {
            _isPlayerQuitPvP = value;
        } // set
    } // IsPlayerQuitPvP

    public string CurrentMatchConditionID {
        get {
            return _currentMatchConditionID;
        } // get
    } // CurrentMatchConditionID

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake() {
        _instance = this;
    } // Awake()

    /// <summary>
    /// Unsubscribes from HttpManager errors and removes every TimerManager event for this object,
    /// so no callback reaches a destroyed component. TimerManager may already be gone during
    /// shutdown, hence the null check.
    /// </summary>
    void OnDestroy() {
        _instance = null;
        HttpManager.Instance.onError -= onError;
        if (TimerManager.Instance != null) {
            TimerManager.Instance.removeAllOfOne(this);
        } // if
    }

	// Use this for initialization
	void Start () {
        // Looks up the energy discount promotion and records whether the discount is active now.
        _promoData = PromotionManager.Instance.getPromotionData(_promoId);
        _inPromo = _promoData.isInTime();
        _promoTimer = gameObject.AddComponent<TimerController>();
        int leftTime = _promoData.getLeftTime();
        // A remaining time of zero starts no countdown. Otherwise the magnitude of the remaining
        // time is used, and each expiry in onCountDownTimeUp flips _inPromo.
        if (leftTime != 0) {
            _promoTimer.Format = TimerController.TimeFormat.hour_min_second;
            _promoTimer.ConnectCallbackScript(this);
            _promoTimer._useRealTime = true;
            _promoTimer.startTimer(Mathf.Abs(leftTime));
        }
        // Subscribed here and removed again in OnDestroy.
        HttpManager.Instance.onError += onError;
    }

    /// <summary>
    /// Resets the bind state and clears the id shown in the options screen. With GCID emptied, the
    /// next lobby entry runs the bind check from scratch.
    /// </summary>
    public void unInit() {
        _state = PvPState.E_NO_INIT;
        OptionsController.Instance._unbindBtn.controlIsEnabled = false;
        OptionsController.Instance._uidText.Hide(true);
        OptionsController.Instance._uid.Text = string.Empty;
        HttpManager.Instance.GCID = string.Empty;
    }

    /// <summary>
    /// Starts the bind check, whose reply arrives in onRevIsBind. requestIsBindID receives the
    /// inverse of showPopup.
    /// </summary>
    void init(bool showPopup) {
        if (showPopup) {
            PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_PLAYER_INFO"));
        }
        _state = PvPState.E_NO_INIT;
        HttpManager.Instance.requestIsBindID(!showPopup);
    }

    // Update is called once per frame
    void Update() {
        // Finishes a lobby entry that enterPvPLobby or EnterPracticeLobby deferred. The go flag
        // waits until a server reply sets _state to E_OK, then it is cleared so the navigation
        // happens only once.
        if (_state == PvPState.E_OK) {
            if (_isGoToLobby) {
                _isGoToLobby = false;
                PopupManager.Instance.Close();
                HomeUIController.Instance.gotoPvPLobby();
                HttpManager.Instance.requestRecevieScore();
            } else if (_isGoToPractice) {
                _isGoToPractice = false;
                PopupManager.Instance.Close();
                HomeUIController.Instance.GotoPVPLobbyPractice(isPopup);
            }
        }
    }

    /// <summary>
    /// Runs 10000 fights back to back from fixed starting scores (self 800, other 700). The winning
    /// side alternates each fight, with 5 seconds between fights.
    /// </summary>
    IEnumerator StartFightTest() {
        int times = 10000;
        float interval = 5.0f;
        test = true;
        _otherRankScore = 700;
        _score = 800;
        for (int i = 0; i < times; ++i) {
            
            yield return StartCoroutine(TestFight(i % 2 == 0));
            yield return new WaitForSeconds(interval);
        }
        test = false;
    }

    /// <summary>
    /// Requests a token, waits TIME_OUT seconds for onRevToken to store it, then settles remotely
    /// against the current opponent score.
    /// </summary>
    IEnumerator TestFight(int result) {
        HttpManager.Instance.requestToken(false, _score, false);
        yield return new WaitForSeconds(TIME_OUT);
        print(OtherRankScore);
        orgnScore = _score;
        _otherOrgnScore = OtherRankScore;
        HttpManager.Instance.requestSettleRemote(result, OtherRankScore, _token, 0, 0);
    }

    /// <summary>
    /// Simulates both sides of one fight with two fixed ids. It requests a token for each, settles
    /// one side after 5 seconds and the other side 5 seconds later with the opposite result code,
    /// which feeds the cross-check in onRevSettle.
    /// </summary>
    IEnumerator TestFight(bool selfwin) {
        string p1_gcid = "100001";
        string p2_gcid = "100002";
        float interval1 = 5.0f;
        float interval2 = 5.0f;

        HttpManager.Instance.requestToken1(false, _score, false, p1_gcid, _otherRankScore);
        HttpManager.Instance.requestToken1(false, _score, false, p2_gcid, _score);
        yield return new WaitForSeconds(interval1);

        int selfscore = _score;
        int otherscore = _otherRankScore;

        HttpManager.Instance.requestSettleRemote1(selfwin ? 0 : 2, selfscore, _token, 0, 0, p2_gcid);
        yield return new WaitForSeconds(interval2);
        HttpManager.Instance.requestSettleRemote1(selfwin ? 2 : 0, otherscore, _token, 0, 0, p1_gcid);
    }

	/// <summary>
	/// Throttles rank requests to the server. After a request, calls within MAX_RANK_TIME reuse the
	/// cached data and only treat a missing id list as an ended week. The server's reply arrives in
	/// onRevRank.
	/// </summary>
	public void requestRank() {
        if (_needRequestRank) {
            HttpManager.Instance.requestRank();
            if(PvPUIController.Instance != null){
				PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_RANK"));
			}
            _needRequestRank = false;
            TimerManager.Instance.register(MAX_RANK_TIME, this, NEXT_RANK_ID);
        } else {
            _isWeekEnded = (_ids == null);
            PvPUIController.Instance.onReceiveRank(false);
        }
    } // requestRank()

	public bool LocalCalc {
		get { 
			return _localCalc;
		} 
	}

    /// <summary>
    /// Ignored while a fight is already running. Requests a match token whose reply lands in
    /// onRevToken; the third argument marks a practice match.
    /// </summary>
    public void startBattle() {
        if (_isPvPFighting) {
            return ;
        } // if
        _isPvPFighting = true;
        if (!IsPractice) {
            // With local scoring, the score change for a loss is computed up front and sent with
            // the token request. Settle later reports its own result relative to this value.
            if (_localCalc) {
                int selfscore = 0, otherscore = 0;
                // The opponent's streak is raised for this computation so their bonus reflects the
                // win they would get if this player loses, and is restored right after. Example:
                // if a loss would cost 31 points and a win later earns 25, Settle reports 25 -
                // (-31) = 56.
                _otherWinningStreak ++;
                computeScore(Result.E_LOSE, _score, _otherRankScore, ref selfscore, ref otherscore, ref _selfStreakBonus, ref _otherStreakBonus);
                _otherWinningStreak --;
                _preLoseScore = selfscore;
                _tokenInRank = string.Empty;
                _token = string.Empty;
                HttpManager.Instance.requestToken(false, selfscore, false);
            } else {
                _tokenInRank = string.Empty;
                _token = string.Empty;
                HttpManager.Instance.requestToken(false, _score, false);
            }
        } else {
            if (_localCalc) {
                int score = 0;
                HttpManager.Instance.requestToken(false, score, true);
            } else {
                HttpManager.Instance.requestToken(false, _score, true);
            }
        }
        PluginManager.Instance.trackStartPvP();
    } // startBattle()

    /// <summary>
    /// Only won and lost rounds decide the result. Two wins, one loss and three draws give E_WIN.
    /// Equal wins and losses, including 0 and 0, give E_DRAW.
    /// </summary>
    public Result matchResult {
        get {
            if (roundWinTimes > roundLoseTimes) {
                return Result.E_WIN;
            } else if (roundWinTimes < roundLoseTimes) {
                return Result.E_LOSE;
            } else {
                return Result.E_DRAW;
            }
        } // get
    } // matchResult

    public string MatchReultString {
        get {
            if (roundWinTimes > roundLoseTimes) {
                return "win";
            } else if (roundWinTimes < roundLoseTimes) {
                return "lose";
            } else {
                return "draw";
            }
        } // get
    } // MatchReultString


    /// <summary>
    /// Always closes the current popup first. It then shows the bind error for E_NO_GAME_CENTER or
    /// E_GAME_CENTER_USED, but only when the PvP UI exists, the popup was requested and the game is
    /// on the home screen.
    /// </summary>
    public void showPopup() {
        PopupManager.Instance.Close();
        if ((PvPUIController.Instance == null)
            || (!showBindPopup)
            || (GameManager.Instance.CurrentState != GameManager.State.HOME)) {
            return;
        } // if
        string txt = null;
        if (_state == PvPState.E_NO_GAME_CENTER){
            txt = "IDS_PLAYER_NAME_GC_LOGIN_ANDROID";
		} else if (_state == PvPState.E_GAME_CENTER_USED) {
            txt = "IDS_PLAYER_NAME_GC_USED_ANDROID";
        }
        
        ButtonConfig buttonConfig = new ButtonConfig();
        buttonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
        buttonConfig.script = this;
        buttonConfig._method = "onClosePopup";

        PopupManager.Instance.ShowPopup(string.Empty, 
                                        LanguageTextManager.GetString(txt), 
                                        string.Empty, 
                                        string.Empty, 
                                        null, 
                                        null, 
                                        buttonConfig, 
                                        null, 
                                        null);

        // Cleared so the same error is not shown again until a lobby entry or bind failure
        // requests it.
        showBindPopup = false;
    }

    void onClosePopup() {
        PopupManager.Instance.Close();
    }

    public PvPRewardData getPvPRewardData(int index) {
        return _dataList._rewardData[index];
    }

    /// <summary>
    /// Dispatch point for TimerManager events registered with the *_ID constants.
    /// </summary>
    public void onTimeUp(int id, float passTime) {
        if (id == NEXT_SCORE_ID) {
            _canGetDaillyScore = true;
        } else if (id == DAILY_END_ID) {
            onDailyEnd();
            // Moves the stored end of day forward by 86400 seconds and schedules the next reset,
            // so the daily counters clear every 24 hours while the game runs.
            GameManager.Instance.PlayerProfile.TodayEndTime = GameManager.Instance.PlayerProfile.TodayEndTime + 24 * 60 * 60;
            GameManager.Instance.Save();
            TimerManager.Instance.register(24 * 60 * 60, this, DAILY_END_ID);
        } else if (id == NEXT_RANK_ID) {
			_needRequestRank = true;
        } else if (id == PVP_RANK_ID) {
            // Each time this timer fires, the rank period flips between open and closed. A new
            // rank request and a new bind check are forced, and the rank time is refreshed unless
            // the main menu is showing.
            _isRankClose = !_isRankClose;
            _needRequestRank = true;
            _state = PvPState.E_NO_INIT;
            if (MainMenuController.Instance == null) {
                requestRankTime(false);
            }
        } else if (id == REST_STATE_ID) {
            _state = PvPState.E_NO_INIT;
        } else if (id == RESET_LOGIN_ID) {
            Debug.Log("resetttttt");
            _state = PvPState.E_NO_INIT;
        }
    }

    /// <summary>
    /// Clears the per-day counters and flags in the profile; the callers save afterwards.
    /// </summary>
    void onDailyEnd() {
        GameManager.Instance.PlayerProfile.DailyPvPTime = 0;
        GameManager.Instance.PlayerProfile.HasGetPvPTimeReward = false;
        GameManager.Instance.PlayerProfile.AddPowerTimes = 0;
        GameManager.Instance.PlayerProfile.HasGetPvPDailyReward = false;
    }

    /// <summary>
    /// Adds one energy point plus one for each whole recovery period in passTime, capped at
    /// _dataList._maxPower. Example with a 600-second period and passTime 1500: 1500 / 600 gives
    /// two points with 300 left over, plus one makes three. If energy is still below the cap, the
    /// timer restarts for 600 - 300 = 300 seconds.
    /// </summary>
    public void recoverPower(int passTime) {
        if (passTime > 0) {
            _leftTimes += passTime / _dataList._powerRecoverTime;
            passTime %= _dataList._powerRecoverTime;
        }
        ++ _leftTimes;
        if (_leftTimes >= _dataList._maxPower ) {
            _leftTimes = _dataList._maxPower;
            PvPUIController.Instance._timer.hide(true);
        } else {
            PvPUIController.Instance._timer.startTimer(_dataList._powerRecoverTime - passTime);
        }
    }
    
    /// <summary>
    /// Picks a uniformly random level. The int overload of Random.Range excludes the upper bound,
    /// so the list needs at least one level.
    /// </summary>
    public string getLevelId() {
		
        PvPData data = _dataList._levels[UnityEngine.Random.Range(0, _dataList._levels.Length)];
        
        return data._levelID;
    }

    public int GetLevelsCount() {
        return _dataList._levels.Length;
    }

    /// <summary>
    /// Returns the position of the first level with a matching id, or logs and returns -1.
    /// </summary>
    public int GetIndexOfSelectedLevel(string id) {
        int selectedStageIndex = 0;
        foreach (PvPData data in _dataList._levels) {
            if (id == data._levelID) {
                return selectedStageIndex;
            }
            selectedStageIndex ++;
        }
        Logger.logError(LOG_TYPE.Normal, "GetIndexOfSelectedLevel(): DID NOT FIND DATA for " + id);
        return -1;
    }

    public PvPData getPvPData(string id) {
        foreach (PvPData data in _dataList._levels) {
            if (id == data._levelID) {
                return data;
            }
        }
        Logger.logError(LOG_TYPE.Normal, "getPvPData():DID NOT FIND DATA for " + id);
        return null;
    }

    /// <summary>
    /// Matchmaking uses power instead of rank score for a player's first five matches, for
    /// practice, or when the cheat flag is set.
    /// </summary>
    public bool UsePowerScoreForPvP() {
        return (PvPTimes <= 5 || CheatManager._isPvPUsePowerToSearch || IsPractice);
    }

    /// <summary>
    /// Builds the matchmaking filter. The fixed template excludes the player's own GCID in C5,
    /// requires the mode name in C6, and appends the configured condition for this step. The
    /// condition is uppercased, so its placeholders match however they were written.
    /// </summary>
    public string GetMatchCondition(int currMatchStep) {
        string defaultConditionString = "C5 <> \"{0}\" AND C6 = \"{1}\" AND {2}"; 
        if (IsPractice) {
            _currentMatchConditionID = _dataList._matchConditionPractice[currMatchStep]._id;
            string conditionString = _dataList._matchConditionPractice[currMatchStep]._condition;
            conditionString = conditionString.ToUpper();
            // Value placeholders must be replaced before the bare column names; replacing POWER
            // first would turn POWERVALUE into C0VALUE.
            conditionString = conditionString.Replace("POWERVALUE", PowerScore.ToString());
            conditionString = conditionString.Replace("POWER", "C0");
            return string.Format(defaultConditionString, HttpManager.Instance.GCID, "Practice", conditionString);
        }
        else {
            _currentMatchConditionID = _dataList._matchConditionTournament[currMatchStep]._id;
            string conditionString = _dataList._matchConditionTournament[currMatchStep]._condition;
            conditionString = conditionString.ToUpper();
            conditionString = conditionString.Replace("SCOREVALUE", Score.ToString());
            conditionString = conditionString.Replace("POWERVALUE", PowerScore.ToString());
            // Example: "score > scorevalue - 100" becomes "SCORE > SCOREVALUE - 100". With Score
            // 800 it then becomes "SCORE > 800 - 100", and finally "C0 > 800 - 100".
            conditionString = conditionString.Replace("SCORE", "C0");
            conditionString = conditionString.Replace("POWER", "C1");
            return string.Format(defaultConditionString, HttpManager.Instance.GCID, "Tournament", conditionString);
        }
    }

    public int getNextRoundTime() {
        return GameManager.Instance.LateGameConst.PVPMessageShowTime;
    }

    /// <summary>
    /// Computes power from equipment, level and skills as armor / 5 + weapon + level * 5 + skills /
    /// 400 * weapon, truncated. With armor 500, weapon 200, level 10 and a skill total of 800 this
    /// is 100 + 200 + 50 + 400 = 750.
    /// </summary>
    public void checkPowerScore() {
        int weaponScore = 0, armorScore = 0;
        GameManager.Instance.PlayerProfile.getEquippedItemScore(out weaponScore, out armorScore);
        _powerScore = (int)(armorScore / 5.0f + weaponScore + GameManager.Instance.PlayerProfile.CurrentLevel * 5 + 
            GameManager.Instance.PlayerProfile.getAllSkillLevel() / 400.0f * weaponScore);
    }

    public bool showBindPopup {
        get {
            return _showBindPopup;
        } set {
            _showBindPopup = value;
        }
    }

    public void enterPvPLobby() {
        // Entry is blocked only when the server-online flag has been stored and is not 1; if the
        // flag was never stored, entry proceeds.
        if (PlayerPrefs.HasKey("isPvPServerOnLine") && PlayerPrefs.GetInt("isPvPServerOnLine") != 1) {
            PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_SERVER_DOWN"));
            return;
        }

        NetworkManager.Instance.IsPVPEnabled = true;
        showBindPopup = true;
        if (string.IsNullOrEmpty(GameManager.Instance.PlayerProfile.OpenUDID)) {
            GameManager.Instance.PlayerProfile.OpenUDID = GetUserInfo.GetOpenUDID();
            GameManager.Instance.Save();
        }
        checkPowerScore();
        PvPUIController.Instance.preShow();
        // When already bound, the daily score is requested if allowed. If an energy refresh is
        // needed, navigation waits in Update until onRecGetEnergyInfo restores E_OK.
        if (_state == PvPState.E_OK) {
            if (_canGetDaillyScore) {
                HttpManager.Instance.requestRecevieScore();
            }
            if (PvPUIController.Instance._needToCheckEnergy) {
                _isGoToLobby = true;
                _state = PvPState.E_CHECK_ENERGY;
                PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_PLAYER_INFO"));
                HttpManager.Instance.requestEnergyInfo();
            } else {
                HomeUIController.Instance.gotoPvPLobby();
            }
        } else {
            // When not bound yet, navigation waits in Update for the bind flow started by init to
            // reach E_OK. onError clears the flag if that flow fails.
            _isGoToLobby = true;
            init(true);
        }
    }

    /// <summary>
    /// Same flow as enterPvPLobby for practice, but without the power refresh or the daily score
    /// request. isPopup is stored so Update can pass it on.
    /// </summary>
    public void EnterPracticeLobby(bool isPopup) {
        if (PlayerPrefs.HasKey("isPvPServerOnLine") && PlayerPrefs.GetInt("isPvPServerOnLine") != 1) {
            PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_SERVER_DOWN"));
            return;
        }
        NetworkManager.Instance.IsPVPEnabled = true;
        showBindPopup = true;
        this.isPopup = isPopup;
        if (string.IsNullOrEmpty(GameManager.Instance.PlayerProfile.OpenUDID)) {
            GameManager.Instance.PlayerProfile.OpenUDID = GetUserInfo.GetOpenUDID();
            GameManager.Instance.Save();
        }
        if (_state == PvPState.E_OK) {
            if (PvPUIController.Instance._needToCheckEnergy) {
                _isGoToPractice = true;
                _state = PvPState.E_CHECK_ENERGY;
                PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_PLAYER_INFO"));
                HttpManager.Instance.requestEnergyInfo();
            } else {
                HomeUIController.Instance.GotoPVPLobbyPractice(isPopup);
            }
        } else {
            _isGoToPractice = true;
            init(true);
        }
    }

    /// <summary>
    /// Button callback from the bind confirmation popup. Without a GCID it shows the
    /// E_NO_GAME_CENTER error; otherwise it asks the server to bind.
    /// </summary>
    void requestBind() {
        string gcid = HttpManager.Instance.GCID; 
        if (string.IsNullOrEmpty(gcid)) {
            _state = PvPState.E_NO_GAME_CENTER;
            showBindPopup = true;
            showPopup();
        } else {
            PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_PLAYER_INFO"));
            HttpManager.Instance.requestBindID();
        }
    }

    /// <summary>
    /// Handles the bind-check reply in order. A locally invalid profile or rc "-1" shows the
    /// invalid-data popup (unless running in the background) and stops. A "bind" key asks the
    /// player to confirm binding and resets the weekly and daily counters. Any other reply is
    /// treated as profile data and passed to onRevBindMac.
    /// </summary>
    public void onRevIsBind(HttpMeta hm) {
        if (!GameManager.Instance.PlayerProfile.IsValid) {
            ButtonConfig buttonConfig = new ButtonConfig();
            buttonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
            buttonConfig.script = this;
            buttonConfig._method = "closePopup";
            if (!hm.InBg) {
                PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_DATA_INVALID_POPUP"), string.Empty, string.Empty, null, null, buttonConfig, null, null);
            }
            return;
        }
        if (hm.hasKey("rc")) {
            string rc = hm.getString("rc");
            if (rc == "-1") {
                // rc "-1" also marks the profile invalid, so later replies stop at the first
                // check.
                GameManager.Instance.PlayerProfile.IsValid = false;
                ButtonConfig buttonConfig = new ButtonConfig();
                buttonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
                buttonConfig.script = this;
                buttonConfig._method = "closePopup";
                if (!hm.InBg) {
                    PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_DATA_INVALID_POPUP"), string.Empty, string.Empty, null, null, buttonConfig, null, null);
                }
                return;
            }
        }
        if (hm.hasKey("bind")) {
            if ((PvPUIController.Instance == null) 
                || (!showBindPopup)
                || (GameManager.Instance.CurrentState != GameManager.State.HOME)) {
                return;
            } // if
            ButtonConfig yesButtonConfig = new ButtonConfig();
            yesButtonConfig.script = this;
            yesButtonConfig._method = "requestBind";
            yesButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
            ButtonConfig noButtonConfig = new ButtonConfig();
            noButtonConfig.script = this;
            noButtonConfig._method = "closePopup";
            noButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
            PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_PLAYER_NAME_GC_CONFIRM_ANDROID"), string.Empty, string.Empty, null, yesButtonConfig, null, noButtonConfig, null);
            showBindPopup = false;
            // Zeroed only when already known, so an unknown count keeps falling back to the
            // profile value, which is zeroed next.
            if (_pvpTimesThisWeek != -1) {
                _pvpTimesThisWeek = 0;
            }
            GameManager.Instance.PlayerProfile.PvPTimeThisRank = 0;
            GameManager.Instance.PlayerProfile.PvPWinningStreak = 0;
            GameManager.Instance.PlayerProfile.DailyPvPTime = 0;
            GameManager.Instance.PlayerProfile.PvPBattleFinishedSinceV420 = 0;
            GameManager.Instance.Save();
        } else {
            onRevBindMac(hm);
        }
    }

    /// <summary>
    /// Only failures of get_info and bind_mac matter here. They cancel any pending navigation and
    /// return to E_NO_INIT, so Update will not open a lobby later.
    /// </summary>
    void onError(string method, HttpManager.HttpError error) {
        if (method == "get_info" || method == "bind_mac") {
            if (_isGoToLobby) {
                _state = PvPState.E_NO_INIT;
                _isGoToLobby = false;
            }
            if (_isGoToPractice) {
                _state = PvPState.E_NO_INIT;
                _isGoToPractice = false;
            }
        }
    }

    void closePopup() {
        PopupManager.Instance.Close();
    }

    /// <summary>
    /// Builds an attribute list for a reward item from its minimum values: base damage for weapons
    /// or base resistance for armor, plus each extra attribute whose id is set and is not "0".
    /// Other item types get an empty list.
    /// </summary>
    public EquipAttList GetAttList(ItemData data) {
        // create attList
        EquipAttList attList = ScriptableObject.CreateInstance<EquipAttList>();
        attList.name = "CreateAttForPurchaseStoreItem";
        ItemData.ItemType itemType = ItemData.GetItemType(data);
        switch (itemType) {
            case ItemData.ItemType.Weapon:
                WeaponData weaponData = (WeaponData)data;
                //dmg
                int atk = weaponData._basicAttMin;
                attList.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, atk, true);
                //att 1
                if (weaponData._attrId1 != null && weaponData._attrId1 != "0") {
                    EW_HIT_PARAMS param1 = CraftManager.ParseAttribute(weaponData._attrId1);
                    attList.AddParam(param1, weaponData._attrMin1, true);
                }
                //att 2
                if (weaponData._attrId2 != null && weaponData._attrId2 != "0") {
                    EW_HIT_PARAMS param2 = CraftManager.ParseAttribute(weaponData._attrId2);
                    attList.AddParam(param2, weaponData._attrMin2, true);
                }
                //att 3                             
                if (weaponData._attrId3 != null && weaponData._attrId3 != "0") {
                    EW_HIT_PARAMS param3 = CraftManager.ParseAttribute(weaponData._attrId3);
                    attList.AddParam(param3, weaponData._attrMin3, true);
                }
                break;
            case ItemData.ItemType.Armor:
                ArmorData armorData = (ArmorData)data;
                int def = armorData._basicDefMin;
                attList.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, def, true);
                //att 1
                if (armorData._attrId1 != null && armorData._attrId1 != "0") {
                    EW_HIT_PARAMS param1 = CraftManager.ParseAttribute(armorData._attrId1);
                    attList.AddParam(param1, armorData._attrMin1, true);
                }
                //att 2
                if (armorData._attrId2 != null && armorData._attrId2 != "0") {
                    EW_HIT_PARAMS param2 = CraftManager.ParseAttribute(armorData._attrId2);
                    attList.AddParam(param2, armorData._attrMin2, true);
                }
                //att 3                             
                if (armorData._attrId3 != null && armorData._attrId3 != "0") {
                    EW_HIT_PARAMS param3 = CraftManager.ParseAttribute(armorData._attrId3);
                    attList.AddParam(param3, armorData._attrMin3, true);
                }
                break;
            default:
                break;
        }
        return attList;
    }

    /// <summary>
    /// Applies the profile reply. A "bind" key means this GCID is bound elsewhere, so the error is
    /// shown and GCID cleared. Otherwise it loads match counts, score, rank, energy and ids,
    /// handles a day change, grants any pending weekly award, and starts the rank and energy
    /// timers. It sets E_OK unless the reply is an error.
    /// </summary>
    public void onRevBindMac(HttpMeta hm) {

        if (hm.hasKey("bind")) {
            _state = PvPState.E_GAME_CENTER_USED;
            showBindPopup = true;
            showPopup();
            HttpManager.Instance.GCID = string.Empty;
        } else {
            _winTimes = hm.getInt("win");
            _loseTimes = hm.getInt("lose");
            _drawTimes = hm.getInt("draw");
            _score = hm.getInt("scores");
            _rank = hm.getInt("rank");
            _leftTimes = hm.getInt("power");            
            _userID = hm.getString("uid");
            if (hm.hasKey("thisweek_pvptime")) {
                _pvpTimesThisWeek = hm.getInt("thisweek_pvptime");
            }
            HttpManager.Instance.GCID = hm.getString("gc_id");
            initPvPTimesIndex();

            Hashtable hashtable = hm.getHashTable("award");
            int passTime = hm.getInt("today_remain_time");
            int _dayEndedTime = hm.getInt("daily_time");
            
            // A server day end later than the stored one means the stored day is over, so the
            // daily counters are reset before the timer for the current day is registered.
            if (_dayEndedTime > GameManager.Instance.PlayerProfile.TodayEndTime) {
                GameManager.Instance.PlayerProfile.TodayEndTime = _dayEndedTime;
                onDailyEnd();
            }
            
            TimerManager.Instance.register(passTime, this, DAILY_END_ID);
            // A weekly award is granted only when hc_num is present and positive. Soft currency,
            // free box uses and an optional equipment item come with it, the reward panel is
            // filled in, and requestGetReward follows the save.
            if (hashtable.ContainsKey("hc_num")) {
                int hcValue = hm.getInt("hc_num", hashtable);
                if (hcValue > 0) {
                    int scValue = hm.getInt("sc_num", hashtable);
                    int freeTimes = 0;
                    if (hashtable.ContainsKey("free_times"))
                    {
                        freeTimes = hm.getInt("free_times", hashtable);
                    }
                    GWalletHelper.AddCurrency(hcValue, "CREDIT_IN_GAME_AWARD", "PVP Reward");
                    GameManager.Instance.PlayerProfile.AddSoftCurrency(scValue);
                    GameManager.Instance.PlayerProfile.FreeMboxTime = GameManager.Instance.PlayerProfile.FreeMboxTime + freeTimes;
                    PvPRewardPanelControl.Instance.setHC(hcValue);
                    PvPRewardPanelControl.Instance.setSC(scValue);
                    PvPRewardPanelControl.Instance.setRank(_rank);
                    PvPRewardPanelControl.Instance.setFreeTime(freeTimes);

                    if (hashtable.ContainsKey("equipment_id")) {
                        string equipItemId = hm.getString("equipment_id", hashtable);
                        if (!string.IsNullOrEmpty(equipItemId))
                        {
                            ItemData equipItemData = GameManager.Instance.ItemDatabase[equipItemId];
                            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                            EquipAttList attList = GetAttList(equipItemData);
                            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(equipItemData, itemInfo, attList, 1);
                            PluginManager.Instance.trackPvPRewardReceived("weekly_" + equipItemId, hcValue);
                        }
                            
                        PvPRewardPanelControl.Instance.setIcon(equipItemId);
                    } else {
                        PluginManager.Instance.trackPvPRewardReceived("weekly_", hcValue);
                        PvPRewardPanelControl.Instance.setIcon(string.Empty);
                    }
                    PvPUIController.Instance._isShowReward = true;
                    GameManager.Instance.Save();
                    HttpManager.Instance.requestGetReward();
                } // if (hcValue > 0)
            } // if
            int rankTime = hm.getInt("pvp_remain_time");
             
            PvPRankController.Instance._timer.startTimer(rankTime);
            
            _nextRecoverPowerTime = hm.getInt("remain_recover_time");

            _canGetDaillyScore = (_nextReceiveScoreTime <= 0);
            showBindPopup = false;
            // On an error reply the fields above are already applied, but the state stays as it
            // was, so no lobby navigation happens.
            if (hm.isError()) {
                return;
            }
            _state = PvPState.E_OK;
            StoreUIController.Instance.SetupList();
            PvPUIController.Instance._needToCheckEnergy = false;
            // The daily score timer is replaced rather than added, so only one NEXT_SCORE_ID event
            // is ever pending.
            if (hm.hasKey("remain_receive_time")) {
                _nextReceiveScoreTime = hm.getInt("remain_receive_time");
                TimerManager.Instance.removeEventReal(this, NEXT_SCORE_ID);
                TimerManager.Instance.register(_nextReceiveScoreTime, this, NEXT_SCORE_ID);
            }
            // The recovery countdown is shown and runs only while energy is below the maximum.
            if (_leftTimes < _dataList._maxPower) {
                PvPUIController.Instance._timer.hide(false);
                PvPUIController.Instance._timer.startTimer(_nextRecoverPowerTime);
            } else {
                PvPUIController.Instance._timer.hide(true);
            }
            if (PvPUIController.Instance != null) {
                PvPUIController.Instance.setEnergyPrograss();
            }
            if (hm.isError()) {
                _state = PvPState.E_SERVER_FAILED;
            }
        }
    }

    /// <summary>
    /// Finds the last _pvpTimes threshold already reached, assuming ascending thresholds. With {10,
    /// 50, 100}: 5 matches give -1, 30 give 0, and 100 or more give the last index, 2.
    /// </summary>
    void initPvPTimesIndex() {
        int pvpTime = PvPTimes;
        for (int i = 0; i < _dataList._pvpTimes.Length; ++i) {
            if (pvpTime < _dataList._pvpTimes[i]) {
                _currentPvPTimeIndex = i - 1;
                return ;
            }
        }
        _currentPvPTimeIndex = _dataList._pvpTimes.Length - 1;
    }

    /// <summary>
    /// Stores the token from every reply that has one. A power flag of "1" marks a token requested
    /// by addPower and continues to requestAddPower. Otherwise it is a match token and also carries
    /// energy, the ranked token and the precomputed loss score.
    /// </summary>
    public void onRevToken(HttpMeta hm) {
        if (hm.hasKey("hash_key")) {
            _token = hm.getString("hash_key");
            if (hm.getString("power") == "1"){
                if (hm.isError()) {
                    PopupManager.Instance.Close();
                } else {
                    HttpManager.Instance.requestAddPower(_token);
                }
            } else {
                _leftTimes = hm.getInt("energy");
                _tokenInRank = hm.getString("t");
				_preLoseScore = hm.getInt("prelosescore");
				print("prelose: " + _preLoseScore);
            }
        }
    }

    /// <summary>
    /// On rc "1" the refill cost last computed by getAddPowerCost is debited, energy is set to
    /// full, the recovery timer stops, and the profile's refill count goes up.
    /// </summary>
    public void onRevRequestAddPower(HttpMeta hm) {
        PopupManager.Instance.Close();
        if (hm.getString("rc") == "1") {
            GWalletHelper.SubtractCurrency(_addPowerCost, "DEBIT_IN_APP_PURCHASE", "Power Recover Cost");
            _leftTimes = _dataList._maxPower;
            PvPUIController.Instance._timer.stop();
            PvPUIController.Instance._timer.hide(true);
            PvPUIController.Instance.setEnergyPrograss();
            PluginManager.Instance.trackPvPBuyEnergy(GameManager.Instance.PlayerProfile.AddPowerTimes);
            ++GameManager.Instance.PlayerProfile.AddPowerTimes;
            GameManager.Instance.Save();
        }
    }

    /// <summary>
    /// Refreshes energy and timers. Only a successful, non-error reply returns the state to E_OK,
    /// which lets Update finish a deferred lobby entry.
    /// </summary>
    public void onRecGetEnergyInfo(HttpMeta hm) {
        PopupManager.Instance.Close();
        if (hm.getString("rc") == "1") {
            _leftTimes = hm.getInt("power");
            _nextRecoverPowerTime = hm.getInt("remain_receive_time");
            int rankTime = hm.getInt("pvp_remain_time");
             
            PvPRankController.Instance._timer.startTimer(rankTime);
            if (_leftTimes < _dataList._maxPower) {
                PvPUIController.Instance._timer.hide(false);
                PvPUIController.Instance._timer.startTimer(_nextRecoverPowerTime);
            } else {
                PvPUIController.Instance._timer.hide(true);
            }
            if (!hm.isError()) {
                PvPUIController.Instance._needToCheckEnergy = false;
                _state = PvPState.E_OK;
            }
        } else {
            _state = PvPState.E_SERVER_FAILED;
        }
    }

    /// <summary>
    /// Replaces the match counts with the server's values and tells the reward list whether the
    /// claim succeeded.
    /// </summary>
    public void onRevGetPvPTimesReward(HttpMeta hm) {
        PopupManager.Instance.Close();
        if (hm.getString("rc") == "1") {
            _winTimes = hm.getInt("win");
            _drawTimes = hm.getInt("draw");
            _loseTimes = hm.getInt("lose");
            PvPRewardListController.Instance.onGetPvPTimeReward(true);
        } else {
            PvPRewardListController.Instance.onGetPvPTimeReward(false);
        }
    }

    /// <summary>
    /// Scales the base refill cost by the promotion ratio while the promotion is active, truncating
    /// the result: a cost of 15 at ratio 0.75 gives 11.25, so 11. The result is also kept in
    /// _addPowerCost, which onRevRequestAddPower debits.
    /// </summary>
    public int getAddPowerCost() {
        _addPowerCost = _dataList._powerRecoverCost;
        if (_inPromo) {
            float ratio = _promoData._ratio;
            float temp = (float)_addPowerCost * ratio;
            _addPowerCost = (int)temp;
        }
        return _addPowerCost;
    }

    public PromotionData PromoData {
        get {
            return _promoData;
        }
    }

    public bool InPromo {
        get {
            return _inPromo;
        }
    }

    /// <summary>
    /// Does nothing at full energy. Otherwise it checks hard currency against the current cost and,
    /// if there is enough, requests a power token that onRevToken turns into the refill request.
    /// </summary>
    public void addPower() {
        if (_leftTimes >= PvPManager.Instance.MaxTimes) {
            return;
        }
        getAddPowerCost();
        if (GameManager.Instance.PlayerProfile.CurrentHardCurrency < _addPowerCost) {
            PopupManager.Instance.ShowHcNotEnough();
        } else {
            PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_CONNECTING"));
            HttpManager.Instance.requestToken(true, 0, false);
        }
    }

    /// <summary>
    /// Outside combat, only the soft-currency bonus of a successful reply is granted, and
    /// processing stops there unless test mode is on. In combat, a local-scoring reply with rc "2"
    /// syncs energy and score. A remote reply with rc "ok" takes the final scores and bonuses,
    /// grants the bonus and sets settleReady.
    /// </summary>
    public void onRevSettle(HttpMeta hm) {
        if (GameManager.Instance.CurrentState != GameManager.State.COMBAT) {
            if (hm.hasKey("rc")) {
                if (hm.getString("rc") == "ok") {
                    scBonus = hm.getInt("selfscbonus");
                    GameManager.Instance.PlayerProfile.AddSoftCurrency(scBonus);
                    GameManager.Instance.Save();
                } else {
                    if(test)
                        Debug.LogError("settle rc is not ok: " + hm.getString("rc"));
                }
            } 
            else {
                if(test)
                    Debug.LogError("settle rc is null");
            }

            if (!test)
                return;
        }
        if (_localCalc) {
            if (hm.hasKey("rc")) {
                if (hm.getString("rc") == "2") {
                    _leftTimes = hm.getInt("power");
                    _score = hm.getInt("scores");
                    if (PvPUIController.Instance != null) {
                        PvPUIController.Instance.setEnergyPrograss();
                    }
                }
            }
        } else {
            if (hm.hasKey("rc")) {
                if (hm.getString("rc") == "ok") {
                    _leftTimes = hm.getInt("power");
                    _score = hm.getInt("selffinalscore");
                    _selfScore = _score;
                    _otherRankScore = hm.getInt("otherfinalscore");

                    // In test mode the two settles of one simulated fight arrive in turn. On every
                    // second reply, the previous reply's self and other finals must equal this
                    // reply's other and self finals; otherwise the mismatch is logged.
                    settletimes += 1;
                    if (selffinal != -1 && test && settletimes % 2 != 0) {
                        if (selffinal != _otherRankScore || otherfinal != _selfScore) { 
                            Debug.LogError("total times: " + settletimes + " " + selffinal 
                                + (selffinal != _otherRankScore ? " != " : " == ") + _otherRankScore + " " + otherfinal 
                                + (otherfinal != _selfScore ? " != " : " == ") + _selfScore);
                        }
                    }
                    selffinal = _score;
                    otherfinal = _otherRankScore;

                    scBonus = hm.getInt("selfscbonus");
                    otherScBonus = hm.getInt("otherscbonus");
                    _selfStreakBonus = hm.getInt("selfstreakbonus");
                    _otherStreakBonus = hm.getInt("otherstreakbonus");

                    // The scores above are kept even on an error reply, but the bonus is not
                    // granted and settleReady stays false.
                    if (hm.isError()) {
                        return ;
                    }

                    GameManager.Instance.PlayerProfile.AddSoftCurrency(scBonus);
                    GameManager.Instance.Save();
                    if (PvPUIController.Instance != null) {
                        PvPUIController.Instance.setEnergyPrograss();
                    }
                    settleReady = true;

                    Logger.log(LOG_TYPE.PvPBattle, "my streak: " + GameManager.Instance.PlayerProfile.PvPWinningStreak);
                    Logger.log(LOG_TYPE.PvPBattle, "my score: " + _score 
                        + " - " + _selfStreakBonus + " - " + orgnScore + " = " + (_score - orgnScore - _selfStreakBonus));
                    Logger.log(LOG_TYPE.PvPBattle, "other streak: " + _otherWinningStreak);
                    Logger.log(LOG_TYPE.PvPBattle, "other score: " + _otherRankScore
                        + " - " + _otherStreakBonus + " - " + _otherOrgnScore + " = " + (_otherRankScore - _otherOrgnScore - _otherStreakBonus));
                }
            }
        }
        // Any settle reply makes the next requestRank fetch fresh data from the server.
        _needRequestRank = true;
    }

    /// <summary>
    /// On rc "1" the client-side binding is cleared through unInit and a success message is shown.
    /// Any other code shows the different-id message.
    /// </summary>
    public void onRevUnbind(HttpMeta hm) {
        PopupManager.Instance.Close();
        string rc = hm.getString("rc");
        if (rc == "1") {
            if (HomeUIController.Instance) {
                HomeUIController.Instance.isShowingMessageClose = true;
            }
			Instance.unInit();
            PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_GC_UNBIND_SUCCESS"));
        } else {
			PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_UNLOCK_GC_DIFF_ID"));
        }
    }

    /// <summary>
    /// The daily flag is cleared on every reply. rc "1" means the daily score was granted: 50
    /// points are added locally and shown at once if the PvP UI is visible, otherwise flagged for
    /// ShouldShowScorePopup. Codes other than "1" and "3" schedule the next attempt from
    /// remain_receive_time.
    /// </summary>
    public void onReciveScore(HttpMeta hm) {
         _canGetDaillyScore = false;

		string rc = hm.getString("rc");
        if (!hm.isError()) {
            if (rc == "1") {
                _score += 50;
                _needRequestRank = true;
                if (PvPUIController.Instance != null && PvPUIController.Instance.IsShowing) {
					PopupManager.Instance.ShowGeneralPopup(LanguageTextManager.GetString("IDS_PVP_DAILY_REWARD_POPUP"), LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "closePopup");
                    PvPUIController.Instance._scoreNum.Text = _score + string.Empty;
                } else {
                    _showScorePopup = true;
                }
            } else if (rc != "3") {
                _nextReceiveScoreTime = hm.getInt("remain_receive_time");
                TimerManager.Instance.register(_nextReceiveScoreTime, this, NEXT_SCORE_ID);
            }
        }

    }

    /// <summary>
    /// True while the rank period is closed. onRevRankTime and onRevRank set it, and the
    /// PVP_RANK_ID timer flips it.
    /// </summary>
    bool _isRankClose;

    /// <summary>
    /// While the rank period is closed, an 1800-second REST_STATE_ID timer is armed to return to
    /// E_NO_INIT; otherwise the state is reset at once. The reply arrives in onRevRankTime.
    /// </summary>
    public void requestRankTime(bool inBg) {
        if (_isRankClose) {
            TimerManager.Instance.registerReal(60 * 30, this, REST_STATE_ID);
        } else {
            _state = PvPState.E_NO_INIT;
        }
        HttpManager.Instance.requestRankTime(inBg);
    }

    public bool IsRankClose { 
        get {
            return _isRankClose;
        } 
    }

    /// <summary>
    /// A remaining time of 0 means the rank period has closed. Weekly counters and the streak are
    /// reset, the countdown switches to the next cycle's start, and a RESET_LOGIN_ID timer is set
    /// for whatever is left of 20 minutes since the close.
    /// </summary>
    public void onRevRankTime(HttpMeta hm) {
        int time = hm.getInt("pvp_remain_time");
        if (time == 0) {
            _isRankClose = true;
            if (_pvpTimesThisWeek != -1) {
                _pvpTimesThisWeek = 0;
            }
            GameManager.Instance.PlayerProfile.PvPTimeThisRank = 0;
            GameManager.Instance.PlayerProfile.PvPWinningStreak = 0;
            GameManager.Instance.Save();
            time = hm.getInt("next_cycle_remain_time");

            int pvp_past_time = hm.getInt("pvp_past_time");
            if (pvp_past_time <= 0) {
                pvp_past_time = 0;
            }
            // Negative past times count as 0. With 300 seconds already past, the reset fires in
            // 1200 - 300 = 900 seconds.
            pvp_past_time = (20 * 60) - pvp_past_time;
            TimerManager.Instance.registerReal(pvp_past_time, this, RESET_LOGIN_ID);
        } else {
            _isRankClose = false;
        }
        // The PVP_RANK_ID timer flips _isRankClose when the period changes.
        if (time != 0) {
            TimerManager.Instance.registerReal(time, this, PVP_RANK_ID);
        }
        if (MainMenuController.Instance != null) {
            MainMenuController.Instance._pvpTimer.startTimer(time);
            MainMenuController.Instance.setTimerText();
        }
    }

    /// <summary>
    /// Parses the rank reply in stages: the all-time tables, then own all-time score and rank. Only
    /// if a "rank" list exists does it go on to own weekly score and rank, the award range, and
    /// this week's and last week's lists. A parse exception sets E_SERVER_FAILED, reports a server
    /// error and stops. An error reply stops at each checkpoint, and the UI is notified only at the
    /// end.
    /// </summary>
    public void onRevRank(HttpMeta hm) {
        _allTimeRewardCurIndex = hm.getInt("current_index");

        Logger.log(LOG_TYPE.PvPLobby, "_allTimeRewardCurIndex " + _allTimeRewardCurIndex);

        ArrayList allTimeRankTable = null;
        ArrayList rewardTable = null;
        ArrayList rewardIndexes = null;
        allTimeRankTable = hm.getArray("alltime_rank");
        rewardTable = hm.getArray("alltime_reward");
        rewardIndexes = hm.getArray("reward_indexes");
        if (allTimeRankTable != null && rewardTable != null && rewardIndexes != null) {
            try {
                OnRcvRankAllTimeRewardData(allTimeRankTable, rewardTable, rewardIndexes);
            } catch (Exception e) {
                Debug.Log(e);
                _state = PvPState.E_SERVER_FAILED;
                HttpManager.Instance.reportError(HttpManager.HttpError.server_error);
                return;
            }
        } else {
            Logger.log(LOG_TYPE.PvPLobby, "all time data null");
        }

        Hashtable ownTable = hm.getHashTable("own");
        _allTimeScore = hm.getInt("alltime_scores", ownTable);
        _allTimeRank = hm.getInt("alltime_rank", ownTable);

        if (hm.isError()) {
            return;
        }

        // No weekly list means the week has ended. The UI is notified right away, and the weekly
        // fields keep their previous values.
        if (!hm.hasKey("rank")) {
            Logger.log(LOG_TYPE.PvPLobby, "no rank");
            _isWeekEnded = true;
            _isRankClose = true;
            PvPUIController.Instance.onReceiveRank(false);            
            return;
        }

        _isWeekEnded = false;
        _isRankClose = false;
        Logger.log(LOG_TYPE.PvPLobby, "has key rank");
        _score = hm.getInt("scores", ownTable);
        // The rank arrives as a floating-point number and is truncated.
        _rank = (int)hm.getDouble("rank", ownTable);

        Hashtable hashTable = hm.getHashTable("award");
        _topRewardMax = hm.getInt("max_award", hashTable);
        _topRewardMin = hm.getInt("min_award", hashTable);
        _topRewardItem = hm.getString("equipment_id", hashTable);
        _rankLength = hm.getInt("total_user");
        _rankRewardNumber = hm.getInt("award_rank", hashTable);

        if (hm.isError()) {
            return;
        }

        ArrayList _rankTable = null;
        if (hm.hasKey("rank")) {
            _rankTable = hm.getArray("rank");
        }
        if (_rankTable != null) {
            try {
                OnRcvRankThisWeekData(_rankTable);
            } catch (Exception e) {
                Debug.Log(e);
                _state = PvPState.E_SERVER_FAILED;
                HttpManager.Instance.reportError(HttpManager.HttpError.server_error);
                return;
            }
        } else {
            Logger.log(LOG_TYPE.PvPLobby, "this week data null");
        }
        
        if (hm.isError()) {
            return;
        }
        ArrayList _lastRankTable = null;
        if (hm.hasKey("last_rank")) {
            _lastRankTable = hm.getArray("last_rank");
        }
        if (_lastRankTable != null) {
            try {
                OnRcvRankLastWeekData(_lastRankTable);
            } catch (Exception e) {
                Debug.Log(e);
                _state = PvPState.E_SERVER_FAILED;
                HttpManager.Instance.reportError(HttpManager.HttpError.server_error);
                return;
            }
        } else {
            Logger.log(LOG_TYPE.PvPLobby, "last week data null");
        }
        if (hm.isError()) {
            return;
        }     
        
        Logger.log(LOG_TYPE.PvPLobby, "no error in rcv rank");
        if (!hm.isError()) {
            if (PvPUIController.Instance != null) {
                PvPUIController.Instance.onReceiveRank(false);
            }
        } else {
            Logger.log(LOG_TYPE.PvPLobby, "hm error");
        }
    }
    
    void OnRcvRankAllTimeRewardData(ArrayList rankTable, ArrayList rewardTable, ArrayList rewardIndexes) {
        _allTimeIds = new string[rankTable.Count + 1];
        _allTimeScores = new int[rankTable.Count];
        _allTimeRewardDemandScore = new int[rewardTable.Count];
        _allTimeRewardDemandRank = new int[rewardTable.Count];
        _allTimeRewardCount = new int[rewardTable.Count];
        _allTimeRewardRcvIndexes = new int[rewardIndexes.Count];
        int i = 0;
        if (rankTable.Count == 0) {
            _allTimeIds = null;
            _allTimeScores = null;
        } else {
            i = 0;
            foreach (object _obj in rankTable) {
                ArrayList _data = (ArrayList)_obj;
                _allTimeIds[i] = _data[0].ToString();
                _allTimeScores[i] = (int)Convert.ToDouble(_data[1]);
                ++i;
            } // foreach
        }

        // An empty reward table also clears the current index and the pending reward indexes.
        if (rewardTable.Count == 0) {
            _allTimeRewardCurIndex = -1;
            _allTimeRewardDemandScore = null;
            _allTimeRewardDemandRank = null;
            _allTimeRewardCount = null;
            _allTimeRewardRcvIndexes = null;
        } else {
            i = 0;
            foreach (object _obj in rewardTable) {
                ArrayList _data = (ArrayList)_obj;
                _allTimeRewardDemandRank[i] = (int)Convert.ToDouble(_data[0]);
                _allTimeRewardDemandScore[i] = (int)Convert.ToDouble(_data[1]);
                _allTimeRewardCount[i] = (int)Convert.ToDouble(_data[2]);
                ++i;
            }

            if (rewardIndexes.Count == 0) {
                Logger.log(LOG_TYPE.PvPLobby, "reward list count 0");
                _allTimeRewardRcvIndexes = null;
            } else {
                i = 0;
                foreach (object _obj in rewardIndexes) {
                    _allTimeRewardRcvIndexes[i] = (int)Convert.ToDouble(_obj);
                    Logger.log(LOG_TYPE.PvPLobby, _allTimeRewardRcvIndexes[i]);
                    ++i;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same [id, score] layout. An empty list leaves both arrays null, which requestRank
    /// reads as an ended week.
    /// </summary>
    void OnRcvRankThisWeekData(ArrayList rankTable) {
        _ids = new string[rankTable.Count];
        _scores = new int[rankTable.Count];
        int i = 0;
        if (rankTable.Count == 0) {
            _ids = null;
            _scores = null;
        } else {
            i = 0;
            foreach (object _obj in rankTable) {
                ArrayList _data = (ArrayList)_obj;
                _ids[i] = _data[0].ToString();
                _scores[i] = (int)Convert.ToDouble(_data[1]);
                ++i;
            }
        }
    }

    /// <summary>
    /// Same parsing for last week's list, kept separately for requestLastGCName.
    /// </summary>
    void OnRcvRankLastWeekData(ArrayList rankTable) {
        _lastIds = new string[rankTable.Count + 1];
        _lastWeekScores = new int[rankTable.Count];
        int i = 0;
        if (rankTable.Count == 0) {
            _lastIds = null;
            _lastWeekScores = null;
        } else {
            i = 0;
            foreach (object _obj in rankTable) {
                ArrayList _data = (ArrayList)_obj;
                _lastIds[i] = _data[0].ToString();
                _lastWeekScores[i] = (int)Convert.ToDouble(_data[1]);
                ++i;
            }
        }
    }

    public void RequestAllTimeReward(int index) {
        HttpManager.Instance.RequestAllTimeReward(index);
    }

    /// <summary>
    /// On rc "1", the reward at the first pending index is granted as free box uses, and that index
    /// is dropped from the front of the queue. Indexes {2, 5} grant _allTimeRewardCount[2] and
    /// leave {5}; a single index leaves null. rc "0" shows a failure message.
    /// </summary>
    public void OnRcvAllTimeReward(HttpMeta hm) {
        string rc = hm.getString("rc");
        if (!hm.isError()) {
            if (rc == "1") {
                if (_allTimeRewardRcvIndexes == null || _allTimeRewardRcvIndexes.Length == 0) {
                    return;
                }
                int mBoxRewardCount = _allTimeRewardCount[_allTimeRewardRcvIndexes[0]];
                GameManager.Instance.PlayerProfile.FreeMboxTime = GameManager.Instance.PlayerProfile.FreeMboxTime + mBoxRewardCount;
                GameManager.Instance.Save();                
                if (_allTimeRewardRcvIndexes.Length == 1) {
                    Logger.log(LOG_TYPE.PvPLobby, "_allTimeRewardRcvIndexes = null");
                    _allTimeRewardRcvIndexes = null;
                } else if (_allTimeRewardRcvIndexes.Length > 1) {
                    int[] indexes = new int[_allTimeRewardRcvIndexes.Length - 1];
                    for (int i = 0; i < indexes.Length; ++i) {
                        indexes[i] = _allTimeRewardRcvIndexes[i + 1];
                        Logger.log(LOG_TYPE.PvPLobby, indexes[i]);
                    }
                    _allTimeRewardRcvIndexes = indexes;
                }
                PopupManager.Instance.Close();
                PopupManager.Instance.ShowGeneralPopup(LanguageTextManager.GetString("IDS_PVP_RECEIVED_ALLTIMEREWARD"), LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "closePopup");
                PluginManager.Instance.trackPvPRewardReceived("alltime_mbox_free", mBoxRewardCount);
                PvPRankController.Instance.SetRewardPanel();
            } else if (rc == "0") {
                PopupManager.Instance.Close();
                PopupManager.Instance.ShowGeneralPopup(LanguageTextManager.GetString("IDS_PVP_GETFAILED_ALLTIMEREWARD"), LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "closePopup");
            }
        }
    }

    public string getRewardText1() {

        return string.Format(LanguageTextManager.GetString("IDS_PVP_TOP_REWARD_100"),_topRewardMax, _topRewardMin);

    }

    public string getRewardText2() {
        return string.Format(LanguageTextManager.GetString("IDS_PVP_TOP_REWARD_30"), _topRateReward);
    }
    
    /// <summary>
    /// Loads names for one page of this week's ids. Page 2 with max 10 covers indexes 20 to 29,
    /// with the end clamped to the list length; _ids must not be null.
    /// </summary>
    public void requestGCName(int page, int max) {
        int start = page* max, end = start + max;
        if (end > _ids.Length) {
            end = _ids.Length;
        }
        string[] ids = new string[end - start + 1];
        int j = 0;
        while (start < end) {
            ids[j] = _ids[start];
            ++start;
            ++j;
        }
        PvPRankController.Instance._gcUI.GCIds = ids;
        PvPRankController.Instance._gcUI.load();
    }
    public void requestLastGCName() {
        PvPRankController.Instance._gcUI.GCIds = _lastIds;
        PvPRankController.Instance._gcUI.load();
    }
    public void requestAllTimeGCName() {
        PvPRankController.Instance._gcUI.GCIds = _allTimeIds;
        PvPRankController.Instance._gcUI.load();
    }

    int _currentRound;
    /// <summary>
    /// Setting the round also refreshes the round label on the HUD.
    /// </summary>
    public int CurRound {
        get {
            return _currentRound;
        } set {
            _currentRound = value;
            setRoundText();
        }
    }

    public TimerController timerPVP;

    /// <summary>
    /// Clears the per-match counts and bonuses for this player; StartRound calls it.
    /// </summary>
    void ResetSelfData() {
        settleReady = false;
        roundWinTimes = 0;
        roundLoseTimes = 0;
        roundDrawTimes = 0;
        scBonus = 0;
        _selfStreakBonus = 0;
    }

    /// <summary>
    /// Clears the opponent's scores, name and streak data.
    /// </summary>
    public void ResetOtherData() {
        _otherPowerScore = 0;
        _otherRankScore = 0;
        _otherNickname = string.Empty;
        _otherStreakBonus = 0;
        _otherWinningStreak = 0;
    }
    

    /// <summary>
    /// Runs only in a multiplayer PvP session. It resets the per-match state and starts round 1.
    /// Only the master client runs the countdown; other clients just set the timer's time.
    /// shortRound forces 20-second rounds.
    /// </summary>
    public void StartRound() {
        if (!(NetworkManager.Instance.IsPVPEnabled && VALMELORNetworkManager.Instance.IsMultiplayerMode)) {
            return;
        }
        Logger.log(LOG_TYPE.PvPBattle, "StartRound");
        ResetSelfData();
       

        CombatController.Instance.SetNextPVPFightState();
        timerPVP._text = HUD.Instance._pvpRoundTimerText;
        timerPVP._customFormat = "{0}";
        timerPVP._format = TimerController.TimeFormat.min_second;
        timerPVP.ConnectCallbackScript(Instance);
        int roundTime = (int)getPvPData(GameManager.Instance.SelectedStageId)._roundTime;
        if (shortRound) {
            roundTime = 20;
        }
        if (NetworkManager.IsMasterClient) {
            timerPVP.startTimer(roundTime);
        } else {
            timerPVP.curTime = roundTime;
        }
        _currentRound = 1;
        setRoundText();
    }

    void setRoundText() {
        string txt = LanguageTextManager.GetString("IDS_PVP_SUMMARY_ROUND");
        if (CombatController.Instance) {
            CombatController.Instance._hud._pvpRoundText.Text = string.Format(txt, _currentRound);
        }
    }

    /// <summary>
    /// Maps round and result to a sign index, three slots per round: win 0, draw 1, lose 2. A lost
    /// round 2 gives (2 - 1) * 3 + 2 = 5.
    /// </summary>
    public void setRoundResult(int result) {
        int index = (_currentRound - 1)*3;
        if (result == (int)Result.E_DRAW) {
            index += 1;
        } else if (result == (int)Result.E_LOSE) {
            index += 2;
        }
        CombatController.Instance._hud.ShowRoundSigns(_currentRound, index);
    }

    public bool shortRound;
    public bool infiniteMode;
    public Result curRoundResult;
    /// <summary>
    /// Records the round result and settles when one side holds a majority of the configured rounds
    /// or all rounds are played, unless infiniteMode is set. It then stops buffs and damage over
    /// time and returns the local player to idle.
    /// </summary>
    public void OnRoundOver() {
        setRoundResult((int)Instance.curRoundResult);
        if (curRoundResult == Result.E_WIN) {
            roundWinTimes ++;
            
        } else if (curRoundResult == Result.E_DRAW) {
            roundDrawTimes ++;
        } else {
            roundLoseTimes ++;
        }
        Logger.log(LOG_TYPE.PvPBattle, "cur result: " + curRoundResult
                    + " win: " + roundWinTimes
                    + " lose: " + roundLoseTimes
                    + " draw: " + roundDrawTimes
                    + " total: " + CombatController.Instance.CurPvpRound);
        int roundNum = getPvPData(GameManager.Instance.SelectedStageId)._roundNumber;
        if (!infiniteMode) {
            // With 3 rounds, a majority is (3 + 1) / 2 = 2 wins or losses; with 5 rounds it is 3.
            if (roundWinTimes >= (roundNum + 1) / 2 || roundLoseTimes >= (roundNum + 1) / 2 || CombatController.Instance.CurPvpRound >= roundNum) {
                Settle();
            }
        }

        foreach (ActionController ac in CombatController.Instance.PlayerControllers) {
            BufferEffect.StopAllBuffer(ac);
            if (ac.IsMine && ac.CurrentState != (int)EW_STATE_LIST.STATE_DIE && ac.CurrentState != (int)EW_STATE_LIST.STATE_PVP_RESPAWN) {
                // Attacks, dashes and skills are interrupted at once. Other states go idle after
                // their current animation state changes.
                if (ac.CurrentState == (int)EW_STATE_LIST.STATE_ATTACK 
                    || ac.CurrentState == (int)EW_STATE_LIST.STATE_DASH
                    || ac.CurrentState == (int)EW_STATE_LIST.STATE_SKILL) {
                    ac.SetNextState(EW_STATE_LIST.STATE_IDLE);
                } else {
                    StartCoroutine(WaitForSetToIdle(ac));
                }
            }
        }
        DotManager.Instance.RemoveAllDot();
    }

    /// <summary>
    /// Polls each frame until the animation state name differs from the one seen at the start, then
    /// switches to idle. It keeps waiting for as long as the name stays the same.
    /// </summary>
    IEnumerator WaitForSetToIdle(ActionController ac) {        
        string curStateName = ac.AniViewer.CurrentAniState.name;
        while (ac.AniViewer.CurrentAniState.name == curStateName) {
            yield return null;
        }
        ac.SetNextState(EW_STATE_LIST.STATE_IDLE); 
    }

    public void StartNextRound() {
        Logger.log(LOG_TYPE.PvPBattle, "enter start next round");
        CombatController.Instance.onNextRound();
    }

    /// <summary>
    /// Waits one frame plus sec, respawns players, and waits 2 more seconds. It then sets up and
    /// starts the round timer the same way StartRound does and advances the round counter.
    /// </summary>
    public IEnumerator nextRound(float sec) {
        Logger.log(LOG_TYPE.PvPBattle, "nextRound");
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(sec);
        
        CombatController.Instance.PVP_PlayerRespawn();
        yield return new WaitForSeconds(2.0f);
        
        Logger.log(LOG_TYPE.PvPBattle, "start next round SetNextPVPFightState");
        CombatController.Instance.SetNextPVPFightState();
        timerPVP._text = HUD.Instance._pvpRoundTimerText;
        timerPVP._customFormat = "{0}";
        timerPVP._format = TimerController.TimeFormat.min_second;
        timerPVP.ConnectCallbackScript(Instance);
        int roundTime = (int)getPvPData(GameManager.Instance.SelectedStageId)._roundTime;
        if (shortRound) {
            roundTime = 20;
        }
        if (NetworkManager.IsMasterClient) {
            timerPVP.startTimer(roundTime);
        } else {
            timerPVP.curTime = roundTime;
        }
        _currentRound ++;
        setRoundText();
    }    

    /// <summary>
    /// When the round timer ends, the round is closed and play moves on. When the promotion timer
    /// ends, the discount flips on or off and the discount label updates; if the discount turns on,
    /// the timer restarts for the promotion's full duration.
    /// </summary>
    public void onCountDownTimeUp(TimerController sender, int passTime) {
        if (sender == timerPVP) {
            CombatController.Instance.roundTimeUp();
            StartNextRound();
        } else if (sender == _promoTimer) {
            _inPromo = !_inPromo;
            if (PvPUIController.Instance != null) {
                PvPUIController.Instance._promoDiscount.gameObject.SetActive(_inPromo);
                string text = "{0}";
                PvPUIController.Instance._promoDiscount.Text = string.Format(text, Mathf.RoundToInt(_promoData._ratio*100f) + "%");
            }

            if (_inPromo) {
                int timeAmount = (int)_promoData.EndTime.Subtract(_promoData.StartTime).TotalSeconds;
                _promoTimer.startTimer(timeAmount);
            }
        }
	}

    /// <summary>
    /// Moves the remaining time of the pending PVP_RANK_ID event onto the main menu countdown; this
    /// call also removes the event from TimerManager.
    /// </summary>
    public void startRankTimer() {
        float timeleft = TimerManager.Instance.removeEventReal(this, PVP_RANK_ID);
        MainMenuController.Instance._pvpTimer.startTimer((int)timeleft);
    }

    /// <summary>
    /// Dropping out during a fight settles as a loss of every round, and the precomputed loss score
    /// is then added to _score. _lock keeps a re-entrant disconnect from settling twice.
    /// </summary>
    public void OnSelfDisconnected() {
		if (_isPvPFighting) {
			PluginManager.Instance.trackPvPDrop();
		}
        if (!_isPvPFighting || _lock) {
            return;
        }
        _lock = true;
        int roundNum = getPvPData(GameManager.Instance.SelectedStageId)._roundNumber;
        roundLoseTimes = roundNum;
        roundWinTimes = 0;
        roundDrawTimes = 0;
        Settle();
        _score += _preLoseScore;
        _lock = false;
    }

    /// <summary>
    /// When the opponent drops, the round timer and input are stopped, the match settles as a win
    /// of every round, and the mission is then waited on to finish.
    /// </summary>
    public void OnOtherDisconnected() { 
        if (!_isPvPFighting || _lock) {
            return;
        }
        _lock = true;
        if (timerPVP != null) {
           timerPVP.stop();
        }
        CombatController.Instance.PlayerAcceptInput = false;

        int roundNum = getPvPData(GameManager.Instance.SelectedStageId)._roundNumber;
        roundWinTimes = roundNum;
        roundLoseTimes = 0;
        roundDrawTimes = 0;
        Settle();

        StartCoroutine(CombatController.Instance.WaitForMissionFinish(3f));
        _lock = false;
    }

    /// <summary>
    /// Public entry to the same score computation that Settle uses.
    /// </summary>
    public void SimCalc(Result re, int selfStartScore, int otherStartScore, 
                        ref int finalScore, ref int otherFinalScore, ref int selfStreakBonus, ref int otherStreakBonus) {
        computeScore(re, selfStartScore, otherStartScore, ref finalScore, ref otherFinalScore, ref selfStreakBonus, ref otherStreakBonus);
    }

    /// <summary>
    /// Computes both score changes from the fields _score and _otherRankScore and from the
    /// LateGameConst scales and thresholds. A draw leaves the outputs as passed in. For a decided
    /// match, the score gap is clamped to plus or minus the clamp and turned into val = 51 - gap /
    /// 10, which shrinks as the winner's lead grows.
    /// </summary>
    void computeScore(Result re, int selfStartScore, int otherStartScore, 
                      ref int selfChangeScore, ref int otherChangeScore, ref int selfStreakBonus, ref int otherStreakBonus) {
        float s1 = GameManager.Instance.LateGameConst.pvpScoreScale1;
        float s2 = GameManager.Instance.LateGameConst.pvpScoreScale2;
        float s3 = GameManager.Instance.LateGameConst.pvpScoreClamp;
        float t1 = GameManager.Instance.LateGameConst.pvpScoreThrshMin;
        float t2 = GameManager.Instance.LateGameConst.pvpScoreThrshMaxWin;
        float t3 = GameManager.Instance.LateGameConst.pvpScoreThrshMaxLose;
        if (re == Result.E_DRAW) {

        } else if (re == Result.E_LOSE) {
            // Loss example: with the opponent 200 points higher and a clamp of at least 200, val =
            // 51 - 20 = 31, so this player loses 31 and the opponent gains 31 plus their streak
            // bonus. Below the minimum threshold the loss is only 1; above the lose threshold it
            // is scaled by s1.
            float val = _otherRankScore - _score;
            val = Mathf.Min(s3, val);
            val = Mathf.Max(-s3, val);
            val = 51.0f - val / 10.0f;
            selfChangeScore = -(int)val;
            if (_score < t1) {
                selfChangeScore = -1;
            } else if (_score > t3) {
                selfChangeScore = -(int)((float)s1 * val);
            }

            otherChangeScore = (int)val;
            if (OtherRankScore < t2) {
                otherChangeScore = (int)(s2 * val);
            }
            otherStreakBonus = CalculateStreakBonus(_otherWinningStreak);
            otherChangeScore += otherStreakBonus;
        } else {
            // Win example: with this player 200 points higher, val = 31, so a stronger winner
            // gains less. Below the win threshold the gain is scaled by s2, and the profile's
            // winning streak adds a bonus.
            float val = _score - _otherRankScore;
            val = Mathf.Min(s3, val);
            val = Mathf.Max(-s3, val);
            val = 51.0f - val / 10.0f;
            selfChangeScore = (int)val;
            if (_score < t2) {
                selfChangeScore = (int)(s2 * val);
            }
            selfStreakBonus = CalculateStreakBonus(GameManager.Instance.PlayerProfile.PvPWinningStreak);
            selfChangeScore += selfStreakBonus;

            otherChangeScore = -(int)val;
            if (OtherRankScore < t1) {
                otherChangeScore = -1;
            } else if (OtherRankScore > t3) {
                otherChangeScore = -(int)((float)s1 * val);
            } 
        }
    }

    /// <summary>
    /// Maps a streak to a bonus using the first three bands, each [min, max). Below the first band
    /// there is no bonus, and any streak above that matches none of the three bands gets the third
    /// band's bonus. With bands {3-5: 10, 5-10: 20, 10-99: 30}, streaks 2, 4, 7 and 150 give 0, 10,
    /// 20 and 30. The table needs at least three entries.
    /// </summary>
    int CalculateStreakBonus(int streak) {
        int streakBonus = 0;
        PvPWinningStreakData[] datas = _dataList._pvpWinningSteakData;
        if (streak < datas[0]._streakMin) {
            streakBonus = 0;
        } else if (streak >= datas[0]._streakMin && streak < datas[0]._streakMax) {
            streakBonus = datas[0]._streakBonus;
        } else if (streak >= datas[1]._streakMin && streak < datas[1]._streakMax) {
            streakBonus = datas[1]._streakBonus;
        } else if (streak >= datas[2]._streakMin && streak < datas[2]._streakMax) {
            streakBonus = datas[2]._streakBonus;
        } else {
            streakBonus = datas[2]._streakBonus;
        }
        return streakBonus;
    }

    public int scBonus;
    public int otherScBonus;
	/// <summary>
	/// Ends the match once: it returns unless a fight is running, and clears _isPvPFighting on
	/// every path that completes. Practice grants fixed soft currency and spends energy locally. A
	/// ranked match updates win, draw and loss counts and streaks, then either computes scores
	/// locally and sends the change, or sends the result to the server and waits for onRevSettle.
	/// </summary>
	public void Settle() {
        if (!_isPvPFighting) {
            return ;
        }
        if (NetworkManager.IsMasterClient) {
            NetworkManager.Instance.ResetNickname();
        }
        _currentRound = 0;
        // compute
        if (IsPractice) {
            // Practice bonuses are read from LateGameConst at each settle, replacing the field
            // defaults.
            scBonusPractice_Win = GameManager.Instance.LateGameConst.pvpPracticeScBonusWin;
            scBonusPractice_Lose = GameManager.Instance.LateGameConst.pvpPracticeScBonusLose;
            scBonusPractice_Draw = GameManager.Instance.LateGameConst.pvpPracticeScBonusDraw;
            if (matchResult == Result.E_WIN) {
                scBonus = scBonusPractice_Win;
                otherScBonus = scBonusPractice_Lose;
            } else if (matchResult == Result.E_DRAW) {
                scBonus = scBonusPractice_Draw;
                otherScBonus = scBonusPractice_Draw;
            } else if (matchResult == Result.E_LOSE) {
                scBonus = scBonusPractice_Lose;
                otherScBonus = scBonusPractice_Win;
            }
            GameManager.Instance.PlayerProfile.AddSoftCurrency(scBonus);
            ++ GameManager.Instance.PlayerProfile.PvPBattleFinishedSinceV420;
            GameManager.Instance.Save();
            // Spends one energy point. Dropping from full to one below starts the recovery
            // countdown, which stays hidden while energy is full.
            --_leftTimes;
            if (_leftTimes == _dataList._maxPower - 1 && PvPUIController.Instance != null) {
                PvPUIController.Instance._timer.startTimer(_dataList._powerRecoverTime);
                PvPUIController.Instance._timer.hide(false);
            }
            _isPvPFighting = false;
            PluginManager.Instance.trackPvPEnd(matchResult, true);
            settleReady = true;
        } else {
			// Starting scores kept for the score-change logs here and in onRevSettle.
			orgnScore = _score;
			OtherOrgnScore = _otherRankScore;
			PluginManager.Instance.trackPvPEnd(matchResult, false);
			if (_localCalc) {
	            if (matchResult == Result.E_WIN) {
                    scBonus = scBonus_Win;
                    otherScBonus = scBonus_Lose;
	                ++_winTimes;
	                GameManager.Instance.PlayerProfile.PvPWinningStreak = GameManager.Instance.PlayerProfile.PvPWinningStreak + 1;
                    _otherWinningStreak = 0;
	            } else if (matchResult == Result.E_DRAW) {
                    scBonus = scBonus_Draw;
                    otherScBonus = scBonus_Draw;
	                ++_drawTimes;
	                GameManager.Instance.PlayerProfile.PvPWinningStreak = 0;
                    _otherWinningStreak = 0;
	            } else if (matchResult == Result.E_LOSE) {
                    scBonus = scBonus_Lose;
                    otherScBonus = scBonus_Win;
	                ++_loseTimes;
	                GameManager.Instance.PlayerProfile.PvPWinningStreak = 0;
                    ++_otherWinningStreak;
	            }
                GameManager.Instance.PlayerProfile.AddSoftCurrency(scBonus);
                GameManager.Instance.Save();

                int selfscore = 0, otherscore = 0;
                // An empty ranked token means the match does not count for ranking: no score
                // change is computed and the weekly count is reset.
                if (_tokenInRank != string.Empty) {
                    computeScore(matchResult, _score, _otherRankScore, ref selfscore, ref otherscore, ref _selfStreakBonus, ref _otherStreakBonus);
                    if (_pvpTimesThisWeek != -1) {
                        _pvpTimesThisWeek ++;
                    }
                    GameManager.Instance.PlayerProfile.PvPTimeThisRank += 1;
                    GameManager.Instance.PlayerProfile.DailyPvPTime += 1;   
                } else {
                    Logger.log(LOG_TYPE.PvPLobby, "token null.");
                    if (_pvpTimesThisWeek != -1) {
                        _pvpTimesThisWeek = 0;
                    }
                    GameManager.Instance.PlayerProfile.PvPTimeThisRank = 0;
                }
                _score += selfscore;
                _selfScore = _score;
                _otherRankScore += otherscore;
                --_leftTimes;
                if (_leftTimes == _dataList._maxPower - 1 && PvPUIController.Instance != null) {
                    PvPUIController.Instance._timer.startTimer(_dataList._powerRecoverTime);
                    PvPUIController.Instance._timer.hide(false);
                }
                // The server receives the difference from the loss already reported in
                // startBattle.
                HttpManager.Instance.requestSettleLocal((int)matchResult, (selfscore - _preLoseScore), _token);
                Logger.log(LOG_TYPE.PvPBattle, "my streak: " + GameManager.Instance.PlayerProfile.PvPWinningStreak);
                Logger.log(LOG_TYPE.PvPBattle, "my score: " + _score 
					+ " - " + _selfStreakBonus + " - " + orgnScore + " = " + (_score - orgnScore - _selfStreakBonus));
                Logger.log(LOG_TYPE.PvPBattle, "other streak: " + _otherWinningStreak);
                Logger.log(LOG_TYPE.PvPBattle, "other score: " + _otherRankScore
					+ " - " + _otherStreakBonus + " - " + _otherOrgnScore + " = " + (_otherRankScore - _otherOrgnScore - _otherStreakBonus));
	        } else {
	            if (matchResult == Result.E_WIN) {
	                ++_winTimes;
	                GameManager.Instance.PlayerProfile.PvPWinningStreak = GameManager.Instance.PlayerProfile.PvPWinningStreak + 1;
                    _otherWinningStreak = 0;
	            } else if (matchResult == Result.E_DRAW) {
	                ++_drawTimes;
	                GameManager.Instance.PlayerProfile.PvPWinningStreak = 0;
                    _otherWinningStreak = 0;
	            } else if (matchResult == Result.E_LOSE) {
	                ++_loseTimes;
	                GameManager.Instance.PlayerProfile.PvPWinningStreak = 0;
                    ++_otherWinningStreak;
	            }

                if (_tokenInRank != string.Empty) { 
                    if (_pvpTimesThisWeek != -1) {
                        _pvpTimesThisWeek ++;
                    }
                    GameManager.Instance.PlayerProfile.PvPTimeThisRank += 1;
                    GameManager.Instance.PlayerProfile.DailyPvPTime += 1;
                } else {
                    Logger.log(LOG_TYPE.PvPLobby, "token null.");
                    if (_pvpTimesThisWeek != -1) {
                        _pvpTimesThisWeek = 0;
                    }
                    GameManager.Instance.PlayerProfile.PvPTimeThisRank = 0;
                }

                // Remote settling sends the updated streaks; the new scores are applied when
                // onRevSettle receives the reply.
                HttpManager.Instance.requestSettleRemote((int)matchResult, _otherRankScore, _token, 
                                                     GameManager.Instance.PlayerProfile.PvPWinningStreak, _otherWinningStreak);
	        }
            _isPvPFighting = false;
            // The match count has changed, so the reward tier index is recomputed.
            initPvPTimesIndex();
            ++ GameManager.Instance.PlayerProfile.PvPBattleFinishedSinceV420;
            GameManager.Instance.Save();
            // Reports the kill count to the platform leaderboard when an id is configured for it.
            string leaderboardID = LeaderboardIdManager.Instance.GetLeaderboardGameCenterId("EW2_PVP_KILL");
            if (!String.IsNullOrEmpty(leaderboardID)) {
                Social.ReportScore(GameManager.Instance.PlayerProfile.PvPKillCount, 
                    leaderboardID, (bool success) => { Debug.Log(success ? "Reported score successfully" : "Failed to report score"); });
            }
            if (PvPUIController.Instance != null) {
                PvPUIController.Instance.setEnergyPrograss();
            }
            PluginManager.Instance.trackPvPTime(PvPTimes);
            PluginManager.Instance.trackPvPDailyTimes(GameManager.Instance.PlayerProfile.DailyPvPTime);

	    }
    }

	/// <summary>
	/// On resume at the home screen with the PvP UI present, the bind check and the rank time are
	/// refreshed without popups.
	/// </summary>
	void OnApplicationPause(bool pause) {
        if (pause) {
		} else { 
			if (PvPUIController.Instance != null && GameManager.Instance.CurrentState == GameManager.State.HOME) {
                Logger.log(LOG_TYPE.PvPLobby, "update timer on resume.");
                init(false);
                requestRankTime(true);
			}
		}
	} 
}
