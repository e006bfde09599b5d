/*
 * Shows one mission as a card and keeps it in step with the player profile. FillData stores the
 * mission and runs SetupItemCard, which builds the icon and stars, picks the currency icon and
 * background, and fills the progress bar, description and reward text. It then runs
 * UpdateItemCard, which switches visibility and colours between unfinished, finished and collected
 * states. The reward button calls GetReward, which pays the reward, saves, refreshes or refills
 * the card and reports achievements through the VALMELOR network or Unity's Social API. Update
 * keeps a daily mission's countdown text current.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ItemMissionCardController : MonoBehaviour 
{	
	/// <summary>
	/// Stars come from these two prefabs: _starPrefab for the first starLevel anchors and
	/// _empatStarPrefab for the remaining ones, up to five anchors.
	/// </summary>
	public GameObject _starPrefab;
	public GameObject _empatStarPrefab;
	
	public PackedSprite _bg;
	public PackedSprite _finishedMark;
	public PackedSprite _newIcon;
	public Transform _iconAnchor;
	public Transform[] _starAnchors;
    public UIProgressBar _progressBar;
    public Color _panelUnfinishedColor = Color.white;
    public Color _panelFinishedColor = Color.white;
    public Color _desUnfinishedColor = Color.white;
    public Color _desFinishedColor = Color.white;
	
	public float _intervalPixel = 5;

    public SpriteBase _dailyBg;
    public SpriteBase _hc;
    public SpriteBase _sc;
	
	public SpriteText _desText;
	public SpriteText _countText;
	public SpriteText _rewardText;	
	public SpriteText _buttonText;

    public SpriteBase _countDownBg;
    public SpriteText _countDownText;

    /// <summary>
    /// Label inside the reward button, found in Awake by the child path button/labelText;
    /// UpdateItemCard hides and shows it together with the button.
    /// </summary>
    private SpriteText _btnNameText;

    public UIButton _btnGetReward;

	/// <summary>
	/// Mission currently shown. SetupItemCard, UpdateItemCard and Update do nothing while it is
	/// null.
	/// </summary>
	private MissionData _data;
	/// <summary>
	/// Icon instance owned by this card; SetupItemCard destroys it before creating a new one so
	/// that refills do not stack icons.
	/// </summary>
	private GameObject _itemIcon;

    /// <summary>
    /// Countdown second last written to _countDownText. Update compares it with
    /// MainMenuController's current value so the text is only rewritten when the second changes.
    /// </summary>
    private int _lastCountDown = 0;

	void Awake()
	{
        if (_btnGetReward != null)
        {
            // The button calls its target method by name, so renaming GetReward would disconnect
            // the button even though the method is private.
            _btnGetReward.scriptWithMethodToInvoke = this;
            _btnGetReward.methodToInvoke = "GetReward";
        }

        _btnNameText = transform.FindChild("button/labelText").gameObject.GetComponent<SpriteText>();		

	}
	
	// Use this for initialization
	void Start () 
	{
		// The button caption is localized once at start; FillData does not refresh it.
		_buttonText.Text = LanguageTextManager.GetString("IDS_REWARD");
	}
	
	public void FillData(MissionData data)
	{
		_data = data;
		// SetupItemCard must run before UpdateItemCard. The second overrides visibility that the
		// first sets, for example hiding the currency icons, progress bar and countdown once the
		// reward is collected, and it replaces the count text.
		SetupItemCard();
		UpdateItemCard();	
	}

	public void FreeData()
	{		
	}
	
	private void SetupItemCard()
	{
		if(_data != null)
		{		
			if(_data.ThumbIconPrefab != null)
			{
				if(_itemIcon != null)
					Destroy(_itemIcon);
				
				_itemIcon = Instantiate(_data.ThumbIconPrefab) as GameObject;
				_itemIcon.transform.parent = _iconAnchor;
				_itemIcon.transform.localPosition = Vector3.zero;
            }

            // Existing stars are removed first because FillData can run again on the same card, as
            // GetReward does after a reward is collected.
            foreach (Transform anchor in _starAnchors)
            {
                foreach (Transform t in anchor)
                {
                    Destroy(t.gameObject);
                }
            }

            // Both currency icons start hidden and at most one is shown to match the reward type;
            // any other reward type shows neither.
            _hc.Hide(true);
            _sc.Hide(true);
            if (_data._rewardType == (int)RewardType.SoftCurrency)
            {
                _sc.Hide(false);
            }
            else if (_data._rewardType == (int)RewardType.HardCurrency)
            {
                _hc.Hide(false);
            }

            // Daily missions switch to the daily background and show the shared countdown. The
            // current second is stored so that Update can tell when it changes.
            if (_data.isDailyMission())
            {
                _bg.Hide(true);
                _dailyBg.Hide(false);
                _countDownBg.Hide(false);
                _countDownText.Hide(false);

                _lastCountDown = MainMenuController.Instance.getCountDownSecond();
                _countDownText.Text = MainMenuController.Instance.getCountDownStr();
            }else
            {
                _bg.Hide(false);
                _dailyBg.Hide(true);
                _countDownBg.Hide(true);
                _countDownText.Hide(true);
            }

			// Star
            int starLevel = _data.StarLevel;
            // A finished mission shows its FinishStarLevel instead of its StarLevel.
            if (GameManager.Instance.PlayerProfile.MissionIsFinished(_data.Id))
            {
                starLevel = _data.FinishStarLevel;
            }
            // Daily missions get no stars. At most five anchors are filled: with starLevel 3 and
            // five anchors, anchors 0 to 2 get filled stars and 3 to 4 get empty ones.
            if (!_data.isDailyMission())
            {

                for (int i = 0; i < _starAnchors.Length; i++)
                {
                    if (i >= 5)
                    {
                        break;
                    }
                    GameObject star = null;
                    if (i < starLevel)
                    {
                        star = Instantiate(_starPrefab) as GameObject;

                    }
                    else
                    {
                        star = Instantiate(_empatStarPrefab) as GameObject;
                    }
                    // After reparenting, position and scale are reset so the star sits exactly on
                    // its anchor at unit scale.
                    star.transform.parent = _starAnchors[i];
                    star.transform.localPosition = Vector3.zero;
                    star.transform.localScale = new Vector3(1, 1, 1);
                }
            }
		    		
    		// Progress
            float value = getMissionValue(_data);
            string progressText = null;
            if (value < 0)
            {
                _progressBar.Hide(true);
                progressText = string.Empty;
            }
            else
            {
                _progressBar.Hide(false);
                // For daily missions the profile value is replaced by MissionManager's daily
                // figure, but only when getMissionValue handles the type.
                if (_data.isDailyMission())
                {
                    value = MissionManager.Instance.getDailyMissionTargetNumber(_data);
                }
                // The value is capped at the target so the bar never goes past full. A value of 12
                // against a target of 10 shows 10/10 and a bar value of 1; 3 against 10 shows 3/10
                // and 0.3.
                if (value > _data.TargetNumber)
                {
                    value = _data.TargetNumber;
                }
                progressText = value + "/" + _data.TargetNumber;
                _progressBar.Value = value / _data.TargetNumber;
            }

    		// Description
    		_desText.Text = GetDescriptionText(_data);
    		
    		// Count text
    		_countText.Text = progressText;
    		
    		// Reward
    		_rewardText.Text = StringUtils.GetSplitNumberString(_data.Reward);					
		}			
	}
    /// <summary>
    /// Rewrites the daily countdown only when its second has changed and MissionUIController's
    /// shared IsUpdateTimer flag is set. If the last second shown was 0, the flag is cleared, so
    /// after this one text update every card stops refreshing until the flag is set again.
    /// </summary>
    void Update()
    {
        if (_data != null && _data.isDailyMission() && _lastCountDown != MainMenuController.Instance.getCountDownSecond() && MissionUIController.Instance.IsUpdateTimer)
        {
            if (_lastCountDown == 0)
            {
                MissionUIController.Instance.IsUpdateTimer = false;
            }
            _lastCountDown = MainMenuController.Instance.getCountDownSecond();
            _countDownText.Text = MainMenuController.Instance.getCountDownStr();
        }
    }
	/// <summary>
	/// Applies the look that depends on the player profile: first the new badge, then one of three
	/// states (unfinished, finished with the reward pending, or reward collected), then the count
	/// text. Without GameManager.Instance the card is left as it is.
	/// </summary>
	public void UpdateItemCard()
	{		
		if(_data != null && GameManager.Instance != null)
		{			
			
			// Is New
			if(GameManager.Instance.PlayerProfile.MissionIsNew(_data.Id))
			{
					_newIcon.Hide(false);
			}
			else
			{
				_newIcon.Hide(true);
			}

            // Finished and collected: everything about the reward is hidden and the button is
            // disabled. Finished but not collected: the button is shown and enabled. In both cases
            // the daily countdown is hidden.
            if (GameManager.Instance.PlayerProfile.MissionIsFinished(_data.Id))
            {
				if (GameManager.Instance.PlayerProfile.MissionHasGetReward(_data.Id))
				{
					_finishedMark.Hide(false);
                    _bg.SetColor(_panelFinishedColor);
                    _desText.SetColor(_desFinishedColor);

                    _btnGetReward.Hide(true);
                    _btnGetReward.controlIsEnabled = false;

                    _rewardText.Hide(true);
                    _btnNameText.Hide(true);
                    _progressBar.Hide(true);
                    _sc.Hide(true);
                    _hc.Hide(true);
				}
				else
				{
					_finishedMark.Hide(true);
                    _bg.SetColor(_panelFinishedColor);
                    _desText.SetColor(_desFinishedColor);

                    _btnGetReward.Hide(false);
                    _btnGetReward.controlIsEnabled = true;

                    _rewardText.Hide(false);
                    _btnNameText.Hide(false);
                    _progressBar.Hide(false);
				}
                _countDownBg.Hide(true);
                _countDownText.Hide(true);
            }
            else
            {
				_finishedMark.Hide(true);
                _bg.SetColor(_panelUnfinishedColor);
                _desText.SetColor(_desUnfinishedColor);

                // An unfinished mission still shows the button, but with controlIsEnabled false,
                // so it cannot be pressed until the mission is finished.
                _btnGetReward.Hide(false);                
                _btnGetReward.controlIsEnabled = false;

                _rewardText.Hide(false);
                _btnNameText.Hide(false);
                if (_data.isDailyMission())
                {
                    _countDownBg.Hide(false);
                    _countDownText.Hide(false);
                }
            }
            // Count text
            _countText.Text = GetCountText(_data);
		}
	}	
	
    /// <summary>
    /// Runs when the reward button is pressed. Because of the finished and not-yet-collected
    /// checks, pressing again after collecting pays nothing.
    /// </summary>
    private void GetReward()
    {
        if (GameManager.Instance.PlayerProfile.MissionIsFinished(_data.Id))
        {
            if (GameManager.Instance.PlayerProfile.MissionHasGetReward(_data.Id) == false)
            {
                // Soft currency goes to the player profile and hard currency goes through
                // GWalletHelper. Any other reward type adds no currency but still sets the
                // collected flag.
                if (_data._rewardType == (int)RewardType.SoftCurrency)
                {
                    GameManager.Instance.PlayerProfile.AddSoftCurrency(_data.Reward);
                }
                else if (_data._rewardType == (int)RewardType.HardCurrency)
                {
                    GWalletHelper.AddCurrency(_data.Reward, "CREDIT_IN_GAME_AWARD", "Daily Quest Reward");
                }
                
                // The collected flag is set before UpdateItemCard so the card switches to its
                // collected look, and before Save so the flag is stored together with the new
                // balance.
                GameManager.Instance.PlayerProfile.SetMissionGetRewardFlag(_data.Id, true);
                UpdateItemCard();

                FlurryManager.Instance.SendEvent_QuestGetReward(GameManager.Instance.PlayerProfile.CurrentLevel, _data.Id);
                PluginManager.Instance.trackGainSc("Task", _data.Reward);

                GameManager.Instance.Save();
                SoundManager.Instance.PlaySoundEffect("ui_inventory_sell");

                // A non-daily card is refilled with whatever mission
                // MissionUIController.updateCardAfterGetReward returns for this one; a daily card
                // keeps its mission.
                if (MissionUIController.Instance != null && !_data.isDailyMission())
                {
                    FillData(MissionUIController.Instance.updateCardAfterGetReward(_data));
                }

                BeginReportAchievements();
            }
        }
    }
	
	/// <summary>
	/// Reports through the VALMELOR network when it is in use; otherwise uses Unity's Social API,
	/// authenticating the local user first if needed. If neither is available, nothing is reported.
	/// </summary>
	private void BeginReportAchievements()
	{
		if( VALMELORNetworkManager.UsingVALMELOR)
		{
			ReportAchievements();			
		}
		else if(Social.Active != null)
		{
			if(Social.localUser.authenticated == false)
			{
				// Authentication finishes asynchronously, and reporting continues in
				// ProcessAuthentication from the callback.
				Social.localUser.Authenticate( (success) =>{
				{
					ProcessAuthentication(success);
				}});
			}
			else
			{
				ReportAchievements();
			}	
		}
	}
	private void ProcessAuthentication(bool success)
	{
		if( success)
		{
			ReportAchievements();
    	}
		else
		{
			Debug.Log("SocialPlatform Authentication failed");			
		}
	}
	/// <summary>
	/// Walks every mission in every MissionManager database, not only this card's. It reports 100%
	/// progress for each mission that is finished and collected and has an achievement id; empty
	/// ids and "0" are skipped. Earlier achievements are therefore reported again on each call.
	/// </summary>
	private void ReportAchievements()
	{
		if( MissionManager.Instance != null)
		{			
			foreach(MissionDataBase missionDB in MissionManager.Instance.Databases)
			{
				foreach(MissionData md in missionDB.Database.Values)
				{
					if( GameManager.Instance.PlayerProfile.MissionIsFinished(md.Id) 
					&& GameManager.Instance.PlayerProfile.MissionHasGetReward(md.Id)
					&& string.IsNullOrEmpty(md.AchievementId) == false 
					&& md.AchievementId != "0")
                    {
						if( VALMELORNetworkManager.UsingVALMELOR)
						{
							// The VALMELOR path passes the id in upper case, while the Social path
							// passes it as stored.
							Zenmetor.Plugins.ASocial.PlayGameServices.UpdateProgress(md.AchievementId.ToUpper(), 100.0f);
						}
						else
						{
							IAchievement achievement = Social.CreateAchievement();
							achievement.id = md.AchievementId;
							achievement.percentCompleted = 100.0;
							achievement.ReportProgress((bool result)=>{
							if(result)
							{
								Debug.Log("Successfully reported progress");
							}
							else
							{
								Debug.Log("Failed to report progress");
							}
							});					
						}
                    }
                }
            }
        }
    }
    /// <summary>
    /// Description is a language key whose text is used as a format string. KillEnemy fills {0}
    /// with the localized SubMissionType name and {1} with the target, then drops newlines.
    /// FinishTower fills {0} with the tower name. CollectCoins fills {0} with the target as a whole
    /// number through GetSplitNumberString. The other listed types fill {0} with the target.
    /// Unlisted types, or a missing GameManager, give an empty string.
    /// </summary>
    private string GetDescriptionText(MissionData data)
    {
		string message = string.Empty;
		string name = string.Empty;
		string number = string.Empty;
		string msgKey = string.Empty;

	if (GameManager.Instance == null) return message;
        switch (data.Type)
        {
		    case MissionType.KillEnemy:				
				name = LanguageTextManager.GetString((data as MissionData).SubMissionType);
				number = data.TargetNumber.ToString ();
				msgKey = LanguageTextManager.GetString(data.Description);
    			message = string.Format(msgKey,  name, number);
				message = message.Replace("\n", string.Empty);
                break;				

		    case MissionType.FinishTower:
				name = GameManager.Instance.GetTowerName((data as MissionData).SubMissionType);
				msgKey = LanguageTextManager.GetString(data.Description);
    			message = string.Format(msgKey,  name);
                break;				

            case MissionType.CollectCoins:
				number = StringUtils.GetSplitNumberString ( (int) data.TargetNumber );
				msgKey = LanguageTextManager.GetString(data.Description);
    			message = string.Format(msgKey,  number);
                break;				

            case MissionType.Levelup:
				number = data.TargetNumber.ToString ();
				msgKey = LanguageTextManager.GetString(data.Description);
				message = string.Format(msgKey, number);
                break;				

		    case MissionType.UpgradeWeapon:
				number = data.TargetNumber.ToString ();
				msgKey = LanguageTextManager.GetString(data.Description);
    			message = string.Format(msgKey,  number);
                break;
		    case MissionType.MultiPlay:
				number = data.TargetNumber.ToString ();
				msgKey = LanguageTextManager.GetString(data.Description);
    			message = string.Format(msgKey,  number);
                break;
            case MissionType.SkillUpgrade:
				number = data.TargetNumber.ToString ();
				msgKey = LanguageTextManager.GetString(data.Description);
				message = string.Format(msgKey,  number);
                break;
		    case MissionType.FloorClear:			
				number = data.TargetNumber.ToString ();
				msgKey = LanguageTextManager.GetString(data.Description);
				message = string.Format(msgKey,  number);
				break;
            case MissionType.Combo:			
				number = data.TargetNumber.ToString ();
				msgKey = LanguageTextManager.GetString(data.Description);
				message = string.Format(msgKey,  number);
				break;
            case MissionType.FloorClear_BossRush:			
				msgKey = LanguageTextManager.GetString(data.Description);
				number = data.TargetNumber.ToString ();
				message = string.Format(msgKey,  number);
				break;
		    case MissionType.FloorClear_Hard:			
				msgKey = LanguageTextManager.GetString(data.Description);
				number = data.TargetNumber.ToString ();
				message = string.Format(msgKey,  number);
				break;
		}

		return message;
	}
	
	/// <summary>
	/// Reads the player's current progress for the mission's type from the profile, as a float to
	/// match TargetNumber. A return of -1 marks an unhandled type, which SetupItemCard uses to hide
	/// the progress bar.
	/// </summary>
	private float getMissionValue(MissionData data)
	{
		float ret = 0;
		switch (data.Type)
		{
		    case MissionType.KillEnemy:
                if (GameManager.Instance.PlayerProfile.KillEnemy.ContainsKey(data.SubMissionType) == true)
                    ret = GameManager.Instance.PlayerProfile.KillEnemy[data.SubMissionType];
                else
                    ret = 0;
	
                break;

		    case MissionType.FinishTower:
			    // FinishTower is all or nothing: any play record for the SubMissionType level
			    // counts as the full target, and no record counts as 0.
			    if (GameManager.Instance.PlayerProfile.LevelPlayerTimes.ContainsKey(data.SubMissionType) == true)
			    {
				ret = data.TargetNumber;
			    }
                else
                    ret = 0;
			
			    break;

            case MissionType.CollectCoins:
                ret = GameManager.Instance.PlayerProfile.TotalSc;                
                break;

            case MissionType.Levelup:
				ret = GameManager.Instance.PlayerProfile.CurrentLevel;                                
                break;

		    case MissionType.UpgradeWeapon:
			    ret = GameManager.Instance.PlayerProfile.UpgradeWeaponTimes;			
			    break;
			
		    case MissionType.MultiPlay:
                ret = GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes;
			    break;
                
            case MissionType.SkillUpgrade:
                ret = GameManager.Instance.PlayerProfile.UpgradeSkillTimes;
                break;

            // FloorClear adds up play counts over all levels, while FloorClear_Hard adds only the
            // levels LevelManager.isHardLevel accepts. With plays {a:2, b:3} where only b is hard,
            // they give 5 and 3.
            case MissionType.FloorClear:
                int count = 0;
                foreach (string key in GameManager.Instance.PlayerProfile.LevelPlayerTimes.Keys)
                {
                    count += GameManager.Instance.PlayerProfile.LevelPlayerTimes[key];
                }
                ret = count;
                break;
            case MissionType.Combo:
                ret = GameManager.Instance.PlayerProfile.MaxCombo;
                break;
            // Boss rush always reports 1, whatever the profile holds.
            case MissionType.FloorClear_BossRush:
                ret = 1;
                break;
            case MissionType.FloorClear_Hard:
                int hardCount = 0;
                foreach (string key in GameManager.Instance.PlayerProfile.LevelPlayerTimes.Keys)
                {
                    if (LevelManager.isHardLevel(key))
                    {
                        hardCount += GameManager.Instance.PlayerProfile.LevelPlayerTimes[key];
                    }
                }
                ret = hardCount;
                break;
            default:
                ret = -1;
                break;
        }

        return ret;
    }
	
    /// <summary>
    /// Builds the current/target count for UpdateItemCard. It returns an empty string once the
    /// reward is collected, for unlisted types such as FloorClear_BossRush, and when GameManager is
    /// missing. Callers pass _data, and parts of this method read the field instead of the
    /// argument, so the two must be the same mission.
    /// </summary>
    private string GetCountText(MissionData data)
    {
	string countText = string.Empty;
	
	if( GameManager.Instance == null)
		return countText;

        if (GameManager.Instance.PlayerProfile.MissionIsFinished(_data.Id)
            && GameManager.Instance.PlayerProfile.MissionHasGetReward(_data.Id))
        {
            return countText;
        }

        // Daily missions ignore the type and use MissionManager's daily figure, capped at the
        // target.
        if (data.isDailyMission())
        {
            float curValue = MissionManager.Instance.getDailyMissionTargetNumber(data);
            if (curValue > data.TargetNumber)
            {
                curValue = data.TargetNumber;
            }
            countText = curValue + "/" + data.TargetNumber;
            return countText;
        }
        switch (data.Type)
        {
            // Each case caps the shown value at the target, so 15 kills against a target of 10
            // shows 10/10.
            case MissionType.KillEnemy:
                if( GameManager.Instance.PlayerProfile.KillEnemy.ContainsKey(data.SubMissionType) == true)
			    {
				    if( GameManager.Instance.PlayerProfile.KillEnemy[data.SubMissionType] >=  data.TargetNumber)
				    {
					countText = data.TargetNumber.ToString() + "/" + data.TargetNumber.ToString() ;
				    }
				    else
				    {
					countText = GameManager.Instance.PlayerProfile.KillEnemy[data.SubMissionType].ToString() + "/" + data.TargetNumber.ToString();
				    }
			    }
			    else
			    {
				    countText = "0/" + data.TargetNumber.ToString();				
			    }
			    break;

            // Unlike the other cases, FinishTower shows the raw play count with no cap.
            case MissionType.FinishTower:
                if (GameManager.Instance.PlayerProfile.LevelPlayerTimes.ContainsKey(data.SubMissionType) == true)
                {
                    countText = GameManager.Instance.PlayerProfile.LevelPlayerTimes[data.SubMissionType].ToString() + "/" + data.TargetNumber.ToString();
                }
                else
                {
                    countText = "0/" + data.TargetNumber.ToString();
                }
                break;

            case MissionType.CollectCoins:
                if (GameManager.Instance.PlayerProfile.TotalSc >= data.TargetNumber)
                {
                    countText = data.TargetNumber.ToString() + "/" + data.TargetNumber.ToString();
                }
                else
                {
                    countText = GameManager.Instance.PlayerProfile.TotalSc.ToString() + "/" + data.TargetNumber.ToString();
                }
				break;
						
            case MissionType.Levelup:
                if (GameManager.Instance.PlayerProfile.CurrentLevel >= data.TargetNumber)
                {
                    countText = data.TargetNumber.ToString() + "/" + data.TargetNumber.ToString();
                }
                else
                {
                    countText = GameManager.Instance.PlayerProfile.CurrentLevel.ToString() + "/" + data.TargetNumber.ToString();
                }
                break;

            case MissionType.UpgradeWeapon:
                if (GameManager.Instance.PlayerProfile.UpgradeWeaponTimes >= data.TargetNumber)
                {
                    countText = data.TargetNumber.ToString() + "/" + data.TargetNumber.ToString();
                }
                else
                {
                    countText = GameManager.Instance.PlayerProfile.UpgradeWeaponTimes.ToString() + "/" + data.TargetNumber.ToString();
                }
                break;

            case MissionType.MultiPlay:
                if (GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes >= data.TargetNumber)
                {
                    countText = data.TargetNumber.ToString() + "/" + data.TargetNumber.ToString();
                }
                else
                {
                    countText = GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes.ToString() + "/" + data.TargetNumber.ToString();
                }
                break;
                
            case MissionType.SkillUpgrade:
                if (GameManager.Instance.PlayerProfile.UpgradeSkillTimes >= data.TargetNumber)
                {
                    countText = data.TargetNumber.ToString() + "/" + data.TargetNumber.ToString();
                }
                else
                {
                    countText = GameManager.Instance.PlayerProfile.UpgradeSkillTimes.ToString() + "/" + data.TargetNumber.ToString();
                }
                break;

            case MissionType.FloorClear:
                int count = 0;
                foreach (string key in GameManager.Instance.PlayerProfile.LevelPlayerTimes.Keys)
                {
                    count += GameManager.Instance.PlayerProfile.LevelPlayerTimes[key];
                }
                if (count >= _data.TargetNumber)
                {
                    countText = data.TargetNumber.ToString() + "/" + data.TargetNumber.ToString();
                }
                else
                {
                    countText = count.ToString() + "/" + data.TargetNumber.ToString();
                }
                break;
            case MissionType.FloorClear_Hard:
                int hardCount = 0;
                foreach (string key in GameManager.Instance.PlayerProfile.LevelPlayerTimes.Keys)
                {
                    if (LevelManager.isHardLevel(key))
                    {
                        hardCount += GameManager.Instance.PlayerProfile.LevelPlayerTimes[key];
                    }
                }
                if (hardCount >= _data.TargetNumber)
                {
                    countText = data.TargetNumber.ToString() + "/" + data.TargetNumber.ToString();
                }
                else
                {
                    countText = hardCount.ToString() + "/" + data.TargetNumber.ToString();
                }
                break;
            case MissionType.Combo:
                if (GameManager.Instance.PlayerProfile.MaxCombo >= _data.TargetNumber)
                {
                    countText = data.TargetNumber.ToString() + "/" + data.TargetNumber.ToString();
                }
                else
                {
                    countText = GameManager.Instance.PlayerProfile.MaxCombo.ToString() + "/" + data.TargetNumber.ToString();
                }
                break;
            default:
                break;
        }
		
		return countText;	
	}
}
