/*
 * Runs the PvP reward panel with two claims: a daily reward unlocked after enough PvP plays that
 * day, and a reward for the total PvP count that is granted only after a server request answers.
 * setup rebuilds every label, the progress bar and both button states from PvPManager and the
 * player profile, and it runs again after the server reply. show and hide swap the pad control and
 * the status bar, and they set a home-screen flag that Update clears one frame after hiding.
 * Escape closes the panel while that flag is set.
 */
using UnityEngine;

public class PvPRewardListController : MonoBehaviour
{
	public HandControl handCtrl;
	
	public UIButton _dailyRewardBtn;
	
	public UIButton _totalTimeRewardBtn;
	
	public SpriteText _dailyRewardNumber;
	
	public SpriteText _dailyRewardProcess;
	
	public UIProgressBar _processBar;
	
	public SpriteText _totalNum;
	
	public SpriteText _nextNumber;
	
	public SpriteText _totalRewardNum;
	
	public SpriteText _nextRewardNum;
	
	public GameObject _nextObj;
	
	public UIButton _back;
	
	public UIPanel _panel;

	/// <summary>
	/// Set in Awake to the most recently woken instance; null until one wakes.
	/// </summary>
	private static PvPRewardListController _instance = null;
	public static PvPRewardListController Instance
	{
		get{
			return _instance;
		}
	}
	
	void Awake ()
	{
		_instance = this;
		
		// The buttons call these methods by name, so the strings must keep matching
		// getDailyReward, getTotalTimeReward and hide below.
		_dailyRewardBtn.scriptWithMethodToInvoke = this;
		_totalTimeRewardBtn.scriptWithMethodToInvoke = this;
		_dailyRewardBtn.methodToInvoke = "getDailyReward";
		_totalTimeRewardBtn.methodToInvoke = "getTotalTimeReward";
		
		_back.scriptWithMethodToInvoke = this;
		_back.methodToInvoke = "hide";
	}
	
	void Start()
	{
		
	}
	
	/// <summary>
	/// Set by hide so that isShowingRewards is cleared on the following Update rather than at once;
	/// code that reads the flag later in the same frame still sees it set.
	/// </summary>
	private bool waitAFrame = false;
	
	void Update()
	{
		if(HomeUIController.Instance)
		{
			if (waitAFrame)
			{
				waitAFrame = false;
				HomeUIController.Instance.isShowingRewards = false;
			}
			
			if (Input.GetKeyUp(KeyCode.Escape) && HomeUIController.Instance.isShowingRewards)
			{
				hide();
			}
		}
	}
	
	void getDailyReward()
	{
		// The daily reward is granted and saved locally with no server round trip, unlike the
		// total-count reward.
		GameManager.Instance.PlayerProfile.HasGetPvPDailyReward = true;
		
		GWalletHelper.AddCurrency(PvPManager.Instance.DailyReward, "CREDIT_IN_GAME_AWARD", "PvP Daily Reward");
		
		GameManager.Instance.Save ();
		
		PopupManager.Instance.ShowHcScPopup(
			PvPManager.Instance.DailyReward,
			0,
			_dailyRewardBtn.transform.position);
		
		_dailyRewardBtn.controlIsEnabled = false;
		
		PluginManager.Instance.trackGainHc(
			"HC_GAME",
			PvPManager.Instance.DailyReward);
		
		PluginManager.Instance.trackPvPDailyReward(
			PvPManager.Instance.DailyReward,
			false);
		
		// The reward marker stays visible only while the total-count button is still enabled.
		PvPUIController.Instance._rewardSign.Hide(!_totalTimeRewardBtn.controlIsEnabled);
	}
	
	void getTotalTimeReward()
	{
		// The currency is granted in onGetPvPTimeReward when the request answers, and that method
		// also closes this connecting popup.
		HttpManager.Instance.requestPvPTimesReward();
		
		PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_CONNECTING"));
	}
	
	public void onGetPvPTimeReward(bool isOk)
	{
		PopupManager.Instance.Close();
		
		// On failure nothing is granted, but setup still runs to refresh the labels and buttons.
		if(isOk)
		{
			GWalletHelper.AddCurrency(PvPManager.Instance.CurrentPvPTimesReward, "CREDIT_IN_GAME_AWARD", "PvP Time Reward");
			GameManager.Instance.PlayerProfile.HasGetPvPTimeReward = true;
			GameManager.Instance.Save ();
			PopupManager.Instance.ShowHcScPopup(
				PvPManager.Instance.CurrentPvPTimesReward,
				0,
				_totalTimeRewardBtn.transform.position);
			
			PluginManager.Instance.trackGainHc(
				"HC_GAME",
				PvPManager.Instance.CurrentPvPTimesReward);
			
			PluginManager.Instance.trackPvPDailyReward(
			PvPManager.Instance.CurrentPvPTimesReward,
			true);
		}
		
		setup();
	}
	
	public void show()
	{
		if(HomeUIController.Instance)
		{
			HomeUIController.Instance.isShowingRewards = true;
		}
		HomeStatesBarController.Instance.Show(false);
		IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
		_panel.BringIn();
	}
	
	public void hide()
	{
		waitAFrame = true;
		PvPUIController.Instance.show();
		HomeStatesBarController.Instance.Show(true);
		_panel.Dismiss();
	}
	
	public void reset()
	{
		// Both buttons start disabled and the next-reward row is re-shown, so setup always begins
		// from the same state.
		_dailyRewardBtn.controlIsEnabled = false;
		_totalTimeRewardBtn.controlIsEnabled = false;
		
		_dailyRewardNumber.Text = PvPManager.Instance.DailyReward + "";
		
		_nextObj.SetActive(true);
	}
	
	public void setup()
	{
		reset();
		
		int times = GameManager.Instance.PlayerProfile.DailyPvPTime;
		// Progress is clamped to the target: for example, 7 plays against a target of 5 shows
		// "5/5" and a full bar.
		times = times > PvPManager.Instance.DailyRewardTimes ? PvPManager.Instance.DailyRewardTimes : times;
		int total = PvPManager.Instance.DailyRewardTimes;
		
		_dailyRewardProcess.Text = times + "/" + total;
		
		_processBar.Value = (float)times/(float)total;
		
		// Once the daily reward is claimed, its button stays disabled as reset left it.
		if(!GameManager.Instance.PlayerProfile.HasGetPvPDailyReward)
		{
			if(times >= total)
			{
				_dailyRewardBtn.controlIsEnabled = true;
			}
			else 
			{
				_dailyRewardBtn.controlIsEnabled = false;
			}
		}
		
		_totalRewardNum.Text = PvPManager.Instance.CurrentPvPTimesReward + "";
		
		_totalNum.Text = PvPManager.Instance.PvPTimes + "";
		
		// The total-count button is enabled only when a nonzero reward exists and has not been
		// claimed yet.
		if(PvPManager.Instance.CurrentPvPTimesReward == 0)
		{
			_totalTimeRewardBtn.controlIsEnabled = false;
		}else if(!GameManager.Instance.PlayerProfile.HasGetPvPTimeReward)
		{
			_totalTimeRewardBtn.controlIsEnabled = true;
		}
		else 
		{
			_totalTimeRewardBtn.controlIsEnabled = false;
		}
		
		// With no next tier, the whole next-reward row is hidden rather than showing zeros.
		if(PvPManager.Instance.NextPvPTimesReward > 0)
		{
			_nextRewardNum.Text = PvPManager.Instance.NextPvPTimesReward + "";
			_nextNumber.Text = PvPManager.Instance.NextPvPTimeLevel + "";
		}
		else 
		{
			_nextObj.SetActive(false);
		}
		
		// The marker is hidden only when neither reward can be claimed.
		PvPUIController.Instance._rewardSign.Hide(!_dailyRewardBtn.controlIsEnabled && !_totalTimeRewardBtn.controlIsEnabled);
	}
}
