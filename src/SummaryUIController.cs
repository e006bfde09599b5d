/*
 * Runs the victory summary. ShowVictory configures the three result buttons, computes and stores
 * the final rank, then brings in the main panel, whose transition callback starts StartSummaryAni.
 * That coroutine chains the panel animations in a fixed order, awards the rank bonus as currency
 * or dragon points, shows loot outside multiplayer, then enables the buttons and applies the
 * tutorial checks. Afterwards it may show the rating prompt, or otherwise the new-title popup when
 * the reward set _newTitle. Hide stops the chain and dismisses the panel, and the arrow helpers
 * create and remove a pointer object that OnDestroy also cleans up.
 */
using UnityEngine;
using System.Collections;

public class SummaryUIController : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null before Awake and after
	/// destruction; no scene search is done.
	/// </summary>
	private static SummaryUIController _instance = null;
	public static SummaryUIController Instance {
		get { return _instance; }
	}
	
	/// <summary>
	/// While true, Escape closes the dragon popup, but only after the UI tutorial is finished.
	/// </summary>
	public bool isShowingNewTitleUnlocked = false;
	
	public UIPanel _panel;
	public UIPanel _titlePanel;
	public UIPanel _rankPanel;
	public UIPanel _bonusPanel;
	public UIPanel _rankTextPanel;
	
	/// <summary>
	/// Seconds waited after each step of StartSummaryAni before the next step begins.
	/// </summary>
	public float _titleSetpTime;
	public float _rankStepTime;
	public float _rankTextAniTime;
	public float _bonusAppearTime;
	public float _bonusOpenAniTime;
	public float _moneyAniTime;
	public float _lootTitleAniTime;
	public float _lootAppearAniTime;
	
	public SpriteText _rankText;
	public PackedSprite _boxAni;
	
	public PackedSprite _dragonPointAni;
	
	public PackedSprite _bonusHcIcon;
	public PackedSprite _bonusScIcon;
	public PackedSprite _arenaBonus;
	
	public UIButton _leftButton;
	public UIButton _middleButton;
	public UIButton _rightButton;
	
	public float _rankAniTime;
	/// <summary>
	/// StartBonusOpenAni sets this from the rank table, then may replace or scale it before it is
	/// shown and credited.
	/// </summary>
	private int _bonusMoneyCount;
	/// <summary>
	/// Filled by CountFinalScore in SetupVictory; it drives both the rank text and the bonus table.
	/// </summary>
	private string _rank;
	private int _totalScore;
	private bool _hasNewItem;
	private bool _newTitle;
	/// <summary>
	/// Record whether the caller supplied left and right configs, so EnableButtons never reveals a
	/// button that has no configuration.
	/// </summary>
	private bool _showLeftButton = true;
	private bool _showRightButton = true;
	
	
	public SpriteText _moneyCount;
	public SpriteText _titleText;
	
	public SpriteText _rankTitle;
	public PackedSprite _newItemAlertIcon;
	public PackedSprite _skillAlertIcon;
	
	
	public HandControl _handControl;
	private GameObject _arrowObj;
	
	public ParticleSystem _boxFlash;
	
	/// <summary>
	/// StartBonusOpenAni clears this, and only a dragon-point award sets it again, so a value
	/// written before that step has no effect on the popup at the end.
	/// </summary>
	public bool NewTitle{
		set{
			_newTitle = value;
		}
	}
	
	void OnDestroy() {
		DestroyArrow();
		_instance = null;
	}
	
	private void Awake() {
		_instance = this;
	}
	
	private void Start(){
		_rankTitle.Text = LanguageTextManager.GetString("IDS_RANK");
		_titleText.Text = LanguageTextManager.GetString("IDS_SUMMARY_TITLE");
	}
	
	private void updateInput(){
		if(Input.GetKeyUp(KeyCode.Escape) && isShowingNewTitleUnlocked == true)
			DragonPopupController.Instance.Close();
	}
	
	public void ShowArrow(Vector3 pos){
		// The clone is placed 100 units above pos and 20 units along negative z; only the latest
		// clone is tracked in _arrowObj.
		_arrowObj = Object.Instantiate(CombatController.Instance._buttonInput._blockArrow) as GameObject;
		_arrowObj.transform.position = pos + new Vector3(0,100,-20);
	}
	public void ShowArrowAP()
	{
		if(CombatController.Instance)
		{
			CombatController.Instance._buttonInput.ShowArrowAP();
		}
	}
	
	/// <summary>
	/// Removes both the local arrow and the one held by the combat button input. The
	/// CombatController check keeps this working once that controller is gone, as during OnDestroy.
	/// </summary>
	public void DestroyArrow(){
		if(_arrowObj != null)
			GameObject.Destroy(_arrowObj);
		_arrowObj = null;
		if(CombatController.Instance)
		{
			CombatController.Instance._buttonInput.DestroyArrow();
		}
	}
	
	void Update () 
	{
		if(TutorialManager.Instance.IsTutorialUIFInish)
		{
			updateInput();
		}
	}
	
	
	public void ShowVictory(ButtonConfig leftButton, ButtonConfig middleButton, ButtonConfig rightButton, bool hasNewItem) {
		_hasNewItem = hasNewItem;
		// The delegate is attached before BringIn so the summary coroutine starts when the panel
		// transition completes; being temporary, it is tied to this transition only.
		_panel.AddTempTransitionDelegate(AfterBringIn);
		// Runs before BringIn so the buttons are already hidden and disabled, and the rank already
		// computed, while the panel animates in.
		SetupVictory(leftButton, middleButton, rightButton);
		_panel.BringIn();	
		
		CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.SUMMPVE;
		IGMPadCtrlManager.Instance.CurPadCtrl = _handControl;
		_handControl.SetIcon();
	}

	/// <summary>
	/// Called once the buttons are enabled. If the UI tutorial is done, any past skill upgrade
	/// marks the skill tutorial done. Otherwise, only on the first normal stage, it locks the left
	/// and right buttons, points at the middle one, grants 150 soft currency through both
	/// GWalletHelper and the profile, and shows arrows. If the UI tutorial is not done, it enters
	/// that tutorial at its summary step, leaving only the left button active and marked by an
	/// arrow.
	/// </summary>
	void TurorialUICheckBegin()
	{
		if(TutorialManager.Instance.IsTutorialUIFInish)
		{
			TutorialManager.Instance.IsTutorialUI = false;
			
			if(GameManager.Instance.PlayerProfile.UpgradeSkillTimes > 0)
				TutorialManager.Instance.IsTutorialSkillFinish = true;
			
			if(TutorialManager.Instance.IsTutorialSkillFinish)
			{
				TutorialManager.Instance.IsTutorialSkill = false;
			}
			else if(GameManager.Instance.SelectedStageId == "tower_01_level_01_normal")
			{
				TutorialManager.Instance.IsTutorialSkill = true;
				_leftButton.controlIsEnabled = false;
				_rightButton.controlIsEnabled = false;
				
				_newItemAlertIcon.Hide(true);
				_skillAlertIcon.Hide(false);
				
				_handControl.DefaultBtn = _middleButton.gameObject.GetComponent<ButtonLink>();
				_handControl.SetIcon();
				GWalletHelper.AddSoftCurrency(150, "CREDIT_SC",  "Completed Eternity Warriors 2 Tutorial" );
				GameManager.Instance.PlayerProfile.AddSoftCurrency(150);
				
				ShowArrow(_middleButton.transform.position);
				ShowArrowAP();
			}
		}
		else
		{
			TutorialManager.Instance.IsTutorialUI = true;
			_rightButton.controlIsEnabled = false;
			_middleButton.controlIsEnabled = false;
			
			_handControl.DefaultBtn = _leftButton.gameObject.GetComponent<ButtonLink>();
			_handControl.SetIcon();
			
			TutorialManager.Instance.EnterTutorialUI("show_summary_10");
			
			ShowArrow(_leftButton.transform.position);
			ShowArrowAP();
		}
	}
	
	public void Hide() {	
		// Stopping the coroutines halts the summary sequence wherever it is, so any reward step
		// not yet reached is not granted for this showing. The pad controller set by ShowVictory
		// is released.
		StopAllCoroutines();
		_panel.Dismiss();
		IGMPadCtrlManager.Instance.CurPadCtrl = null;
	}
	
	public void SetupVictory(ButtonConfig leftButton, ButtonConfig middleButton, ButtonConfig rightButton) {
		// Each sub-panel is dismissed so StartSummaryAni can bring them in one by one.
		_titlePanel.Dismiss();
		_rankPanel.Dismiss();
		_bonusPanel.Dismiss();
		_rankTextPanel.Dismiss();
		
		_moneyCount.Text = string.Empty;
		
		string towerId = GameManager.Instance.SelectedTowerId;
		bool isDragon = false;
		bool isArena = false;
		// The tower ids dungeon_04 and dungeon_04_h use the dragon-point graphic, dungeon_05 and
		// dungeon_05_h use the arena bonus graphic, and any other tower uses the box.
		// StartBonusOpenAni repeats this classification.
		if("dungeon_04" == towerId || "dungeon_04_h" == towerId){
			isDragon = true;
		} else if("dungeon_05" == towerId || "dungeon_05_h" == towerId){
			isArena = true;
		}
		_arenaBonus.Hide(true);
		if(!isDragon) {
			_dragonPointAni.Hide(true);
			if(isArena){
				_boxAni.Hide(true);
				_arenaBonus.Hide(false);
			} else {
				_boxAni.Hide(false);
			}
		} else {
			_dragonPointAni.Hide(false);
			_boxAni.Hide(true);
		}
		
		_bonusScIcon.Hide(true);
		_bonusHcIcon.Hide(true);
		
		_rankText.Text = string.Empty;
		_boxAni.StopAnim();
		_dragonPointAni.StopAnim();
		
		int skillUpgradeBonusScore = 0;
		int skillUpgradeTips = 0;
		int starBonusScore = 0;
		int starNum = 0;
		int towerNormalBonus = 0;
		// Only _totalScore and _rank are kept from these outputs. The rank is stored for the stage
		// right away, before any animation plays.
		GameManager.Instance.CountFinalScore(out skillUpgradeBonusScore,
		                                     out skillUpgradeTips,
		                                     out starBonusScore,
		                                     out starNum,
		                                     out _totalScore,
		                                     out _rank,
		                                     out towerNormalBonus);
		
		GameManager.Instance.PlayerProfile.ChangeLevelRank(GameManager.Instance.SelectedStageId, _rank);
		
		// A null left or right config hides and disables that button. A null middle config leaves
		// the middle button as it was, and EnableButtons later shows and enables it regardless.
		_showLeftButton = leftButton != null;
		_showRightButton = rightButton != null;
		
		
		if(null != _leftButton) {
			if(leftButton != null) {
				_leftButton.controlIsEnabled = true;
				_leftButton.scriptWithMethodToInvoke = leftButton.script;
				_leftButton.methodToInvoke = leftButton._method;
				_leftButton.Text = leftButton._text;
				_leftButton.Hide(false);
			} else {
				_leftButton.controlIsEnabled = false;
				_leftButton.Hide(true);
			}
		}
		
		if(null != _middleButton) {
			if(middleButton != null) {
				_middleButton.controlIsEnabled = true;
				_middleButton.scriptWithMethodToInvoke = middleButton.script;
				_middleButton.methodToInvoke = middleButton._method;
				_middleButton.Text = middleButton._text;
				_middleButton.Hide(false);
			}   
		}
		
		if(null != _rightButton) {
			if(rightButton != null) {
				_rightButton.controlIsEnabled = true;
				_rightButton.scriptWithMethodToInvoke = rightButton.script;
				_rightButton.methodToInvoke = rightButton._method;
				_rightButton.Text = rightButton._text;
				_rightButton.Hide(false);
			} else {
				_rightButton.controlIsEnabled = false;
				_rightButton.Hide(true);
			}
		}
		
		// Everything stays hidden and disabled until StartSummaryAni finishes.
		EnableButtons(false);
	}
	
	public void AfterBringIn(UIPanelBase panel, EZTransition transition) {
		StartCoroutine(StartSummaryAni());
	}
	
	/// <summary>
	/// Each yield waits for its inner coroutine, so the steps run strictly in order, with sounds
	/// played between them.
	/// </summary>
	IEnumerator StartSummaryAni() {
		SoundManager.Instance.PlaySoundEffect("ui_summary_victory");
		yield return StartCoroutine(StartTitleAni());
		yield return StartCoroutine(StartRankAni());
		SoundManager.Instance.PlaySoundEffect("ui_summary_rank");
		yield return StartCoroutine(StartRankTextAni());
		yield return StartCoroutine(StartBonusAppearAni());
		SoundManager.Instance.PlaySoundEffect("ui_summary_bonus");
		yield return StartCoroutine(StartBonusOpenAni());
		yield return StartCoroutine(StartLootTitleAni());
		yield return StartCoroutine(StartLootAppearAni());
		EnableButtons(true);
		
		_handControl.SetIcon();
		
		TurorialUICheckBegin();
		
		// Because the UI tutorial branch disables the middle button, the skill alert cannot appear
		// during that tutorial.
		if(_middleButton.controlIsEnabled == true)
		{
			if(GameManager.Instance.IsShowNewSkillUpgradeTip() == true)
				_skillAlertIcon.Hide(false);
		}
		IntentionManager.Instance.isCombatFinish = true;
		IntentionManager.Instance.onExitCombat();
		
		// The first time this stage ends with Rate unset, Rate is saved as true and the sequence
		// ends here, so the new-title popup below is skipped on that run.
		if(!GameManager.Instance.PlayerProfile.Rate && GameManager.Instance.SelectedStageId == "tower_01_level_02_normal")
		{
			GameManager.Instance.PlayerProfile.Rate = true; 
			GameManager.Instance.Save();
			ShowRateConfirm();
			yield break;
		}

		if(_newTitle){		
			ShowNewTitleUnlocked();
		}
	}
	
	public void ShowNewTitleUnlocked(){
		// Both popup buttons are routed by method name to GoToTitle and TitleCancel on this
		// component.
		ButtonConfig okButton = new ButtonConfig();
		okButton._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
		okButton.script = this;
		okButton._method = "GoToTitle";
		
		ButtonConfig cancel = new ButtonConfig();
		cancel._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");
		cancel.script = this;
		cancel._method = "TitleCancel";
		
		DragonPopupController.Instance.Show(okButton, cancel);
	}
	
	public void GoToTitle(){
		CombatController.Instance.ClearCrashHc();
		GameManager.Instance.Save();
		// The flag is set and saved progress written before the state switch to HOME.
		GameManager.Instance.GoToDratonTitle = true;
		GameManager.Instance.GotoState(GameManager.State.HOME);
	}
	
	public void ShowRateConfirm()
	{
		PopupManager.Instance.Close();
		
		// For this build type the prompt is skipped, after any open popup has already been closed.
		if(AJavaTools.Properties.IsBuildTStore())
		{
			return;
		}

		ButtonConfig yesButton = new ButtonConfig();
		yesButton._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
		yesButton.script = this;
		yesButton._method = "DoRate";
		
		ButtonConfig no = new ButtonConfig();
		no._text = LanguageTextManager.GetString("IDS_BUTTON_LATER");
		no.script = this;
		no._method = "OnSelectNo";

		// Only the popup text depends on the build type; both branches route to DoRate and
		// OnSelectNo.
		if("google" == AJavaTools.Properties.GetBuildType()){
			PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_RATE_ETERNITY_WARRIOR_2_ANDROID"), string.Empty, string.Empty, null, yesButton, null, no, null);
		}else{
			PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_RATE_ETERNITY_WARRIOR_2"), string.Empty, string.Empty, null, yesButton, null, no, null);
		}
	}
	
	public void DoRate()
	{	
		PopupManager.Instance.Close();
		// Only this build type grants 5 currency through GWalletHelper before the rating URL
		// opens.
		if(AJavaTools.Properties.GetBuildType() == "google")
		{
			GWalletHelper.AddCurrency(5, "CREDIT_IN_GAME_AWARD" , " Incentivized Rate Me" );
		}
		Application.OpenURL(LocalizationHelper.getRateGameURL);
	}
	
	public void OnSelectNo()
	{
		PopupManager.Instance.Close();
	}
	
	public void TitleCancel(){
		DragonPopupController.Instance.Close();
	}
	
	IEnumerator StartTitleAni() {
		_titlePanel.BringIn();
		yield return new WaitForSeconds(_titleSetpTime);
	}
	
	IEnumerator StartRankAni() {
		_rankPanel.BringIn();
		yield return new WaitForSeconds(_rankStepTime);
	}
	
	IEnumerator StartRankTextAni() {
		_rankText.Text = _rank;
		_rankTextPanel.BringIn();
		yield return new WaitForSeconds(_rankTextAniTime);
	}
	
	IEnumerator StartBonusAppearAni() {
		_bonusPanel.BringIn();
		yield return new WaitForSeconds(_bonusAppearTime);
	}
	
	/// <summary>
	/// Plays the bonus graphic for the tower type, waits, then sets the reward. The rank table
	/// gives the base amount, with 0 for any unknown rank. Arena towers replace it with the
	/// BossRushManager reward for the stage, and other non-dragon towers scale it in hard mode and
	/// add soft currency. Dragon towers award dragon points instead.
	/// </summary>
	IEnumerator StartBonusOpenAni() {
		string towerId = GameManager.Instance.SelectedTowerId;
		bool isDragon = false;
		bool isArena = false;
		if("dungeon_04" == towerId || "dungeon_04_h" == towerId){
			isDragon = true;
		} else if("dungeon_05" == towerId || "dungeon_05_h" == towerId){
			isArena = true;
		}
		if(!isDragon) {
			_dragonPointAni.Hide(true);
			if(isArena){
				_boxAni.Hide(true);
				_arenaBonus.Hide(false);
			} else {
			_boxAni.Hide(false);
			_boxAni.PlayAnim(0);
			}
		} else {
			_boxAni.Hide(true);
			_dragonPointAni.Hide(false);
			_dragonPointAni.PlayAnim(0);
		}
		_boxFlash.Play();
		yield return new WaitForSeconds(_bonusOpenAniTime);
		
		switch(_rank) {
		case "D":
			_bonusMoneyCount = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_D;
			break;
		case "C":
			_bonusMoneyCount = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_C;
			break;
		case "B":
			_bonusMoneyCount = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_B;
			break;
		case "A":
			_bonusMoneyCount = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_A;
			break;
		case "S":
			_bonusMoneyCount = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_S; 
			break;
		default:
			_bonusMoneyCount = 0;
			break;
		}
		
		_newTitle = false;
		
		if(!isDragon) {
			
			if(isArena){
				bool isHc = false;
				int index = BossRushManager.Instance.getIndex(GameManager.Instance.SelectedStageId);
				_bonusMoneyCount = BossRushManager.Instance.getReward(out isHc , index);
				
				PromotionData pd = PromotionManager.Instance.getPromotionData("Multiple_boss_rush_reward");
				
				// The promotion scale is applied before the hard-mode factor, so in hard mode the
				// two compound.
				if(GameManager.Instance.IsArenaPromotion) {
					_bonusMoneyCount = pd.scaleInt(_bonusMoneyCount);
				}
				
				if(isHc){
					_bonusHcIcon.Hide(false);
					
					if(GameManager.Instance.IsHardMode)
						_bonusMoneyCount = (int)(_bonusMoneyCount*GameManager.Instance.LateGameConst.HARD_MODE_HC_TIMES);
					
					_moneyCount.Text = _bonusMoneyCount.ToString();
					PopupManager.Instance.ShowHcScPopup(_bonusMoneyCount, 0, _boxAni.transform.position);
					// Hard currency is credited only through GWalletHelper, while the
					// soft-currency branch adds straight to the profile.
					GWalletHelper.AddCurrency(_bonusMoneyCount, "CREDIT_IN_GAME_AWARD", "Boss Rush Bonus");
					
					PluginManager.Instance.trackGainHc("HC_GAME", _bonusMoneyCount);
					
				} else {
					_bonusScIcon.Hide(false);
					
					if(GameManager.Instance.IsHardMode)
						_bonusMoneyCount = (int)(_bonusMoneyCount*GameManager.Instance.LateGameConst.HARD_MODE_BOSS_RUSH_SC_TIMES);
					
						_moneyCount.Text = _bonusMoneyCount.ToString();
					PopupManager.Instance.ShowHcScPopup(0, _bonusMoneyCount, _boxAni.transform.position);
			       	GameManager.Instance.PlayerProfile.AddSoftCurrency(_bonusMoneyCount, false);
					
					PluginManager.Instance.trackGainSc("boss_rush", _bonusMoneyCount);
				}
			} else {
				// Example: with a rank amount of 50 and a factor of 1.5, (int)(50 * 1.5) gives 75,
				// which is shown after the localized bonus label and credited as soft currency.
				if(GameManager.Instance.IsHardMode)
						_bonusMoneyCount = (int)(_bonusMoneyCount*GameManager.Instance.LateGameConst.HARD_MODE_REWARD_TIMES);
				_moneyCount.Text = LanguageTextManager.GetString("IDS_BONUS") + _bonusMoneyCount.ToString();
				PopupManager.Instance.ShowHcScPopup(0, _bonusMoneyCount, _boxAni.transform.position);
	        	GameManager.Instance.PlayerProfile.AddSoftCurrency(_bonusMoneyCount, false);
			}
		} else {
			string levelId = GameManager.Instance.SelectedStageId;
			int dragonPointAwarded = GameManager.Instance.GetDragonPointAward(levelId, _rank, false);
			
			if(GameManager.Instance.IsHardMode)
					dragonPointAwarded = (int)(dragonPointAwarded*GameManager.Instance.LateGameConst.HARD_MODE_REWAN_TIMES);
			
			_moneyCount.Text = LanguageTextManager.GetString("IDS_DRAGON_POINT_SUMMARY") + " " + dragonPointAwarded.ToString();
			
			// The unlock check runs before DragonPoint is increased, with the award passed in
			// separately.
			if(GameManager.Instance.IsNewTitleUnlocked(dragonPointAwarded)) {
				_newTitle = true;
			}


			GameManager.Instance.PlayerProfile.DragonPoint += dragonPointAwarded;
			CombatController.Instance.ReportDragonPointLeaderboard();
		}
	}
	
	IEnumerator StartLootTitleAni() {
		// No loot is shown in multiplayer. When VALMELOR is in use its mode decides; otherwise
		// NetworkManager decides.
		if(VALMELORNetworkManager.UsingVALMELOR) {
			if(VALMELORNetworkManager.Instance.IsMultiplayerMode) {
				yield break;
			} else {
				yield return new WaitForSeconds(_lootTitleAniTime);
			}
		} else {
			if((NetworkManager.Instance.IsMultiplayerEnabled)) {
				yield break;
			} else {
				yield return new WaitForSeconds(_lootTitleAniTime);
			}
		}
	}
	
	/// <summary>
	/// Opens the combat bag, waits, then raises the inventory alert; in multiplayer the whole step
	/// is skipped, by the same test as StartLootTitleAni.
	/// </summary>
	IEnumerator StartLootAppearAni() {
		if(VALMELORNetworkManager.UsingVALMELOR) {
			if(VALMELORNetworkManager.Instance.IsMultiplayerMode) {
				yield break;
			} else {
				CombatController.Instance.ShowCombatBag();
				yield return new WaitForSeconds(_lootAppearAniTime);
				CombatController.Instance.AlertAddItemToInventory();
			}
		} else {
			if((NetworkManager.Instance.IsMultiplayerEnabled)) {
				yield break;
			} else {
				CombatController.Instance.ShowCombatBag();
				yield return new WaitForSeconds(_lootAppearAniTime);
				CombatController.Instance.AlertAddItemToInventory();
			}
		}
	}
	
	IEnumerator StartBoxAni() {
		_boxAni.PlayAnim(0);
		while(_boxAni.IsAnimating()) yield return null;
		switch(_rank) {
		case "D":
			_bonusMoneyCount = 15;
			break;
		case "C":
			_bonusMoneyCount = 25;
			break;
		case "B":
			_bonusMoneyCount = 50;
			break;
		case "A":
			_bonusMoneyCount = 70;
			break;
		case "S":
			_bonusMoneyCount = 100; 
			break;
		}
		_boxAni.Hide(true);
		
		_moneyCount.Text = _bonusMoneyCount.ToString();
		PopupManager.Instance.ShowHcScPopup(0, _bonusMoneyCount, _boxAni.transform.position);
        GameManager.Instance.PlayerProfile.AddSoftCurrency(_bonusMoneyCount);
		CombatController.Instance.AlertAddItemToInventory();
	}
	
	/// <summary>
	/// Visibility and interactivity follow one rule: the middle button follows enable alone, while
	/// left and right also need their configs from SetupVictory. The new-item alert shows only when
	/// enabling with _hasNewItem. The skill alert is always hidden here, so StartSummaryAni shows
	/// it again afterwards when needed.
	/// </summary>
	private void EnableButtons(bool enable) {
		_leftButton.Hide(!(enable && _showLeftButton));
		_middleButton.Hide(!enable);
		_rightButton.Hide(!(enable && _showRightButton));
		_leftButton.controlIsEnabled = enable && _showLeftButton;
		_middleButton.controlIsEnabled = enable;
		_rightButton.controlIsEnabled = enable && _showRightButton;
		
		if(null != _newItemAlertIcon) {
			if(enable) {
			    _newItemAlertIcon.Hide(!_hasNewItem);
			} else {
				_newItemAlertIcon.Hide(true);
			}
		}
		
		_skillAlertIcon.Hide(true);
	}
}
