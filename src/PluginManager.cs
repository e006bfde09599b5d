/*
 * Connects gameplay code to advertising, rating, Tapjoy, iCloud and analytics plugins through one
 * scene component, reached by the static Instance lookup. Most methods are fire-and-forget
 * trackers that keep no state: each reads current values from GameManager, PvPManager or
 * AppManager, turns flags and enums into fixed label strings, and passes them to
 * Kontagent.LogEvent and sometimes to FlurryManager. Apart from the inspector-set string fields,
 * the only changing state is _timer. Start seeds it from the profile's play time, and Update
 * advances it every frame so that the 15, 30 and 60 minute milestones each fire once, using
 * PlayerProfile.PlayTimeStep as the progress marker. OnApplicationPause opens or closes the
 * analytics sessions as the app resumes or pauses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginManager : MonoBehaviour
{
	//Admarketplace setting
	private static PluginManager _instance = null;
	
	public string _AdmarvalSiteIdForIphone;
	public string _AdmarvalSiteIdForIpad;
	public string _AdmarvalPartnerId;
	
	//Revmob settings
	public string _StagePushKey;
	public string _StageSecretKey;
	
	public string _LivePushKey;
	public string _LiveSecretKey;
	
	//For3rd rating
	public string _ratingURL;
	
	//Playhaven settings 
	public string _StagePlayHavenToken;
	public string _StagePlayHavenSecretKey;
	
	public string _LivePlayHavenToken;
	public string _LivePlayHavenSecretKey;
	
	public string _PlayHavenPlacementMoregame;
	public string _PlayHavenPlacementLaunchgame;
	public string _PlayHavenPlacementStoreLaunch;
	public string _PlayHavenPlacementTjclosed;
	public string _PlayHavenPlacementIapCancelledInStore;
	public string _PlayHavenPlacementTutorialStart;
	public string _PlayHavenPlacementTutorialEnd;
	public string _PlayHavenPlacementLevelCompleted;
	
	//Chartboost settings
	public string _stageChartBoostAppId;
	public string _stageChartBoostAppSignature;
	
	public string _liveChartBoostAppId;
	public string _liveChartBoostAppSignature;
	
	//Tapjoy settings
	public string _TapjoyAppKey;
	public string _TapjoySecretKey;
	/// <summary>
	/// Read by PPE as the action id it reports to PluginTapjoy.
	/// </summary>
	public string _TapjoyPPE_ID;
	
	public static bool _localPushNotification = true;

	/// <summary>
	/// Seconds of play mirrored into PlayerProfile.PlayTime. The value -1 is a stop marker: it
	/// makes Update skip all counting once the 60 minute milestone has fired or was already passed.
	/// </summary>
	private float _timer = 0f;

	/// <summary>
	/// Finds the PluginManager in the loaded scene with FindObjectOfType and caches it. If none
	/// exists, the getter returns null and searches again on the next access.
	/// </summary>
	public static PluginManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(PluginManager)) as PluginManager;
			}
			return _instance;
		}
	}

	void Awake() 
	{
	}
	
	void Start()
	{
		// Resumes counting from PlayerProfile.PlayTime rather than from zero. Without a profile
		// the count starts at 0.
		if (GameManager.Instance.PlayerProfile != null)
		{
			_timer = GameManager.Instance.PlayerProfile.PlayTime;
		}
		
		// A saved value at or beyond 3600 seconds means the last milestone is behind, so counting
		// is switched off with the -1 marker. For example, a saved 3700 becomes -1 and Update
		// never enters its body.
		if (_timer >= 3600)
		{
			_timer = -1;
		}
	}
	
	void Update()
	{
		// Runs only while the timer is non-negative. The value is written back to the profile on
		// every frame, so PlayTime always holds the latest count.
		if (_timer >= 0)
		{
			_timer += Time.deltaTime;
			if (GameManager.Instance.PlayerProfile != null)
			{
				GameManager.Instance.PlayerProfile.PlayTime = _timer;
			}
        
			// Branches are chosen by elapsed time first and by PlayTimeStep second, and each one
			// that fires advances the step: step 0 fires at 900 s, step 1 at 1800 s and step 2 at
			// 3600 s, so each step value fires once. Because the time branches exclude each other,
			// a step that lags its time band matches none of them; for example, a timer of 2000
			// with step 0 sends nothing.
			if (_timer >= 3600)
			{
				if (GameManager.Instance.PlayerProfile.PlayTimeStep == 2)
				{
					AStats.MobileAppTracking.TrackAction("event_60");
					// Setting -1 after the final milestone stops both the counting and the
					// write-back. On the next launch Start sees a PlayTime of at least 3600 and
					// stays stopped.
					_timer = -1;
					GameManager.Instance.PlayerProfile.PlayTimeStep++;
				}
			}
			else if (_timer >= 1800)
			{
				if (GameManager.Instance.PlayerProfile.PlayTimeStep == 1)
				{
					AStats.MobileAppTracking.TrackAction("event_30");
					GameManager.Instance.PlayerProfile.PlayTimeStep++;
				}
			}
			else if (_timer >= 900 && GameManager.Instance.PlayerProfile.PlayTimeStep == 0)
			{
				AStats.MobileAppTracking.TrackAction("event_15");
				GameManager.Instance.PlayerProfile.PlayTimeStep++;
			}
		}
	}
	
	void FixedUpdate()
	{
	}
	
	void OnApplicationPause(bool pause) 
	{
		// On resume (pause is false) both analytics sessions start and delivered and scheduled
		// notifications are cleared. On pause the sessions end, closed in the reverse of the order
		// they were opened.
		if (!pause)
		{
			AStats.Kontagent.StartSession();
			AStats.Flurry.StartSession();
			ANotificationManager.ClearActiveNotifications();
			ANotificationManager.ClearScheduledNotifications();
		}
		else 
		{
			AStats.Flurry.EndSession();
			AStats.Kontagent.EndSession();
		}
	}
	
	void OnApplicationQuit()
	{
	}
	
	public void ShowAd(bool isShow)
	{
		// Only the hide path does anything, and only for the one build type tested here. Passing
		// true leaves ads as they are.
		if(!isShow && AJavaTools.Properties.GetBuildType() == "amazon")
		{
			AAds.Amazon.Hide() ;
		}
	}
	public void GoToRate()
	{
		// Opens the inspector-set _ratingURL through Unity's Application.OpenURL.
		Application.OpenURL(_ratingURL);
	}
	
	
	public void ShowPlayHaven_MoreGame()
	{
		// Suppressed while a gamepad is active; otherwise the advertising plugin's more-games
		// screen is launched.
		if(!GamePadManager.Instance.GamePadEnabled)
		{
			Zenmetor.Plugins.AAds.Advertising.LaunchGetMoreGames() ;
		}
	}
	
	
	public void ShowPlayHaven_LaunchGame()
	{
		// Shows the launch interstitial only when the player's level is strictly above
		// LateGameConst.PlayHavenLevel, and only in a solo, non-PvP session without a gamepad. For
		// example, with a threshold of 5, level 5 shows nothing and level 6 shows the ad.
		if(GameManager.Instance.PlayerProfile.CurrentLevel > GameManager.Instance.LateGameConst.PlayHavenLevel && 
			!VALMELORNetworkManager.Instance.IsMultiplayerMode && !VALMELORNetworkManager.Instance.IsPVPEnabled &&
			!GamePadManager.Instance.GamePadEnabled)
		{
			Zenmetor.Plugins.AAds.Advertising.ShowInterstitial("game_launch") ;
		}
	}
	
	public void ShowPlayHaven(string placement)
	{
		// Same session gate as ShowPlayHaven_LaunchGame but without the level check; the caller
		// chooses the placement name.
		if(!VALMELORNetworkManager.Instance.IsMultiplayerMode && !VALMELORNetworkManager.Instance.IsPVPEnabled && !GamePadManager.Instance.GamePadEnabled)
		{
			Zenmetor.Plugins.AAds.Advertising.ShowInterstitial(placement) ;
		}
	}
	

	public int GetBadgeNumber() {
		return 0;
	}
	
	//////////////TAPJOY////////
	public void OnTapjoyVideo(bool videoEnabled)
	{
	}
	
	public void RegisterTapjoyPointHandle(PluginTapjoy.TapjoyPointHandler handler)
	{
	}
	
	public void ShowTapjoy()
	{
	}
	
	public void PPE()
	{
	    // Reports the configured _TapjoyPPE_ID as a completed action; ActionComplete below does
	    // the same for any id the caller gives.
	    PluginTapjoy.ActionComplete(_TapjoyPPE_ID);
	}
	
	public void ActionComplete(string id)
	{
	    PluginTapjoy.ActionComplete(id);
	}
	
	public bool IsTapJoyOpen()
	{
		return PluginTapjoy.IsTapJoyOpen();
	}
	
	///////adcolony//////
	public void ShowAdColony()
	{
	}
	
	/////icloud//////
	public void LoadFileFromCloud(string localFileName)
	{
		// Only starts the plugin's load. The bytes are read separately through GetCloudFile, and
		// IsLastCloudProcessComplete exposes the plugin's completion flag for polling in between.
		PluginICloud.StartLoadFileInCloud(localFileName);
	}
	
	public bool IsLastCloudProcessComplete
	{
		get
		{
			return PluginICloud.IsQueryCompleted;
		}
	}
	
	public byte[] GetCloudFile()
	{
		// Returns the plugin's CloudFile as it stands at call time; nothing here waits for a
		// pending load.
		return PluginICloud.CloudFile;
	}
	
	public void SaveFileToCloud(string localFileName, byte[] data)
	{
		PluginICloud.SaveFileToCloud(localFileName, data);
	}
	
	//kontagent///
	public void trackFinishDailyQuest(string id, int difficulty, bool isFail)
	{
		// Builds one event from the quest id, an outcome label and a difficulty label. Difficulty
		// 1, 2 and 3 map to Easy, Normal and Hard; any other value sends a null label.
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		string quest_event = "Daily_Quest_Finish";
		if (isFail)
		{
			quest_event = "Daily_Quest_Fail";
		}
		string difficultyTxt = null;
		if (difficulty == 1)
		{
			difficultyTxt = "Easy";
		}
		else if (difficulty == 2)
		{
			difficultyTxt = "Normal";
		}
		else if (difficulty == 3)
		{
			difficultyTxt = "Hard";
		}
		Zenmetor.Kontagent.Kontagent.LogEvent(id, quest_event, difficultyTxt, string.Empty, level, 0);
	}
	
	public void trackPvPWait()
	{
		// Reports a host wait that ran too long, carrying the player's own Score and PowerScore as
		// bp1 and pwr1. The sub label separates a tournament wait from a practice one.
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("bp1", PvPManager.Instance.Score.ToString());
		parameters.Add("pwr1", PvPManager.Instance.PowerScore.ToString());
		
		string level = "PVP";
		string eventName = "Hard_To_Find_Matches";
		string sub = string.Empty;
		if (!PvPManager.Instance.IsPractice)
		{
			sub = "Host_Wait_Too_Long_Tour";
		}
		else
		{
			sub = "Host_Wait_Too_Long_Prac";
		}
		Zenmetor.Kontagent.Kontagent.LogEvent(" ", level, eventName, sub, null, parameters);
	}
	
	public void trackStartPvP()
	{
		// Both players' Score and PowerScore go in as the 1 and 2 entries. The same dictionary is
		// reused for every event below, including the matchmaking ones.
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("bp1", PvPManager.Instance.Score.ToString());
		parameters.Add("pwr1", PvPManager.Instance.PowerScore.ToString());
		parameters.Add("bp2", PvPManager.Instance.OtherRankScore.ToString());
		parameters.Add("pwr2", PvPManager.Instance.OtherPowerScore.ToString());
		
		// The suffix names the mode: ranked keeps _Rank, and practice becomes _GC when started
		// from the friends challenge and _Practice otherwise. It is appended to both the event
		// name and the label, so each mode is logged separately.
		string type = "_Rank";
		if (PvPManager.Instance.IsPractice)
		{
			if (PvPUIController.IsPvPChallengeFriends)
			{
				type = "_GC";
			}
			else
			{
				type = "_Practice";
			}
		}
		
		// Two events are sent per start: one under PVP_Rank_Attraction, and one under the same
		// PVP_Game_Ending name that trackPvPEnd later sends with the outcome.
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "PVP", "PVP_Rank_Attraction", "Game_Starts" + type, GameManager.Instance.PlayerProfile.ServerAreaId, parameters);
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "PVP", "PVP_Game_Ending" + type, "PVP_Game_Starts" + type, GameManager.Instance.PlayerProfile.ServerAreaId, parameters);
		
		//trackPvPMatchMaking rule
		if (!PhotonNetwork.isMasterClient && !PvPManager.Instance.IsPractice)
		{
			// Only the non-master client of a ranked match gets here, so the master never sends
			// the rule or fairness events, and in a two-player match they come from one side only.
			trackPvPMatchMakingSucceedRule(parameters);
			// AveragePowerScore holds the larger of the two power scores; the fairness band is 20%
			// of it.
			int AveragePowerScore = (PvPManager.Instance.PowerScore > PvPManager.Instance.OtherPowerScore ? PvPManager.Instance.PowerScore : PvPManager.Instance.OtherPowerScore);
			int scormDiff = Math.Abs(PvPManager.Instance.PowerScore - PvPManager.Instance.OtherPowerScore);

			// Fair when the gap is within 20% of the larger score. For 1000 against 850 the gap is
			// 150 and the limit 200, so the match is Fair. For 1000 against 700 the gap of 300
			// exceeds 200, so Bad is logged.
			bool isFair = scormDiff <= 0.2f * AveragePowerScore? true: false;
			trackPvPMatchMakingUE(isFair, parameters);
		}
	}
	
	public void trackPvPPotion()
	{
		// Like the other PvP, lobby and room trackers, this one tags the event with
		// FlurryManager.GetNetWork() and the profile's ServerAreaId.
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "PVP", "PVP_Potions", "PVP_Rage_Potion", GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackPvPRewardReceived(string itemId, int hc)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("bp", PvPManager.Instance.Score.ToString());
		parameters.Add("pwr", PvPManager.Instance.PowerScore.ToString());
		// The same reward is logged twice, once under PVP and once under SINK_SOURCE, both with hc
		// as the value, so it appears under both categories.
		Zenmetor.Kontagent.Kontagent.LogEvent(itemId, "PVP", "PVP_Reward_Received", string.Empty, hc, parameters);
		Zenmetor.Kontagent.Kontagent.LogEvent(itemId, "SINK_SOURCE", "PVP_Reward_Received", string.Empty, hc, parameters);
	}
	
	public void trackPvPDailyReward(int hcValue, bool total)
	{
		string header = string.Empty;
		// A true total selects the Total label, otherwise Daily. As with rewards, the amount goes
		// to both PVP and SINK_SOURCE.
		if (total)
		{
			header = "Total";
		}
		else
		{
			header = "Daily";
		}
		
		Zenmetor.Kontagent.Kontagent.LogEvent("HC_Amount", "PVP", "PVP_Daily_Reward", header, hcValue);
		Zenmetor.Kontagent.Kontagent.LogEvent("HC_Amount", "SINK_SOURCE", "PVP_Daily_Reward", header, hcValue);
	}
	
	public void trackPvPDrop()
	{
		string level = "Player_Drop_Rank";
		// The label follows the same three-way mode split as trackStartPvP: ranked, friends
		// challenge or practice.
		if (PvPManager.Instance.IsPractice)
		{
			if (PvPUIController.IsPvPChallengeFriends)
			{
				level = "Player_Drop_GC";
			}
			else
			{
				level = "Player_Drop_Practice";
			}
		}
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "PVP", "PVP_Player_Drop", level, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackPressPvP(bool isPractice)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("bp1", PvPManager.Instance.Score.ToString());
		parameters.Add("pwr1", PvPManager.Instance.PowerScore.ToString());
		// The isPractice argument, not PvPManager.IsPractice, picks the label here.
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "PVP", "PVP_Player_Choice", isPractice ? "PVP_Practice" : "PVP_Rank", GameManager.Instance.PlayerProfile.ServerAreaId, parameters);
	}
	
	public void trackPvPEnd(PvPManager.Result res, bool isPractice)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		string type = "_Rank";
		
		// Practice games carry both players' scores and powers. Ranked games also add bp_diff1 and
		// bp_diff2, each player's Score minus orgnScore (OtherOrgnScore for the opponent); for
		// example, Score 1230 with orgnScore 1200 gives "30".
		if (isPractice)
		{
			parameters.Add("bp1", PvPManager.Instance.Score.ToString());
			parameters.Add("pwr1", PvPManager.Instance.PowerScore.ToString());
			parameters.Add("bp2", PvPManager.Instance.OtherRankScore.ToString());
			parameters.Add("pwr2", PvPManager.Instance.OtherPowerScore.ToString());
			if (!PvPUIController.IsPvPChallengeFriends)
			{
				type = "_Practice";
			}
			else
			{
				type = "_GC";
			}
		}
		else
		{
			parameters.Add("bp1", PvPManager.Instance.Score.ToString());
			parameters.Add("pwr1", PvPManager.Instance.PowerScore.ToString());
			parameters.Add("bp_diff1", (PvPManager.Instance.Score - PvPManager.Instance.orgnScore).ToString());
			parameters.Add("bp2", PvPManager.Instance.OtherRankScore.ToString());
			parameters.Add("pwr2", PvPManager.Instance.OtherPowerScore.ToString());
			parameters.Add("bp_diff2", (PvPManager.Instance.OtherRankScore - PvPManager.Instance.OtherOrgnScore).ToString());
		}
		
		string eventStr = string.Empty;
		// A pending quit flag takes precedence over the result and is cleared here, so the quit is
		// reported once and the next match's end reports its own outcome.
		if (PvPManager.Instance.IsPlayerQuitPvP)
		{
			PvPManager.Instance.IsPlayerQuitPvP = false;
			eventStr = "PVP_Game_Player_Quit";
		}
		else if (res == PvPManager.Result.E_LOSE)
		{
			eventStr = "PVP_Game_Lose";
		}
		else if (res == PvPManager.Result.E_WIN)
		{
			eventStr = "PVP_Game_Win";
		}
		else
		{
			// Any Result other than E_LOSE and E_WIN is reported as a draw.
			eventStr = "PVP_Game_Draw";
		}
		// The event name matches the PVP_Game_Ending plus suffix sent by trackStartPvP, with the
		// outcome plus the same suffix as the label.
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "PVP", "PVP_Game_Ending" + type, eventStr + type, GameManager.Instance.PlayerProfile.ServerAreaId, parameters);
	}
	
	public void trackPvPDie(int leftTime)
	{
		// leftTime goes in the slot where the other PvP trackers pass ServerAreaId.
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "PVP", "Numberical_Player_Die", "Player_Die_Left_Time", leftTime);
	}
	
	public void trackPvPDailyTimes(int times)
	{
		// Only the counts 1, 5, 10 and 25 are logged; any other count returns before sending, so a
		// count of 3, for example, sends nothing.
		string st = "Player_PVP_Times_1";
		switch (times)
		{
		case 1:
			st = "Player_PVP_Times_1";
			break;
		case 5:
			st = "Player_PVP_Times_5";
			break;
		case 10:
		st = "Player_PVP_Times_10";
			break;
		case 25:
			st = "Player_PVP_Times_25";
			break;
		default:
			return;
		}
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "PVP", "PVP_Times_Per_Day", st, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackPvPTime(int times)
	{
		// Same filter for total counts: 5, 25, 40, 65, 200, 400, 800, 1300, 2600 and 10000. Any
		// other count returns without logging.
		string st = "Player_PVP_Times_Total_5";
		switch (times)
		{
		case 5:
			st = "Player_PVP_Times_Total_5";
			break;
		case 25:
			st = "Player_PVP_Times_Total_25";
			break;
		case 40:
			st = "Player_PVP_Times_Total_40";
			break;
		case 65:
			st = "Player_PVP_Times_Total_65";
			break;
		case 200:
			st = "Player_PVP_Times_Total_200";
			break;
		case 400:
			st = "Player_PVP_Times_Total_400";
			break;
		case 800:
			st = "Player_PVP_Times_Total_800";
			break;
		case 1300:
			st = "Player_PVP_Times_Total_1300";
			break;
		case 2600:
			st = "Player_PVP_Times_Total_2600";
			break;
		case 10000:
			st = "Player_PVP_Times_Total_10000";
			break;
		default:
			return;
		}
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "PVP", "PVP_Times_Total", st, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackPvPBuyEnergy(int times)
	{
		// The label comes from the current PvPManager.IsPractice, splitting practice purchases
		// from tournament ones.
		string str = PvPManager.Instance.IsPractice ? "Purchase_In_Practice" : "Purchase_In_Tournament";
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "PVP", "PVP_Energy_Purchase", str, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackArenaStart(bool isMult)
	{
		// The arena events share one shape: the player level, the selected stage id as levelId,
		// and a single or multi player label taken from isMult.
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("levelId", GameManager.Instance.SelectedStageId);
		
		string isMulti = isMult ? "Multi_Player" : "Single_Player";
		Zenmetor.Kontagent.Kontagent.LogEvent(" ", "Arena_Start", isMulti, string.Empty, level, 0, parameters);
	}
	
	public void trackArenaFinish(bool isMult)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("levelId", GameManager.Instance.SelectedStageId);
		
		string isMulti = isMult ? "Multi_Player" : "Single_Player";
		Zenmetor.Kontagent.Kontagent.LogEvent(" ", "Arena_Finish", isMulti, string.Empty, level, 0, parameters);
	}
	
	public void trackArenaFail(bool isMult, bool isDie)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("levelId", GameManager.Instance.SelectedStageId);
		string isMulti = isMult ? "Multi_Player" : "Single_Player";
		// isDie separates a death from running out of time, which gives the label Time_Up.
		string isDieStr = isDie ? "Die" : "Time_Up";
		Zenmetor.Kontagent.Kontagent.LogEvent(" ", "Arena_Fail", isMulti, isDieStr, level, 0, parameters);
	}
	
	public void trackGift(string id)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		
		// Logs the showed, clicked and completed steps together in one call, so all three carry
		// the same level. Only the last one carries the gift id.
		Zenmetor.Kontagent.Kontagent.LogEvent("SHOWED", "FREE_GIFT", "0", string.Empty, level, 0);
		Zenmetor.Kontagent.Kontagent.LogEvent("CLICKED", "FREE_GIFT", string.Empty, string.Empty, level, 0);
		Zenmetor.Kontagent.Kontagent.LogEvent("COMPLETED", "FREE_GIFT", id, string.Empty, level, 0);
	}
	
	public void trackInMissionAction(string action)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		string levelId = GameManager.Instance.SelectedStageId;
		// The selected stage id goes first and the caller's action string becomes the label.
		Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "IN_MISSION_ACTION", action, string.Empty, level, 0);
	}
	
	public void trackTutorial(string stepId, bool isUI)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		// Kontagent always gets the step. Flurry gets it on one of two channels, UI steps or level
		// steps, chosen by isUI.
		Zenmetor.Kontagent.Kontagent.LogEvent(stepId, "TUTORIAL_STEP_COMPLETED", string.Empty, string.Empty, level, 0);
		if (isUI)
		{
			FlurryManager.Instance.SendEvent_TutorialUI(stepId);
		}
		else
		{
			FlurryManager.Instance.SendEvent_TutorialLevel(stepId);
		}
	}
	
	public void trackLevelUp()
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		// Sends the profile's current level; Flurry also receives CurrentSoftCurrency and TotalSc.
		Zenmetor.Kontagent.Kontagent.LogEvent("Player_Level", "LEVEL_UP", string.Empty, string.Empty, level, 0);
		
		//Flurry
		FlurryManager.Instance.SendEvent_PlayerLevelUp(level, GameManager.Instance.PlayerProfile.CurrentSoftCurrency, GameManager.Instance.PlayerProfile.TotalSc);
	}
	
	public void trackStartMission(string weapon)
	{
		// The mission start, fail and finish trackers share one three-step shape: a generic event
		// with weaponName, a difficulty event split by IsHardMode, and a co-op or single-player
		// event carrying the power score.
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		string levelId = GameManager.Instance.SelectedStageId;
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("weaponName", weapon);
		Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "MISSION_STARTED", "DIFFICULTY", string.Empty, level, 0, parameters);
		
		Dictionary<string, string> parameters1 = new Dictionary<string, string>();
		// app_version is added only when bundles are enabled; otherwise an empty dictionary is
		// sent with the difficulty event.
		if (AppManager.Instance.BundlesEnabled)
		{
			parameters1.Add("app_version", AppManager.Instance.BuildInfo.AppVersion);
		}
		
		string difficulty = string.Empty;
		if (GameManager.Instance.IsHardMode)
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "Hard_Mode", "Difficulty", "Start_Hard", level, 0, parameters1);
			difficulty = "Hard";
		}
		else
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "Normal_Mode_Single", "Difficulty", "Start_Normal", level, 0, parameters1);
			difficulty = "Normal";
		}
		
		Dictionary<string, string> parameters2 = new Dictionary<string, string>();
		parameters2.Add("pwr", PvPManager.Instance.PowerScore.ToString());
		// Skipped entirely while NetworkManager reports PvP. Game modes other than Multiplay and
		// SinglePlay also send nothing here.
		if (!NetworkManager.Instance.IsPVPEnabled)
		{
			if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
			{
				Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "COOP_STARTED", difficulty, string.Empty, level, 0, parameters2);
			}
			else if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay)
			{
				Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "SINGLEPLAYER_STARTED", difficulty, string.Empty, level, 0, parameters2);
			}
		}
	}
	
	public void trackPlayerDie(string enemy, int playerCount)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		string levelId = GameManager.Instance.SelectedStageId;
		
		// Flurry is told first, with the player count and the enemy.
		FlurryManager.Instance.SendEvent_PlayerDie(level, playerCount, levelId, enemy);
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// app_version and Enemy_Id are both added only when bundles are enabled, so without
		// bundles the Kontagent event carries no enemy.
		if (AppManager.Instance.BundlesEnabled)
		{
			parameters.Add("app_version", AppManager.Instance.BuildInfo.AppVersion);
			parameters.Add ("Enemy_Id", enemy);
		}
		
		if (GameManager.Instance.IsHardMode)
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "Hard_Mode", "Difficulty", "Player_Die_Hard", level, 0, parameters);
		}
		else
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "Normal_Mode_Single", "Difficulty", "Player_Die_Normal", level, 0, parameters);
		}
	}
	
	public void trackQuitMission()
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		string levelId = GameManager.Instance.SelectedStageId;
		
		// Quitting has only the difficulty event, with the same hard or normal split as the start
		// tracker.
		Dictionary<string, string> parameters1 = new Dictionary<string, string>();
		if (AppManager.Instance.BundlesEnabled)
		{
			parameters1.Add("app_version", AppManager.Instance.BuildInfo.AppVersion);
		}
		
		if (GameManager.Instance.IsHardMode)
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "Hard_Mode", "Difficulty", "Quit_To_Main_Hard", level, 0, parameters1);
		}
		else
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "Normal_Mode_Single", "Difficulty", "Quit_To_Main_Normal", level, 0, parameters1);
		}
	}
	
	public void trackFailMission(string weapon)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		string levelId = GameManager.Instance.SelectedStageId;
		// Mirrors trackStartMission, with FAILED and Fail_ labels in place of the start ones.
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("weaponName", weapon);
		Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "MISSION_FAILED", "DIFFICULTY", string.Empty, level, 0, parameters);
		
		Dictionary<string, string> parameters1 = new Dictionary<string, string>();
		if (AppManager.Instance.BundlesEnabled)
		{
			parameters1.Add("app_version", AppManager.Instance.BuildInfo.AppVersion);
		}
		
		string difficulty = string.Empty;
		if (GameManager.Instance.IsHardMode)
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "Hard_Mode", "Difficulty", "Fail_Hard", level, 0, parameters1);
			difficulty = "Hard";
		}
		else
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "Normal_Mode_Single", "Difficulty", "Fail_Normal", level, 0, parameters1);
			difficulty = "Normal";
		}
		
		Dictionary<string, string> parameters2 = new Dictionary<string, string>();
		parameters2.Add("pwr", PvPManager.Instance.PowerScore.ToString());
		if (!NetworkManager.Instance.IsPVPEnabled)
		{
			if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
			{
				Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "COOP_FAILED", difficulty, string.Empty, level, 0, parameters2);
			}
			else if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay)
			{
				Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "SINGLEPLAYER_FAILED", difficulty, string.Empty, level, 0, parameters2);
			}
		}
	}
	
	public void trackFinishMission(string weapon)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		string levelId = GameManager.Instance.SelectedStageId;
		// Mirrors trackStartMission, with COMPLETED and Finish_ labels in place of the start ones.
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("weaponName", weapon);
		Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "MISSION_COMPLETED", "DIFFICULTY", string.Empty, level, 0, parameters);
		
		Dictionary<string, string> parameters1 = new Dictionary<string, string>();
		if (AppManager.Instance.BundlesEnabled)
		{
			parameters1.Add("app_version", AppManager.Instance.BuildInfo.AppVersion);
		}
		
		string difficulty = string.Empty;
		if (GameManager.Instance.IsHardMode)
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "Hard_Mode", "Difficulty", "Finish_Hard", level, 0, parameters1);
			difficulty = "Hard";
		}
		else
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "Normal_Mode_Single", "Difficulty", "Finish_Normal", level, 0, parameters1);
			difficulty = "Normal";
		}
		
		Dictionary<string, string> parameters2 = new Dictionary<string, string>();
		parameters2.Add("pwr", PvPManager.Instance.PowerScore.ToString());
		if (!NetworkManager.Instance.IsPVPEnabled)
		{
			if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
			{
				Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "COOP_COMPLETED", difficulty, string.Empty, level, 0, parameters2);
			}
			else if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay)
			{
				Zenmetor.Kontagent.Kontagent.LogEvent(levelId, "SINGLEPLAYER_COMPLETED", difficulty, string.Empty, level, 0, parameters2);
			}
		}
	}
	
	public void trackStoreFilter(string category)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		Zenmetor.Kontagent.Kontagent.LogEvent(category, "STORE_FILTER", string.Empty, string.Empty, level, 0);
	}
	
	public void trackCompareBuy(string id)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		Zenmetor.Kontagent.Kontagent.LogEvent(id, "STORE_COMPARE_BUY", string.Empty, string.Empty, level, 0);
	}
	
	public void trackExitIap(bool isInGame)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		// isInGame picks In_Game or In_Store as the menu label for the currency exit event.
		string menu = isInGame ? "In_Game" : "In_Store";
		Zenmetor.Kontagent.Kontagent.LogEvent("IAP_EXIT", "ADD_CURRENCY", menu, string.Empty, level, 0);
	}
	
	/// <summary>
	/// Kinds of HC spending. trackHcConsume maps each to its labels, flags and Flurry call, and
	/// none adds no type label.
	/// </summary>
	public enum HcConsumeType2
	{
		equipment = 0,
		element,
		rage,
		pack,
		health,
		revive,
		upgradeEquipment,
		elementInUpgrade,
		stageSelect,
		popup,
		skillUpgradeAll,
		skillUPgrade,
		damageBuff,
		defenceBuff,
		mboxContinue,
		mboxOpen,
		mboxOpen5,
		none
	}
	
	/// <summary>
	/// Refines equipment, popup and rage purchases into weapon, armor or rage. none means no
	/// refinement, and it is what the shorter overloads pass.
	/// </summary>
	public enum HcConsumeType3
	{
		weapon = 0,
		armor,
		rage,
		none
	}
	
	/// <summary>
	/// Where a purchase happened. trackHcConsume turns it into the from label, and E_HCS_IN_GAME
	/// and E_HCS_RECOMMEND also set extra event flags.
	/// </summary>
	public enum HcSource
	{
		E_HCS_IN_GAME = 0,
		E_HCS_STORE,
		E_HCS_UPGRADE,
		E_HCS_RECOMMEND,
		E_HCS_SKILL,
		E_HCS_ADD_TIME,
		E_MBOX
	}
	
	public void trackScConsume(string source, int amount)
	{
		// Shorthand with no id. It skips the Flurry and health potion branches and sends only the
		// sink event.
		trackScConsume(source, amount, null);
	}
	
	public void trackScConsume(string source, int amount, string id)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		Dictionary<string, string> parameter = new Dictionary<string, string>();
		parameter.Add("SourceName", source);
		// An id unlocks the source-specific extras. Health_Potion_In_Store gets a Flurry store
		// event and a consumable purchase with the amount, Skill gets the Flurry upgrade event,
		// and any other source gets nothing extra.
		if (id != null)
		{
			if (source == "Health_Potion_In_Store")
			{
				FlurryManager.Instance.SendEvent_ScConsumeInStore(level, id);
				Zenmetor.Kontagent.Kontagent.LogEvent("Health_Potion", "SC_CONSUMABLE_PURCHASED", "Health_Potion", string.Empty, level, amount);
			}
			else if (source == "Skill")
			{
				FlurryManager.Instance.SendEvent_SkillUpgrade_sc(level, id);
			}
		}
		// Sinks are logged as negative amounts, with the source name as a parameter; spending 500,
		// for example, records -500.
		Zenmetor.Kontagent.Kontagent.LogEvent("Sink", "SINK_SOURCE", "SC", string.Empty, level, -amount, parameter);
	}
	
	public void trackGainHc(string source, int amount)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		// HC gains put the source in the label, while trackGainSc below uses the fixed label SC
		// and carries the source as SourceName.
		Zenmetor.Kontagent.Kontagent.LogEvent("Source", "SINK_SOURCE", source, string.Empty, level, amount);
	}
	
	public void trackGainSc(string source, int amount)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		
		Dictionary<string, string> parameter = new Dictionary<string, string>();
		parameter.Add("SourceName", source);
		
		Zenmetor.Kontagent.Kontagent.LogEvent("Source", "SINK_SOURCE", "SC", string.Empty, level, amount, parameter);
	}
	
	public void trackNotBuyRecommend(string id)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		Zenmetor.Kontagent.Kontagent.LogEvent(id, "WEAPON_RECOMMENDED", "NOT_PURCHASED", string.Empty, level, 0);
	}
	
	public void trackIapFailed(HcSource source, string id)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		// The dollar figure comes from IAPManager for the product id and becomes the event's
		// value.
		int dollar = IAPManager.Instance.getIapDollar(id);
		Zenmetor.Kontagent.Kontagent.LogEvent(id, "Economy", "IAP_FAILED", string.Empty, level, dollar);
		
		// Unity's object truth test is false for a missing or destroyed controller, so the
		// promotion event is added only when a controller exists and reports IsPurchasing.
		if (PromotionIAPController.Instance &&
			PromotionIAPController.Instance.IsPurchasing)
		{
			trackPromotionIAPPurchase(id, "IAP_Purchase_Fail");
		}
	}
	
	public void trackIapCancel(HcSource source, string id)
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		int dollar = IAPManager.Instance.getIapDollar(id);
		Zenmetor.Kontagent.Kontagent.LogEvent(id, "Economy", "IAP_CANCELLED", string.Empty, level, dollar);
		
		if (PromotionIAPController.Instance &&
			PromotionIAPController.Instance.IsPurchasing)
		{
			trackPromotionIAPPurchase(id, "IAP_Purchase_Cancel");
		}
	}
	
	public void trackHcConsume(HcSource source, string id, HcConsumeType2 type2, int amount, int itemLevel)
	{
		// The convenience overloads fill in the full trackHcConsume with defaults: type3 none,
		// playerCount 1 and itemLevel 0 unless given. This one passes itemLevel, which the upgrade
		// kinds report in place of the player level.
		trackHcConsume(source, id, type2, HcConsumeType3.none, amount, 1, itemLevel);
	}
	
	public void trackHcConsume(HcSource source, HcConsumeType2 type2, int amount, int playerCount)
	{
		// Passes a single space as the id and keeps playerCount, which feeds the in-game Flurry
		// events and the add-time single or multi split.
		trackHcConsume(source, " ", type2, HcConsumeType3.none, amount, playerCount, 0);
	}
	
	public void trackHcConsume(HcSource source, string id, HcConsumeType2 type2, int amount)
	{
		trackHcConsume(source, id, type2, HcConsumeType3.none, amount, 1, 0);
	}
	
	public void trackHcConsume(HcSource source, string id, HcConsumeType2 type2, HcConsumeType3 type3, int amount)
	{
		trackHcConsume(source, id, type2, type3, amount, 1, 0);
	}
	
	public void trackHcConsume(HcSource source, int amount, int playerCount)
	{
		// With type2 none, only the source switch and the add-time branch shape the events. For
		// example, E_HCS_ADD_TIME with playerCount 2 logs Multi_Player.
		trackHcConsume(source, string.Empty, HcConsumeType2.none, HcConsumeType3.none, amount, playerCount, 0);
	}
	
	public void trackMBox(string st2, int cost, string[] items)
	{
		// Maps the four known st2 values to a category and a label; the give-up cases append the
		// profile's half-time value, so MBoxHalfTime 3 gives Give_Up_1_3. Any other st2 keeps a
		// single-space category and an empty label.
		string cat = " ";
		string el = string.Empty;
		if (st2 == "Mbox_Give_Up_1")
		{
			cat = "Give_Up_1_" + GameManager.Instance.PlayerProfile.MBoxHalfTime;
			el = "Give_Up_1_" + GameManager.Instance.PlayerProfile.MBoxHalfTime;
		}
		else if (st2 == "Mbox_Give_Up_3")
		{
			cat = "Give_Up_3_" + GameManager.Instance.PlayerProfile.MBox5HalfTime;
			el = "Give_Up_3_" + GameManager.Instance.PlayerProfile.MBox5HalfTime;
		}
		else if (st2 == "Mbox_Open_1")
		{
			cat = "Open_1";
			el = "Open_1";
		}
		else if (st2 == "Mbox_Open_3")
		{
			cat = "Open_3";
			el = "Open_3";
		}
		
		Dictionary<string, string> parameter = null;
		// Items become Item0, Item1 and so on, in array order. A null array sends no parameter
		// dictionary at all rather than an empty one.
		if (items != null)
		{
			parameter = new Dictionary<string, string>();
			for (int i = 0; i < items.Length; ++ i)
			{
				parameter.Add("Item" + i, items[i]);
			}
		}
		Zenmetor.Kontagent.Kontagent.LogEvent(cat, "Mbox", st2, el, GameManager.Instance.PlayerProfile.CurrentLevel, cost, parameter);
	}
	
	public void trackHcConsume(HcSource source, string id, HcConsumeType2 type2, HcConsumeType3 type3, int amount, int playerCount, int itemLevel)
	{
		// Works in three passes. The source switch sets the from label and some flags; the type
		// switch sets the type labels, more flags and the Flurry calls; the final block sends the
		// events those flags select. The type switch may replace level with itemLevel, and that
		// value then reaches every later event, the sink included.
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		string levelId = GameManager.Instance.SelectedStageId;
		
		string from = string.Empty;
		string consumeType2 = string.Empty;
		string type_el = string.Empty;
		string source_el = string.Empty;
		string autoplus_el = string.Empty;
		// isHcConsum and isHcDura choose the consumable or durable purchase event,
		// isHcMissionPurchase adds the in-mission event, and isBuyRecommned adds the
		// recommended-weapon event.
		bool isHcConsum = false;
		bool isHcDura = false;
		bool isHcMissionPurchase = false;
		bool isBuyRecommned = false;
		
		switch (source)
		{
		case HcSource.E_HCS_IN_GAME:
			from = "In_Game";
			// In-game spending counts as both a consumable and an in-mission purchase whatever the
			// type; an in-game health potion, for example, sends both of those events.
			isHcConsum = true;
			isHcMissionPurchase = true;
			break;		
		case HcSource.E_HCS_STORE:
			from = "In_Store";
			break;
		case HcSource.E_HCS_SKILL:
			from = "Skill";
			break;
		case HcSource.E_HCS_RECOMMEND:
			from = "Recommend";
			// The Recommend source marks the purchase durable whatever type2 is.
			isHcDura = true;
			break;
		case HcSource.E_HCS_UPGRADE:
			from = "Upgrade";
			break;
		case HcSource.E_HCS_ADD_TIME:
			from = "Add_Time";
			break;
		case HcSource.E_MBOX:
			from = "Mbox";
			break;
		default:
			break;
		}
		
		switch (type2)
		{
		case HcConsumeType2.equipment:
			// Equipment always goes to Flurry as a store spend and is durable. type3 names it
			// Armor or Weapon; any other type3 leaves the durable label empty.
			FlurryManager.Instance.SendEvent_HcConsumeInStore(level, id, amount);
			consumeType2 = "Equipment";
			isHcDura = true;
			if (type3 == HcConsumeType3.armor)
			{
				source_el = "Armor";
			}
			else if (type3 == HcConsumeType3.weapon)
			{
				source_el = "Weapon";
			}
			break;

		case HcConsumeType2.health:
			consumeType2 = "Health_Potion";
			
			type_el = "Health_Potion";
			source_el = "Health_Potion_In_Game";
			
			FlurryManager.Instance.SendEvent_HcConsumeHealthPotion(level, playerCount, levelId);
			break;
		
		case HcConsumeType2.popup://Buy_Recommended_In_Popup
			// Weapon and armor popups are durable and carry their kind in autoplus_el, the label
			// of the main event. A rage popup sets no flag, so beyond the main and sink events it
			// sends only what an in-game source adds.
			if (type3 == HcConsumeType3.weapon)
			{
				FlurryManager.Instance.SendEvent_BuyRecommendWeaponInPopup(id, levelId, level, amount);
				autoplus_el = "weapon";
				
				isHcDura = true;
				
				source_el = "Weapon";
			}
			else if (type3 == HcConsumeType3.armor)
			{
				FlurryManager.Instance.SendEvent_BuyRecommendArmorInPopup(id, levelId, level, amount);
				autoplus_el = "armor";
				
				source_el = "Armor";
				isHcDura = true;
			}
			else if (type3 == HcConsumeType3.rage)
			{
				FlurryManager.Instance.SendEvent_BuyRecommendRagePotionInPopup(levelId, level, amount);
				autoplus_el = "Rage_Potion";
			}
			consumeType2 = "Recommended_Popup";
			break;

		case HcConsumeType2.rage:
			consumeType2 = "Rage_Potion";
			
			type_el = "Rage_Potion";
			source_el = "Rage_Potion";
			
			isHcConsum = true;

			// The Flurry side depends on the source: store spends go to the store event, in-game
			// ones to the rage potion event with player count and stage, and other sources skip
			// Flurry.
			if (source == HcSource.E_HCS_STORE)
			{
				FlurryManager.Instance.SendEvent_HcConsumeInStore(level, id, amount);
			}
			else if (source == HcSource.E_HCS_IN_GAME)
			{
				FlurryManager.Instance.SendEvent_HcConsumeRagePotion(level, playerCount, levelId);
			}
			
			break;
		case HcConsumeType2.revive:
			FlurryManager.Instance.SendEvent_HcConsumeRevive(level, playerCount, levelId, amount);
			
			consumeType2 = "Revive";
			
			type_el = "Revive";
			source_el = "Revive";
			break;
		
		case HcConsumeType2.skillUPgrade:
			consumeType2 = "Single_Upgrade";
			isHcDura = true;
			source_el = "Skill_Single";
			break;
		case HcConsumeType2.skillUpgradeAll:
			// The Flurry call gets the caller's id before the id is replaced with
			// Skill_Unlock_All, which every later event then reports.
			FlurryManager.Instance.SendEvent_HcConsumeSkillUpgradeAll(id, level, amount);
			
			id = "Skill_Unlock_All";
			consumeType2 = "Upgrade_All";
			source_el = "Skill_All";
			isHcDura = true;
			break;
		
		case HcConsumeType2.stageSelect:
			FlurryManager.Instance.SendEvent_SendEvent_HcConsumeBuyRecommendWeapon(level, id);
			consumeType2 = "Stage_Select_Menu";
			
			isBuyRecommned = true;
			// Besides flagging the recommended-weapon event below, this records the buy on
			// IntentionManager.
			IntentionManager.Instance.IsBuyRecommned = true;
			break;
		
		case HcConsumeType2.elementInUpgrade:
			FlurryManager.Instance.SendEvent_HcConsumePurchaseElementInUpgrading(level, amount, id);
			consumeType2 = "Element_in_upgrading";
			// Upgrade kinds report the item's level in place of the player's: itemLevel 4 makes
			// every event below, the sink included, carry 4.
			level = itemLevel;
			break;

		case HcConsumeType2.upgradeEquipment:
			consumeType2 = "Upgrade_Attempt_HC";
			// Same level swap as for elements bought during an upgrade.
			level = itemLevel;
			break;
		
		case HcConsumeType2.element:
			FlurryManager.Instance.SendEvent_HcConsumeInStore(level, id, amount);
			consumeType2 = "Element";
			
			source_el = "Element";
			isHcConsum = true;
			// Elements are consumables, and their own id becomes the consumable type label.
			type_el = id;
			break;

		case HcConsumeType2.pack:
			FlurryManager.Instance.SendEvent_HcConsumeInStore(level, id, amount);
			consumeType2 = "Package";
			
			isHcDura = true;
			source_el = "Package";
			break;
		
		case HcConsumeType2.damageBuff:
			// Buffs set labels and call Flurry only. Since no flag is set here, they get a
			// consumable or in-mission event only when the source is in-game.
			type_el = "Damage_Buff";
			source_el = "Damage_Buff";
			FlurryManager.Instance.SendEvent_buff_attack(level, playerCount, levelId);
			break;
		
		case HcConsumeType2.defenceBuff:
			type_el = "Defense_Buff";
			source_el = "Defense_Buff";
			FlurryManager.Instance.SendEvent_buff_defend(level, playerCount, levelId);
			break;
		
		case HcConsumeType2.mboxContinue:
			// The Mbox kinds only name the type of the main event.
			consumeType2 = "Mbox_Continue";
			break;
		
		case HcConsumeType2.mboxOpen:
			consumeType2 = "Mbox_Open_1";
			break;
		case HcConsumeType2.mboxOpen5:
			consumeType2 = "Mbox_Opne_5";
			break;
		case HcConsumeType2.none:
		default:
			break;
		}
		
		// Add-time spending replaces the type label with Multi_Player when playerCount is 2 or
		// more, Single_Player otherwise, and adds the stage as levelId. Every other source sends
		// id, from, type and autoplus_el.
		if (source == HcSource.E_HCS_ADD_TIME)
		{
			Dictionary<string, string> parameterAddTime = new Dictionary<string, string>();
			parameterAddTime.Add("levelId", levelId);
			consumeType2 = playerCount > 1 ? "Multi_Player" : "Single_Player";
			Zenmetor.Kontagent.Kontagent.LogEvent("Add_Time", from, consumeType2, string.Empty, level, amount, parameterAddTime);
		}
		else
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(id, from, consumeType2, autoplus_el, level, amount);
		}
		
		// The sink is always sent, with the negated amount, whatever the source and type.
		Zenmetor.Kontagent.Kontagent.LogEvent("Sink", "SINK_SOURCE", "HC", string.Empty, level, -amount);
		
		// Consumable takes precedence over durable, so at most one purchase event is sent.
		// Equipment bought from the in-game source, for example, sends the consumable event with
		// an empty type label and no durable event.
		if (isHcConsum)
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(type_el, "HC_CONSUMABLE_PURCHASED", source_el, string.Empty, level, amount);
		}
		else if (isHcDura)
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(id, "HC_DURABLE_PURCHASED", source_el, string.Empty, level, amount);
		}

		if (isHcMissionPurchase)
		{
			// Only the in-mission event uses the name Rage_Potion_In_Game; the consumable event
			// above has already gone out with the plain name.
			if (source_el.CompareTo("Rage_Potion") == 0)
			{
				source_el = "Rage_Potion_In_Game";
			}
			Zenmetor.Kontagent.Kontagent.LogEvent(type_el, "IN_MISSION_PURCHASE", source_el, string.Empty, level, amount);
		}
		
		if (isBuyRecommned)
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(id, "WEAPON_RECOMMENDED", "PURCHASED", string.Empty, level, amount);	
		}
	}
	
	public void trackIAPPurchaseAttempt(HcSource source, bool isHc, string id, int amount, int playerCount)
	{
		// Here level is the event category string, not a player level. In-game and store attempts
		// set it; any other source leaves it and both labels empty and skips Flurry.
		string level =  string.Empty;
		string levelId = GameManager.Instance.SelectedStageId;
		int currLevel =  GameManager.Instance.PlayerProfile.CurrentLevel;
		
		string type = isHc ? "HC" : "SC";
		string st3 = string.Empty;
		string st4 = string.Empty;
		
		int dollar = IAPManager.Instance.getIapDollar(id);
		
		Dictionary<string, string> paras1 = new Dictionary<string, string>();
		if (source == HcSource.E_HCS_IN_GAME)
		{
			level = "IAP_Attempt_In_Game";
			paras1.Add("Level_Id", levelId);
			// In-game attempts add the stage, and the Multi_Player label when more than one player
			// is present.
			st3 = playerCount > 1 ? "Multi_Player" : "Single_Player";
			st4 = "In_Game";
			if (isHc)
			{
				FlurryManager.Instance.SendEvent_IapInGameHcPurchaseAttempt(currLevel, playerCount, id, levelId);
			}
			else
			{
				FlurryManager.Instance.SendEvent_IapInGameScPurchaseAttempt(currLevel, playerCount, id, levelId);
			}
		}
		else if (source == HcSource.E_HCS_STORE)
		{
			level = "IAP_Attempt_In_Store";
			st4 = "In_Store";
			if (isHc)
			{
				FlurryManager.Instance.SendEvent_IapStoreHcPurchaseAttempt(currLevel, id);
			}
			else
			{
				FlurryManager.Instance.SendEvent_IapStoreScPurchaseAttempt(currLevel, id);
			}
		}
		
		// Three Kontagent events follow: the attempt itself with the amount, a generic IAP_CLICKED
		// under ADD_CURRENCY with the menu label, and the Economy click valued in dollars.
		Zenmetor.Kontagent.Kontagent.LogEvent(id, level, type, st3, currLevel, amount, paras1);
		
		Zenmetor.Kontagent.Kontagent.LogEvent("IAP_CLICKED", "ADD_CURRENCY", st4, string.Empty, currLevel, 0);
		Zenmetor.Kontagent.Kontagent.LogEvent(id, "Economy", "IAP_CLICKED", string.Empty, currLevel, dollar);
		
		////Promotion IAP
		if (PromotionIAPController.Instance &&
			PromotionIAPController.Instance.IsPurchasing)
		{
			trackPromotionIAPPurchase(id, "IAP_Purchase_Attempt");
		}
	}
	
	public void trackIAPPurchase(HcSource source, bool isHc, string id, int amonut, string price)
	{
		string level = string.Empty;
		Dictionary<string, string> param1 = new Dictionary<string, string>();
		Dictionary<string, string> param2 = new Dictionary<string, string>();
		// The last locked tower and dungeon levels are read up front; only the store branch puts
		// them into the events.
		string lastTowerUnlockId = GameManager.Instance.LevelManager.GetLastLockedLevel();
		string lastDungeon1UnlockId = GameManager.Instance.LevelManager.GetLastLockedLevel_Dungeon("dungeon_01");
		string lastDungeon2UnlockId = GameManager.Instance.LevelManager.GetLastLockedLevel_Dungeon("dungeon_02");
		string levelId = GameManager.Instance.SelectedStageId;
		int currentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
		
		string type = isHc ? "HC" : "SC";
		
		int dollar = IAPManager.Instance.getIapDollar(id);
		// Flurry's completion event goes out for every source, before the source split.
		FlurryManager.Instance.SendEvent_IAPCompleted(amonut, price, id);
		if (source == HcSource.E_HCS_IN_GAME)
		{
			level = "IAP_Purchase_In_Game";
			param2.Add("Menu", "In_Game");
			
			param1.Add("Level_Id", levelId);
			if (isHc)
			{
				FlurryManager.Instance.SendEvent_IapInGameHcPurchaseSuccess(currentLevel, id, levelId);
			}
			else
			{
				FlurryManager.Instance.SendEvent_IapInGameScPurchaseSuccess(currentLevel, id, levelId);
			}
		}
		else if (source == HcSource.E_HCS_STORE)
		{
			level = "IAP_Purchase_In_Store";
			param2.Add("Menu", "In_Store");
			param1.Add("unlocked_tower_level_id", lastTowerUnlockId);
			param1.Add("unlocked_dungeon1_level_id", lastDungeon1UnlockId);
			param1.Add("unlocked_dungeon2_level_id", lastDungeon2UnlockId);
			
			if (isHc)
			{
				FlurryManager.Instance.SendEvent_IapStoreHcPurchaseSuccess(currentLevel, id, lastTowerUnlockId, lastDungeon1UnlockId, lastDungeon2UnlockId);
			}
			else
			{
				FlurryManager.Instance.SendEvent_IapStoreScPurchaseSuccess(currentLevel, id, lastTowerUnlockId, lastDungeon1UnlockId, lastDungeon2UnlockId);
			}
		}
		
		string group = AppManager.Instance.getGroupString();
		// Only the first character of the group string is sent, or C when there is none; B2, for
		// example, becomes B.
		if (string.IsNullOrEmpty(group))
		{
			group = "C";
		}
		else
		{
			group = group.Substring(0, 1);
		}
		
		Zenmetor.Kontagent.Kontagent.LogEvent(id, level, type, string.Empty, currentLevel, amonut, param1);
		
		// Revenue is reported three ways from the same dollar value: the Economy success event
		// tagged with the group, a monetization transaction event, and the revenue tracker.
		Zenmetor.Kontagent.Kontagent.LogEvent(id, "Economy", "IAP_SUCCESS", group, currentLevel, dollar, param2);
		
		Zenmetor.Kontagent.Kontagent.LogEvent("monetization_transaction", "Monetization", "Transaction", "Default", currentLevel, dollar);
		Zenmetor.Kontagent.Kontagent.RevenueTracking(dollar);
		
		////Promotion IAP
		if (PromotionIAPController.Instance &&
			PromotionIAPController.Instance.IsPurchasing)
		{
			trackPromotionIAPPurchase(id, "IAP_Purchase_Succeed");
		}
	}
	
	public void trackUpgradeItem(bool isSuccess, bool isHc, bool isDragon, int cost, string itemID, int itemLevel, ItemData.ItemType type)
	{
		// The category comes from the outcome and the label from the currency. Dragon gear is
		// checked before element, so a dragon item of element type still counts as
		// Dragon_Equipment.
		string level = isSuccess ? "Upgrade_Success" : "Upgrade_Failure";
		string item1 = isHc ? "Cosume_HC" : "Cosume_SC";
		string item2 = string.Empty;
		if (isDragon)
		{
			item2 = "Dragon_Equipment";
		}
		else if (type == ItemData.ItemType.Element)
		{
			item2 = "Element";
		}
		else
		{
			item2 = "Normal_Equipment";
		}
		
		int currLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
		
		// paramters
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("upgrade_level", "" + itemLevel);
		
		Zenmetor.Kontagent.Kontagent.LogEvent(itemID, level, item1, item2, currLevel, cost, parameters);
		
		Zenmetor.Kontagent.Kontagent.LogEvent(itemID, "STORE_UPGRADE", string.Empty, string.Empty, currLevel, 0);
		
		// Only weapon upgrades get the extra upgrade purchase event, named by the currency; armor
		// and element upgrades go to Flurry alone.
		bool isEvent = false;
		string sink_str = string.Empty;
		if (isHc)
		{
			if (type == ItemData.ItemType.Weapon)
			{
				FlurryManager.Instance.SendEvent_HcConsumeWeaponUpgradeAttempt(currLevel, cost, itemID);
				isEvent = true;
				sink_str = "HC_UPGRADE_PURCHASED";
			}
			else if (type == ItemData.ItemType.Armor)
			{
				FlurryManager.Instance.SendEvent_HcConsumeArmorUpgrade(currLevel, cost, itemID);
			}	
			else if (type == ItemData.ItemType.Element)
			{
				FlurryManager.Instance.SendEvent_HcConsumeElementUpgrade(currLevel, cost, itemID);
			}
		}
		else
		{
			if (type == ItemData.ItemType.Weapon)
			{
				FlurryManager.Instance.SendEvent_ScConsumeWeaponUpgradeAttempt(currLevel, cost, itemID);
				isEvent = true;
				sink_str = "SC_UPGRADE_PURCHASED";
			}
			else if (type == ItemData.ItemType.Armor)
			{
				FlurryManager.Instance.SendEvent_ScConsumeArmorUpgrade(currLevel, cost, itemID);
			}	
			else if (type == ItemData.ItemType.Element)
			{
				FlurryManager.Instance.SendEvent_ScConsumeElementUpgrade(currLevel, cost, itemID);
			}
		}
		
		if (isEvent)
		{
			// itemLevel is sent as text in the first argument; 7, for example, becomes "7".
			Zenmetor.Kontagent.Kontagent.LogEvent(itemLevel + string.Empty, sink_str, itemID, string.Empty, currLevel, cost);
		}
	}
	
	public void trackGCLobby()
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "Multiplay_GameCenter", "Attempt", string.Empty, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackMultiLobby()
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "Multiplay_Lobby", "Attempt", string.Empty, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackConnectToPhoton(string result, string reason)
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "Lobby_Join_Ratio", result, reason, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackBackLobby()
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "Lobby_Back", string.Empty, string.Empty, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackLobbyFail(string when, string why)
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "Lobby_Fail", when, why, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackLobbySuccess(bool isJoin)
	{
		// isJoin separates a joined lobby from a created one. trackMathStart reuses the same
		// category and event with the label Match_Start.
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "Lobby_Succeed", "Match_Succeed", isJoin ? "Lobby_Join_Succeed" : "Lobby_Create_Succeed", GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackBackRoom()
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "Room_Back", string.Empty, string.Empty, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackRoomFail(string why)
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "Room_Fail", "Room_Drop", why, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackMathStart()
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "Lobby_Succeed", "Match_Succeed", "Match_Start", GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackInGameFail(string why, string st3)
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "In_Game_Fail", why, st3, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackInGameSuccess()
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "In_Game_Succeed", "In_Game_Mission_Succeed", string.Empty, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackLevelSelectBack()
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "Level_Select_Back", "Level_Select_Back", string.Empty, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackMatchMenuBack()
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(FlurryManager.Instance.GetNetWork(), "Match_Menu_Back", "Match_Menu_Back", string.Empty, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
	
	public void trackPVEMatchMakingRules(string eventType)
	{
		string level = GameManager.Instance.SelectedStageId;
		
		// Uses the selected stage id as the first argument, where most lobby trackers pass the
		// network value.
		Zenmetor.Kontagent.Kontagent.LogEvent(level, "PVE_Matchmaking_Rules_Check", eventType, string.Empty, GameManager.Instance.PlayerProfile.ServerAreaId);
	}
		
	//Controller related
	public void trackGamepadConnected(bool conn)
	{
		string eventName = string.Empty;
		// conn picks the connected or disconnected label; the event carries no level value.
		if (conn)
		{
			eventName = "ControllerDetected";
		}
		else
		{
			eventName = "Controller_Disconnected";
		}
		
		Zenmetor.Kontagent.Kontagent.LogEvent(" ", "CONTROLLER", eventName, string.Empty, null);
	}
	
	
	//Promotion IAP related
	public void trackPromotionIAPTrigger(string eventType)
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(" ", "IAP_PROMOTION", "IAP_Promotion_Triggered", eventType, null);
	}
	
	public void trackPromotionIAPConflicted(string confliced_ID, int remainingTime)
	{
		// The conflicting id is sent both as the first argument and as the label, with
		// remainingTime as the value.
		Zenmetor.Kontagent.Kontagent.LogEvent(confliced_ID, "IAP_PROMOTION", "IAP_Promotion_Conflicted", confliced_ID, remainingTime);
	}
	
	public void trackPromotionIAPPurchase(string pack_id, string eventType)
	{
		// Called by the IAP attempt, success, failure and cancel trackers, and only while
		// PromotionIAPController reports IsPurchasing.
		Zenmetor.Kontagent.Kontagent.LogEvent(pack_id, "IAP_PROMOTION", "IAP_Promotion_Purchase", eventType, null);
	}
	
	public void trackPvPMatchMakingSucceedRule(Dictionary<string, string> param)
	{
		// Records PvPManager's current match condition id, with the score dictionary built by
		// trackStartPvP.
		Zenmetor.Kontagent.Kontagent.LogEvent(PvPManager.Instance.CurrentMatchConditionID, "PVP", "PVP_MATCH", "MATCH_SUCCEED_AT_RULE", null, param);
	}
	
	public void trackPvPMatchMakingUE(bool isFair, Dictionary<string, string> param)
	{
		// Only the label differs: Fair or Bad, as decided by the 20% band in trackStartPvP.
		if (isFair)
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(" ", "PVP", "PVP_USER_EXPERIENCE", "Fair", null, param);
		}
		else
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(" ", "PVP", "PVP_USER_EXPERIENCE", "Bad", null, param);
		}
	}
}
