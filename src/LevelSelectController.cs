/*
 * Drives the level select screen for the chosen tower. Setup reads
 * GameManager.Instance.SelectedTowerId and builds one of three layouts: numbered levels, the
 * "dungeon_04" dragon levels, or the "dungeon_05" boss rush. It then fills the recommended weapon
 * or armor panel, the two potion panels and the directional ButtonLink graph. Level buttons carry
 * a level id or an index in Data; a tap stores the selected stage, may warn about inventory space
 * or offer a recommended weapon, then enters combat or starts a multiplayer session. Toggling
 * difficulty rebuilds the layout and plays a fade chain, and _blockButton makes several handlers
 * return early until that chain ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;


/// <summary>
/// Tower level select controller.
/// This handles showing the Tower and level names, as well as the dungeon, dragon and boss rush levels.
/// </summary>
public class LevelSelectController : MonoBehaviour 
{
	/// <summary>
	/// Store ids looked up once by SetupPotionHp and SetupPotionRage; the resulting StoreData is
	/// cached in _hpPotionStoreData and _ragePotionStoreData.
	/// </summary>
	private const string _hpPotionStoreId = "potion_hp";
	private const string _ragePotionStoreId = "potion_rage";

	public SpriteText _towerName;
	public UIButton _backButton;
	public UIPanel _panel;
	public Transform _recommondWeapon;
	public Transform _recommondHp;
	public Transform _recommondRage;
	public Transform _hpAnchor;
	public Transform _rageAnchor;
	public Transform _hpAnchorBossRush;
	public Transform _rageAnchorBossRush;
	public UIButton[] _levelSelectButtons;
	public SpriteBase[] _levelFinishedIcon;
	public SpriteText[] _levelRankText;
	public SpriteText[] _dungeonTexts;
	// onslaught
	public UIButton[] _dragonLevelSelectButtons;
	public SpriteBase[] _dragonLevelFinishedIcons;
	public SpriteText[] _dragonLevelRankText;
	public SpriteText[] _dragonLevelRecommendLevels;

	// bossrush
	public BossRushSelectButtonController[] _bossRushButtonControllers;
	public SpriteText _bossRushDesText;
	public SpriteBase[] _bossRushLines;

	public SpriteBase[] _notBossRushLines;
	public SpriteText _dragonLevelDescText;
	public SpriteBase[] _dragonLevelBG;
	
	/// <summary>
	/// Discount display for the recommended weapon price, built in Awake around _weaponPrice. It is
	/// registered with the "Recommended_weapon_discount" promotion in SetupRecommondWeaponOrArmor
	/// and unregistered in GoToCombat and BackToTowerSelect.
	/// </summary>
	private PromotionUI _promontionUI;
	public SpriteBase _saleOffBg;
	public SpriteBase _saleOffFlash;
	public SpriteText _saleOffText;

	public SpriteBase _bonusBg;
	public SpriteText _bonusOff;
	public SpriteText _bounsNumber;

	public UIButton _changeMode;
	public UIButton _changeModeEasy;
	public SpriteText _changeModeText;
	public SpriteText _modeText;
	public SpriteText _hardXPText;
	public SpriteText _hardCoinText;
	public SpriteText _hardRewanText;
	public SpriteText _hardHCText;

	/// <summary>
	/// Cached scene instance. OnDestroy clears it, so the next Instance access searches the scene
	/// again instead of returning a destroyed component.
	/// </summary>
	private static LevelSelectController _instance = null;  
	public static LevelSelectController Instance  
	{  
		get {  		
			// A destroyed Unity object still compares equal to null through the engine's
			// overloaded operators. Either test sends a stale reference back to FindObjectOfType,
			// which returns null when no LevelSelectController exists in the scene.
			if (_instance == null || !_instance)
			{  
				_instance = GameObject.FindObjectOfType(typeof(LevelSelectController)) as LevelSelectController; 
			}  
			return _instance;  
		}  
	} 
	
	void OnDestroy() {
		_instance = null;
	}	

	public UIMove _uiMove;
	public UIMove _uiTextMove;
	public HandControl handCtrl;
	/// <summary>
	/// Boss rush reward bonus display, built in Awake. setupBossRush adds it to the
	/// "Multiple_boss_rush_reward" promotion, and every navigation handler removes it again so the
	/// promotion does not keep updating a screen that has been left.
	/// </summary>
	PromotionUI _bossRushPromotion ;

	// recommend weapon
	public SpriteText _recommendWeaponTitle;
	public SpriteText _weaponScore;
	public SpriteText _weaponPrice;
	public SpriteText _weaponForgeDesc;
	public UIButton _buyAndEquipButton;
	public UIButton _detailButton;
	public SpriteBase[] _weaponBg;
	public Transform _weaponIconAnchor;
	public PackedSprite _attIcon;
	public PackedSprite _defIcon;
	public SpriteText _maxValue;

	// hp potion
	public Transform _hpPotionIconAnchor;
	public SpriteText _hpPotionOwnText;
	public UIButton _hpBuyButton;
	public SpriteText _hpBuyText;
	public SpriteText _hpPrice;

	// rage potion
	public Transform _ragePotionIconAnchor;
	public SpriteText _ragePotionOwnText;
	public UIButton _rageBuyButton;
	public SpriteText _rageBuyText;
	public SpriteText _ragePrice;

	public SpriteText _selectText;
	public ParticleSystem _flashEffect;
	public UIButton _storeButton;
	public UIButton _skillButton;

	private StoreData _weaponStoreData;
	private StoreData _hpPotionStoreData;
	private StoreData _ragePotionStoreData;
	/// <summary>
	/// Set by changeDiffMode while the mode switch animation runs and cleared by onFinshMove when
	/// the last move of the chain finishes. While it is true, tap, back, store, skill and mode
	/// handlers return without acting.
	/// </summary>
	private bool _blockButton;

	public bool BlockButton
	{
		get
		{
			return _blockButton;
		}
	}

	/// <summary>
	/// Toggles every boss rush widget together. The two line arrays are set to opposite states:
	/// hide=false shows _bossRushLines and hides _notBossRushLines, and hide=true does the reverse.
	/// </summary>
	public void HideBossRushLevelItems(bool hide)
	{
		foreach(BossRushSelectButtonController btn in _bossRushButtonControllers)
		{
			btn.hide(hide);
		}
		foreach(SpriteBase line in _bossRushLines)
		{
			line.Hide(hide);
		}
		foreach(SpriteBase line in _notBossRushLines)
		{
			line.Hide(!hide);
		}
		_bonusBg.Hide(hide);
		_bonusOff.Hide(hide);
		_bounsNumber.Hide(hide);
		_bossRushDesText.Hide(hide);
	}

	/// <summary>
	/// Hiding a button also clears controlIsEnabled, so a hidden level button cannot receive taps.
	/// SetupNormalLevel later shows and enables only the slots that hold real levels.
	/// </summary>
	public void HideNormalLevelItems(bool hide)
	{
		foreach(UIButton btn in _levelSelectButtons)
		{
			btn.Hide(hide);
			btn.controlIsEnabled = !hide;
		}
		foreach(SpriteBase icon in _levelFinishedIcon)
		{
			icon.Hide(hide);
		}
		foreach(SpriteText text in _levelRankText)
		{
			text.Hide(hide);
		}
		foreach(SpriteText text in _dungeonTexts)
		{
			text.Hide(hide);
		}
	}

	/// <summary>
	/// Same pattern as HideNormalLevelItems for the dragon layout; it also covers the description
	/// text, backgrounds and recommended level labels, which have no counterpart in the normal
	/// layout.
	/// </summary>
	public void HideDragonLevelItems(bool hide)
	{
		foreach(UIButton btn in _dragonLevelSelectButtons)
		{
			btn.Hide(hide);
			btn.controlIsEnabled = !hide;
		}
		foreach(SpriteBase icon in _dragonLevelFinishedIcons)
		{
			icon.Hide(hide);
		}
		foreach(SpriteText text in _dragonLevelRankText)
		{
			text.Hide(hide);
		}
		_dragonLevelDescText.Hide(hide);
		foreach(SpriteBase bg in _dragonLevelBG)
		{
			bg.Hide(hide);
		}
		foreach(SpriteText text in _dragonLevelRecommendLevels)
		{
			text.Hide(hide);
		}
	}

	/// <summary>
	/// Builds both PromotionUI objects, points both mode buttons at changeDiffMode and fills the
	/// hard mode multiplier texts. Each multiplier text shows the LateGameConst factor times 100,
	/// truncated to an int, so a factor of 1.5 would print as 150.
	/// </summary>
	void Awake(){
		_promontionUI = new PromotionUI(0,0,false,_weaponPrice);
		_promontionUI._offText = _saleOffText;
        _promontionUI.addFlag(_saleOffBg);
        _promontionUI.addFlag(_saleOffFlash);
		// This PromotionUI writes its value into _bounsNumber, and the flag and text added below
		// are hidden or shown along with it.
		_bossRushPromotion = new PromotionUI(0,0);
		
		_bossRushPromotion._additionalOffText =  string.Empty;
		_bossRushPromotion._offText = _bounsNumber;
		_bossRushPromotion.addFlag(_bonusBg);
		_bossRushPromotion.addText(_bonusOff);
		_changeMode.scriptWithMethodToInvoke = this;
		_changeMode.methodToInvoke = "changeDiffMode";
		_changeModeEasy.scriptWithMethodToInvoke  = this;
		_changeModeEasy.methodToInvoke = "changeDiffMode";
		_modeText.Text = GameManager.Instance.IsHardMode?
							 LanguageTextManager.GetString("IDS_LEVEL_SELECT_HARD_MODE_NAME"):
							 LanguageTextManager.GetString("IDS_LEVEL_SELECT_NORMAL_MODE_NAME");
		_hardXPText.Text = string.Format(LanguageTextManager.GetString("IDS_LEVEL_SELECT_MULTIPLE_EXP"),
						(int)(GameManager.Instance.LateGameConst.HARD_MODE_XP_TIMES*100));
		_hardRewanText.Text = string.Format(LanguageTextManager.GetString("IDS_LEVEL_SELECT_MULTIPLE_RENOWN"),
						(int)(GameManager.Instance.LateGameConst.HARD_MODE_REWAN_TIMES*100));
		_hardHCText.Text = string.Format(LanguageTextManager.GetString("IDS_LEVEL_SELECT_MULTIPLE_GEMS_ANDROID"),
						(int)(GameManager.Instance.LateGameConst.HARD_MODE_HC_TIMES*100));
	
		// All four multiplier texts start hidden. Setup and changeDiffMode reveal the ones that
		// fit the current tower and mode.
		_hardXPText.Hide(true);
		_hardRewanText.Hide(true);
		_hardCoinText.Hide(true);
		_hardHCText.Hide(true);

		// Both UIMove components report to onFinshMove, which chains the mode switch animation and
		// clears _blockButton at its end.
		_uiMove.FinishCallBack = new UIMove.OnFinishAnim(onFinshMove);
		_uiTextMove.FinishCallBack = new UIMove.OnFinishAnim(onFinshMove);
	}
	/// <summary>
	/// Chain started by changeDiffMode: when _uiMove's FADE_OUT finishes, FADE_IN plays; when
	/// FADE_IN finishes, _uiTextMove plays UP. Any other finished move, including the text move,
	/// falls to the last branch and releases _blockButton. The comparison is against _uiMove's own
	/// move types, so a finished text move never matches the first two branches.
	/// </summary>
	public void onFinshMove(UIMoveType move){
		if(move == _uiMove.getMoveType((int)MOVE_TYPE.FADE_OUT)){
			_uiMove.play((int)MOVE_TYPE.FADE_IN);
		}else if(move == _uiMove.getMoveType((int)MOVE_TYPE.FADE_IN)){
			 _uiTextMove.play((int)MOVE_TEXT.UP,false,false);
		}else{
			_blockButton = false;
		}
	}
	
	/// <summary>
	/// Input delegates are attached once here. Setup can run many times without adding delegates a
	/// second time.
	/// </summary>
	void Start()
	{
		_blockButton = false;
		InitButtons();
		_bossRushDesText.Text = LanguageTextManager.GetString("IDS_NAME_BOSS_RUSH_DESCRIPTION");
		_bonusOff.Text = LanguageTextManager.GetString("IDS_REWARD_BOSS_RUSH");
	}
	
	/// <summary>
	/// Links the directional ButtonLink neighbours for the current layout and sets the default
	/// focused button on handCtrl. The fixed indices assume enough buttons: index 9 of
	/// _levelSelectButtons, index 4 of _dragonLevelSelectButtons and index 2 of
	/// _bossRushButtonControllers.
	/// </summary>
	void SetupBtnLink()
	{
		string towerId = GameManager.Instance.SelectedTowerId;
		if(towerId != "dungeon_04")
		{
			if(towerId != "dungeon_05")
			{
				// Normal layout: focus starts on the first level. The weapon button goes up to
				// level slot 5 and the HP button up to slot 9. HP and rage buy buttons link to
				// each other vertically, and both lead left to the weapon button.
				handCtrl.DefaultBtn = _levelSelectButtons[0].GetComponent<ButtonLink>();
				
				
				_buyAndEquipButton.GetComponent<ButtonLink>()._up = _levelSelectButtons[5].GetComponent<ButtonLink>();
				_hpBuyButton.GetComponent<ButtonLink>()._up = _levelSelectButtons[9].GetComponent<ButtonLink>();
				_hpBuyButton.GetComponent<ButtonLink>()._down = _rageBuyButton.GetComponent<ButtonLink>();
				_hpBuyButton.GetComponent<ButtonLink>()._left = _buyAndEquipButton.GetComponent<ButtonLink>();
				_rageBuyButton.GetComponent<ButtonLink>()._up = _hpBuyButton.GetComponent<ButtonLink>();
				_rageBuyButton.GetComponent<ButtonLink>()._left = _buyAndEquipButton.GetComponent<ButtonLink>();
				
				_skillButton.GetComponent<ButtonLink>()._right = _levelSelectButtons[0].GetComponent<ButtonLink>();
				_storeButton.GetComponent<ButtonLink>()._right = _levelSelectButtons[5].GetComponent<ButtonLink>();
			}
			else
			{
				// Boss rush layout: the weapon panel is not set up for this tower, so the potion
				// buttons link to the boss rush buttons, to each other horizontally and to the
				// back button.
				handCtrl.DefaultBtn = _bossRushButtonControllers[0].Button.GetComponent<ButtonLink>();
				
				_hpBuyButton.GetComponent<ButtonLink>()._up = _bossRushButtonControllers[0].Button.GetComponent<ButtonLink>();
				_hpBuyButton.GetComponent<ButtonLink>()._left = _backButton.GetComponent<ButtonLink>();
				_hpBuyButton.GetComponent<ButtonLink>()._right = _rageBuyButton.GetComponent<ButtonLink>();
				_rageBuyButton.GetComponent<ButtonLink>()._up = _bossRushButtonControllers[2].Button.GetComponent<ButtonLink>();
				_rageBuyButton.GetComponent<ButtonLink>()._left = _hpBuyButton.GetComponent<ButtonLink>();
				
				_skillButton.GetComponent<ButtonLink>()._right = _bossRushButtonControllers[0].Button.GetComponent<ButtonLink>();
				_storeButton.GetComponent<ButtonLink>()._right = _bossRushButtonControllers[0].Button.GetComponent<ButtonLink>();
			}
		}
		else
		{
			// Dragon layout: the same shape as the normal layout, using dragon slots 0 and 4 as
			// the upward targets.
			handCtrl.DefaultBtn = _dragonLevelSelectButtons[0].GetComponent<ButtonLink>();
			
			_buyAndEquipButton.GetComponent<ButtonLink>()._up = _dragonLevelSelectButtons[0].GetComponent<ButtonLink>();
			_hpBuyButton.GetComponent<ButtonLink>()._up = _dragonLevelSelectButtons[4].GetComponent<ButtonLink>();
			_hpBuyButton.GetComponent<ButtonLink>()._down = _rageBuyButton.GetComponent<ButtonLink>();
			_hpBuyButton.GetComponent<ButtonLink>()._left = _buyAndEquipButton.GetComponent<ButtonLink>();
			_rageBuyButton.GetComponent<ButtonLink>()._up = _hpBuyButton.GetComponent<ButtonLink>();
			_rageBuyButton.GetComponent<ButtonLink>()._left = _buyAndEquipButton.GetComponent<ButtonLink>();
			
			_skillButton.GetComponent<ButtonLink>()._right = _dragonLevelSelectButtons[0].GetComponent<ButtonLink>();
			_storeButton.GetComponent<ButtonLink>()._right = _dragonLevelSelectButtons[0].GetComponent<ButtonLink>();
		}
		
		// Back leads right to the weapon button everywhere except the boss rush, where the HP buy
		// button is the nearest control.
		if(towerId != "dungeon_05")
		{
			_backButton.GetComponent<ButtonLink>()._right = _buyAndEquipButton.GetComponent<ButtonLink>();
		}
		else
		{
			_backButton.GetComponent<ButtonLink>()._right = _hpBuyButton.GetComponent<ButtonLink>();
		}
	}
	/// <summary>
	/// Level and dragon buttons share one tap handler, because their Data holds a level id string.
	/// Boss rush buttons get their own handler, because their Data holds an int index.
	/// </summary>
	void InitButtons()
	{
		foreach(UIButton btn in _levelSelectButtons)
		{
			btn.AddInputDelegate(OnLevelSelectButtonInput);
		}
		
		foreach(UIButton btn in _dragonLevelSelectButtons)
		{
			btn.AddInputDelegate(OnLevelSelectButtonInput);
		}
		
		foreach(BossRushSelectButtonController btn in _bossRushButtonControllers)
		{
			btn.Button.AddInputDelegate(OnBossRushSelectButtonInput);
		}
		
		_backButton.scriptWithMethodToInvoke = this;
		_backButton.methodToInvoke = "BackToTowerSelect";
		
		_storeButton.scriptWithMethodToInvoke = this;
		_storeButton.methodToInvoke = "GoToStore";	
		_storeButton.Text = LanguageTextManager.GetString("IDS_BUTTON_SHOP");

		_skillButton.scriptWithMethodToInvoke = this;
		_skillButton.methodToInvoke = "GoToSkill";
		_skillButton.Text = LanguageTextManager.GetString("IDS_SKILL");
	}
	/// <summary>
	/// Flips GameManager.Instance.IsHardMode, refreshes the mode labels and multiplier texts,
	/// rebuilds the layout of the current tower, then starts the FADE_OUT animation. _blockButton
	/// is set first so repeated taps are ignored until onFinshMove clears it.
	/// </summary>
	private void changeDiffMode(){
		if(_blockButton)return;
		_blockButton = true;
		
		// The coin multiplier text defaults to HARD_MODE_REWARD_TIMES. The boss rush branch below
		// overwrites it with HARD_MODE_BOSS_RUSH_SC_TIMES.
		_hardCoinText.Text = string.Format(LanguageTextManager.GetString("IDS_LEVEL_SELECT_MULTIPLE_COINS"),
						(int)(GameManager.Instance.LateGameConst.HARD_MODE_REWARD_TIMES*100));
		GameManager.Instance.IsHardMode = !GameManager.Instance.IsHardMode;
		
		_changeModeText.Text = LanguageTextManager.GetString(GameManager.Instance.IsHardMode?
								"IDS_LEVEL_SELECT_SWITCH_MODE_NORMAL":
								"IDS_LEVEL_SELECT_SWITCH_MODE");
		// Only one of the two mode buttons is visible at a time: _changeMode in normal mode and
		// _changeModeEasy in hard mode.
		_changeMode.Hide(GameManager.Instance.IsHardMode);
		_changeModeEasy.Hide(!GameManager.Instance.IsHardMode);
		
		_modeText.Text = GameManager.Instance.IsHardMode?
							 LanguageTextManager.GetString("IDS_LEVEL_SELECT_HARD_MODE_NAME"):
							 LanguageTextManager.GetString("IDS_LEVEL_SELECT_NORMAL_MODE_NAME");
		string towerId = GameManager.Instance.SelectedTowerId;
		if(GameManager.Instance.IsHardMode){
			_hardXPText.Hide(false);
			_hardCoinText.Hide(false);
		}else{
			_hardXPText.Hide(true);
			_hardRewanText.Hide(true);
			_hardCoinText.Hide(true);
			_hardHCText.Hide(true);
		}
		// The layout is rebuilt because the hard flag changes recommended levels and rewards. Boss
		// rush also shows the gem multiplier and dragon levels show the renown multiplier, each
		// only in hard mode.
		if(towerId != "dungeon_04")
		{
			if(towerId != "dungeon_05")
			{
				SetupNormalLevel();
			}
			else
			{
				_hardCoinText.Text = string.Format(LanguageTextManager.GetString("IDS_LEVEL_SELECT_MULTIPLE_COINS"),
						(int)(GameManager.Instance.LateGameConst.HARD_MODE_BOSS_RUSH_SC_TIMES*100));
				setupBossRush();
				if(GameManager.Instance.IsHardMode){
					_hardHCText.Hide(false);
				}
			}
		}
		else
		{
			SetupDragonLevel();
			if(GameManager.Instance.IsHardMode){
				_hardRewanText.Hide(false);
			}
		}
		// The text move is reset before the fade starts, so its UP move at the end of the chain
		// plays from its starting pose.
		_uiTextMove.reset();
		_uiMove.play((int)MOVE_TYPE.FADE_OUT);
		SoundManager.Instance.PlaySoundEffect("chain_move");
	}
	
	
	/// <summary>
	/// Every navigation away from this screen detaches _bossRushPromotion from its promotion before
	/// leaving.
	/// </summary>
	public void GoToInventory()
	{
		if(_blockButton)return;
		PromotionData promoteData = PromotionManager.Instance.getPromotionData("Multiple_boss_rush_reward");
		promoteData.removeUI(_bossRushPromotion);
		PopupManager.Instance.Close();
		HomeUIController.Instance.DoGoToInventory();
	}
	
	/// <summary>
	/// Clears HomeUIController's stage, tower and recommend flags before opening the store.
	/// GoToCombat also uses this method as the shop button of the recommend popup.
	/// </summary>
	public void GoToStore()
	{
		if(_blockButton)return;
		
		HomeUIController.Instance.isShowingStageSelect = false;
		HomeUIController.Instance.isShowingTowerSelect = false;
		HomeUIController.Instance.isSowingLevelRecommendWeapon = false;
		AAds.Custom.Hide("goVip");
		PromotionData promoteData = PromotionManager.Instance.getPromotionData("Multiple_boss_rush_reward");
		promoteData.removeUI(_bossRushPromotion);
		PopupManager.Instance.Close();
		HomeUIController.Instance.DoGoToStore();
	}
	
	public void GoToSkill()
	{
		if(_blockButton)return;
		AAds.Custom.Hide("goVip");
		PromotionData promoteData = PromotionManager.Instance.getPromotionData("Multiple_boss_rush_reward");
		promoteData.removeUI(_bossRushPromotion);
		HomeUIController.Instance.GoToSkillUpgrade();
	}
	/// <summary>
	/// Fills each boss rush button from BossRushManager by its position in
	/// _bossRushButtonControllers. Choosing a state: a ranked entry, or one with fewer remaining
	/// runs than its maximum, becomes FINISH when runs remain and the level is unlocked, otherwise
	/// DISABLE. An unranked entry with all runs left becomes CURRENT if unlocked, otherwise LOCK.
	/// </summary>
	public void setupBossRush(){
		HideBossRushLevelItems(false);
		HideNormalLevelItems(true);
		HideDragonLevelItems(true);
		PromotionData promoteData = PromotionManager.Instance.getPromotionData("Multiple_boss_rush_reward");
        promoteData.addUI(_bossRushPromotion);
	  
		// The flash effect is stopped first and replayed only at a CURRENT entry. If several
		// entries are CURRENT, the last one wins.
		int index = 0;
		_selectText.Text = string.Empty;
        _flashEffect.Stop();
		_towerName.Text = GameManager.Instance.GetTowerName(GameManager.Instance.SelectedTowerId);
        foreach (BossRushSelectButtonController obj in _bossRushButtonControllers)
        {
            obj.Index = index;
			// In hard mode, setRecommendLevel gets 0 instead of the manager's recommended level.
			if(GameManager.Instance.IsHardMode){
				obj.setRecommendLevel(0);
			}else{
				obj.setRecommendLevel(BossRushManager.Instance.getRecommendLevel(index));
			}
            int count = BossRushManager.Instance.getFinishCount(index);
            string rank = GameManager.Instance.PlayerProfile.GetLevelRank(BossRushManager.Instance.getLevelId(index));
            // Example: with a maximum of 3 runs, 3 remaining and no rank, this test is false, so
            // an unlocked entry becomes CURRENT. With 0 remaining and a rank it becomes DISABLE.
            if (rank != string.Empty || BossRushManager.Instance.getRemainTimes(index) < BossRushManager.Instance.getMaxFinishTimes(index)) {
                if (BossRushManager.Instance.getRemainTimes(index) > 0 && GameManager.Instance.PlayerProfile.LevelUnlocked.ContainsKey(BossRushManager.Instance.getLevelId(index))) {
                    obj.setState(BossRushButtonState.E_BRBS_FINISH);
                } else {
                    obj.setState(BossRushButtonState.E_BRBS_DISABLE);
                }
                obj.setRank(rank);
            } else if (GameManager.Instance.PlayerProfile.IsLevelUnLocked(BossRushManager.Instance.getLevelId(index))){
                obj.setState(BossRushButtonState.E_BRBS_CURRENT);
                _flashEffect.transform.position = obj.getFlashEffectPosition();
                _flashEffect.Play();
            } else {
                obj.setState(BossRushButtonState.E_BRBS_LOCK);
            }
            // The displayed number is the maximum runs minus getFinishCount. For example, 3 - 1
            // finished = 2.
            obj.setNumber(BossRushManager.Instance.getMaxFinishTimes(index) - count);
			bool isHC = false;
			// getReward reports through isHC whether the reward is gems. In hard mode, gem rewards
			// are scaled by HARD_MODE_HC_TIMES and other rewards by HARD_MODE_BOSS_RUSH_SC_TIMES,
			// truncated to int; for example, 100 × 1.5 would give 150.
			int reward = BossRushManager.Instance.getReward(out isHC,index);
			if(GameManager.Instance.IsHardMode){
				if(isHC){
					reward = (int)(reward*GameManager.Instance.LateGameConst.HARD_MODE_HC_TIMES);
				}else{
					reward = (int)(reward*GameManager.Instance.LateGameConst.HARD_MODE_BOSS_RUSH_SC_TIMES);
				}
			}
            obj.setReward(reward,isHC);
            index++;
        }
	}
	/// <summary>
	/// Fills _levelSelectButtons from the tower's sorted level list. Slot i shows level i, and
	/// every slot past the list is hidden and disabled. All parallel arrays (_levelFinishedIcon,
	/// _levelRankText, _dungeonTexts) are indexed by the same i, so they need at least levels.Count
	/// entries.
	/// </summary>
	public void SetupNormalLevel()
	{
		HideNormalLevelItems(false);
		HideDragonLevelItems(true);
		HideBossRushLevelItems(true);
		IntentionManager.Instance.onEnterLevelRecommend();
		
		Transform flashEffectAnchor = null;
		
		string towerId = GameManager.Instance.SelectedTowerId;
		_towerName.Text = GameManager.Instance.GetTowerName(towerId);
		TowerData td = GameManager.Instance.GetTowerData(towerId);
		bool isDungeon = td._isDungeon;
		
		LevelManager lm = GameManager.Instance.LevelManager;
		Dictionary<string, int> unlockedLevel = GameManager.Instance.PlayerProfile.LevelUnlocked;
		List<LevelData> levels = lm.GetSortedLevelList(towerId);
		
		// Dungeon towers show the floor number in _dungeonTexts and leave the button label empty.
		// Other towers do the reverse. The loop below rewrites these values for every slot.
		if(isDungeon)
		{
			_selectText.Text = LanguageTextManager.GetString("IDS_SELECT_ONSLAUGHT");
			_levelSelectButtons[0].Text = string.Empty;
			_dungeonTexts[0].Text = levels[0]._floor_Id.ToString();
		}
		else
		{
			_selectText.Text = LanguageTextManager.GetString("IDS_SELECT_LEVEL");
			_levelSelectButtons[0].Text = levels[0]._floor_Id.ToString();
			_dungeonTexts[0].Text = string.Empty;
		}
		// _weaponStoreData starts from the first level's recommendation. Each unlocked level in
		// the loop replaces it, so it ends up as the recommendation of the last unlocked level.
		_weaponStoreData = StoreUIController.Instance.GetStoreData(levels[0].recommendWeaponStoreId);
		
		flashEffectAnchor = null;
	
		int i  = 0;
		for(; i < levels.Count; ++i)
		{
			_levelSelectButtons[i].Hide(false);
			// Only unlocked levels get their id in Data. Locked slots get null Data, which
			// OnLevelSelectButtonInput treats as not tappable.
			if(unlockedLevel.ContainsKey(levels[i]._levelId))
			{
				_levelSelectButtons[i].controlIsEnabled = true;
				_levelSelectButtons[i].Data = levels[i]._levelId;
				if(isDungeon)
				{
					_levelSelectButtons[i].Text = string.Empty;
					
					// A dungeon floor id of 10 is displayed as "0"; other floor ids are displayed
					// as they are.
					if(levels[i]._floor_Id == 10){
					_dungeonTexts[i].Text = "0";
					}else{
					_dungeonTexts[i].Text = levels[i]._floor_Id.ToString();
					}
				}
				else
				{
					_levelSelectButtons[i].Text = levels[i]._floor_Id.ToString();
					_dungeonTexts[i].Text = string.Empty;
				}
				_weaponStoreData = StoreUIController.Instance.GetStoreData(levels[i].recommendWeaponStoreId);
				// The flash anchor follows the last unlocked slot. It is cleared when that slot is
				// the final level of the tower, so no hint shows once every level is open.
				flashEffectAnchor = _levelSelectButtons[i].transform;
				if(i == levels.Count - 1)
				{
					flashEffectAnchor = null;
				}
			}
			else
			{
				_levelSelectButtons[i].controlIsEnabled = false;
				_levelSelectButtons[i].Text = string.Empty;
				_levelSelectButtons[i].Data = null;
				_dungeonTexts[i].Text = string.Empty;
			}
			// The finished icon shows only for levels with a non-empty rank, and the rank text is
			// copied as it is, even for locked slots.
			string rank = GameManager.Instance.PlayerProfile.GetLevelRank(levels[i]._levelId);
			if(string.Empty == rank)
			{
				_levelFinishedIcon[i].Hide(true);
			}
			else
			{
				_levelFinishedIcon[i].Hide(false);
			}
			_levelRankText[i].Text = rank;
		}
		// Slots beyond the tower's level count are hidden, disabled and emptied, so a tower with 7
		// levels leaves slots 7 and up blank.
		for(int j = levels.Count; j < _levelSelectButtons.Length; ++j)
		{
			_levelSelectButtons[j].Hide(true);
			_levelSelectButtons[j].controlIsEnabled = false;
			_levelSelectButtons[j].Data = null;
			_levelSelectButtons[j].Text = string.Empty;
			_levelFinishedIcon[j].Hide(true);
			_levelRankText[j].Text = string.Empty;
			_dungeonTexts[j].Text = string.Empty;
		}
		// Move the flash effect to the hinting level.
		if(null != flashEffectAnchor)
		{
			_flashEffect.transform.position = new Vector3(flashEffectAnchor.position.x, flashEffectAnchor.position.y, _flashEffect.transform.position.z);
			_flashEffect.Play();
		}
		else
		{
			_flashEffect.Stop();
		}
	}
	
	/// <summary>
	/// Dragon variant of SetupNormalLevel. It also stops at the button array length when the tower
	/// has more levels than dragon slots, and fills a recommended level label per slot; the label
	/// is empty in hard mode.
	/// </summary>
	public void SetupDragonLevel()
	{
		HideNormalLevelItems(true);
		HideDragonLevelItems(false);
		HideBossRushLevelItems(true);
		_dragonLevelDescText.Text = LanguageTextManager.GetString("IDS_DRAGON_LEVEL_INFO");
		Transform flashEffectAnchor = null;
		
		string towerId = GameManager.Instance.SelectedTowerId;
		_towerName.Text = GameManager.Instance.GetTowerName(towerId);
		LevelManager lm = GameManager.Instance.LevelManager;
		Dictionary<string, int> unlockedLevel = GameManager.Instance.PlayerProfile.LevelUnlocked;
		List<LevelData> levels = lm.GetSortedLevelList(towerId);
		// The same choice as in SetupNormalLevel: _weaponStoreData starts at level 0 and is
		// replaced by each unlocked level in the loop.
		_selectText.Text = string.Empty;
		_weaponStoreData = StoreUIController.Instance.GetStoreData(levels[0].recommendWeaponStoreId);
		flashEffectAnchor = null;
		int i = 0;
		for(; i < levels.Count; ++i)
		{
			if(i >= _dragonLevelSelectButtons.Length)
				break;
			
			_dragonLevelSelectButtons[i].Hide(false);
			if(GameManager.Instance.IsHardMode){
				_dragonLevelRecommendLevels[i].Text = string.Empty;
			}else{
				_dragonLevelRecommendLevels[i].Text = string.Format(LanguageTextManager.GetString("IDS_RECOMMENDED_LEVEL_IN_DUNGEON")
							,GameManager.Instance.getDragonRecommendLevel(levels[i]._levelId));
			}
			if(unlockedLevel.ContainsKey(levels[i]._levelId))
			{
				_dragonLevelSelectButtons[i].controlIsEnabled = true;
				_dragonLevelSelectButtons[i].Data = levels[i]._levelId;
				_dragonLevelSelectButtons[i].Text = levels[i]._floor_Id.ToString();
				_dungeonTexts[i].Text = string.Empty;
				_weaponStoreData = StoreUIController.Instance.GetStoreData(levels[i].recommendWeaponStoreId);
				flashEffectAnchor = _dragonLevelSelectButtons[i].transform;
				string rank = GameManager.Instance.PlayerProfile.GetLevelRank(levels[i]._levelId);
				// Unlike the normal layout, the flash is cleared only when the last level is both
				// unlocked and unranked. For example, if every level is unlocked and the last one
				// has a rank, the flash stays on the last button.
				if(i == levels.Count - 1 && rank == string.Empty)
				{
					flashEffectAnchor = null;
				}
			}
			else
			{
				_dragonLevelSelectButtons[i].controlIsEnabled = false;
				_dragonLevelSelectButtons[i].Text = string.Empty;
				_dragonLevelSelectButtons[i].Data = null;
			}
			string rank2 = GameManager.Instance.PlayerProfile.GetLevelRank(levels[i]._levelId);
			if(string.Empty == rank2)
			{
				_dragonLevelFinishedIcons[i].Hide(true);
			}
			else
			{
				_dragonLevelFinishedIcons[i].Hide(false);
			}
			_dragonLevelRankText[i].Text = rank2;
		}
		// Clears dragon slots past the level count. When levels.Count exceeds the slot count, this
		// loop does not run.
		for(int j = levels.Count; j < _dragonLevelSelectButtons.Length; ++j)
		{
			_dragonLevelSelectButtons[j].Hide(true);
			_dragonLevelSelectButtons[j].controlIsEnabled = false;
			_dragonLevelSelectButtons[j].Data = null;
			_dragonLevelSelectButtons[j].Text = string.Empty;
			_dragonLevelFinishedIcons[j].Hide(true);
			_dragonLevelRankText[j].Text = string.Empty;
		}
		// Move the flash effect to the hinting level.
		if(null != flashEffectAnchor)
		{
			_flashEffect.transform.position = new Vector3(flashEffectAnchor.position.x, flashEffectAnchor.position.y, _flashEffect.transform.position.z);
			_flashEffect.Play();
		}
		else
		{
			_flashEffect.Stop();
		}
	}

	private void closePopup(){
		PopupManager.Instance.Close();
	}
	/// <summary>
	/// Entry point that refreshes the whole screen. It sets the mode widgets, builds the layout for
	/// the selected tower, positions and fills the weapon and potion panels, and finally links
	/// buttons. SetupBtnLink runs last, after the layout has decided which buttons are visible.
	/// </summary>
	public void Setup()
	{
		if(null != GameManager.Instance)
		{
			_changeModeText.Text = LanguageTextManager.GetString(GameManager.Instance.IsHardMode?
							"IDS_LEVEL_SELECT_SWITCH_MODE_NORMAL":
							"IDS_LEVEL_SELECT_SWITCH_MODE");
			_changeMode.Hide(GameManager.Instance.IsHardMode);
			_changeModeEasy.Hide(!GameManager.Instance.IsHardMode);
			
			_hardCoinText.Text = string.Format(LanguageTextManager.GetString("IDS_LEVEL_SELECT_MULTIPLE_COINS"),
						(int)(GameManager.Instance.LateGameConst.HARD_MODE_REWARD_TIMES*100));

			// Hard mode is forced off and all of its widgets are hidden when it is not yet
			// unlocked or the game is in Multiplay mode.
			if(!LevelManager.isUnlockHardMode() 
				||GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay){
				GameManager.Instance.IsHardMode = false;
				_changeMode.Hide(true);
				_changeModeText.Hide(true);
				_hardXPText.Hide(true);
				_hardRewanText.Hide(true);
				_hardCoinText.Hide(true);
				_hardHCText.Hide(true);
				_modeText.Hide(true);
			}else{
				// ShowHardModePopup == 1 shows the unlock popup and moves the flag to 2, so the
				// popup appears only once. FixUnlockTower runs at the same time.
				if(GameManager.Instance.PlayerProfile.ShowHardModePopup==1){
					PopupManager.Instance.ShowGeneralPopup(
								LanguageTextManager.GetString("IDS_HARD_MODE_UNLOCK"),
								LanguageTextManager.GetString("IDS_BUTTON_OK"), this,"closePopup");
					GameManager.Instance.PlayerProfile.ShowHardModePopup=2;
					GameManager.Instance.PlayerProfile.FixUnlockTower();
				}
				
				_changeMode.Hide(GameManager.Instance.IsHardMode);
				_changeModeText.Hide(false);
				_modeText.Hide(false);
				_modeText.Text = GameManager.Instance.IsHardMode?
							(LanguageTextManager.GetString("IDS_LEVEL_SELECT_HARD_MODE_NAME")):
							LanguageTextManager.GetString("IDS_LEVEL_SELECT_NORMAL_MODE_NAME");
				_hardHCText.Hide(true);
				_hardRewanText.Hide(true);
				// _uiTextMove's transform is scaled to 1 or 0, so the multiplier text group is
				// visible only in hard mode. changeDiffMode then animates it through the UP move.
				if(GameManager.Instance.IsHardMode){
					_hardXPText.Hide(false);
					_hardCoinText.Hide(false);
					_uiTextMove.getTrans().localScale = new Vector3(1,1,1);
				}else{
					_hardXPText.Hide(true);
					_hardCoinText.Hide(true);
					_uiTextMove.getTrans().localScale = new Vector3(0,0,0);
				}
			}
			string towerId = GameManager.Instance.SelectedTowerId;
			if(towerId != "dungeon_04")
			{
				if(towerId != "dungeon_05")
				{
					SetupNormalLevel();
				}
				else
				{
					_hardCoinText.Text = string.Format(LanguageTextManager.GetString("IDS_LEVEL_SELECT_MULTIPLE_COINS"),
						(int)(GameManager.Instance.LateGameConst.HARD_MODE_BOSS_RUSH_SC_TIMES*100));
					
					// BossRushManager.checkReset runs before the buttons are filled, so the
					// remaining run counts read by setupBossRush are current.
					BossRushManager.Instance.checkReset();
					setupBossRush();
					if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay&&
						GameManager.Instance.IsHardMode){
						_hardHCText.Hide(false);
					}
				}
			}
			else
			{
				SetupDragonLevel();
				if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay&&
					GameManager.Instance.IsHardMode){
					_hardRewanText.Hide(false);
				}
			}
			// Outside the boss rush, the potions sit at the normal anchors, the weapon panel sits
			// at z -1 and is filled. In the boss rush, the potions use the boss rush anchors and
			// the weapon panel is moved to z -200 without being refreshed.
			if(towerId != "dungeon_05")
			{
				_recommondHp.localPosition = _hpAnchor.localPosition;
				_recommondRage.localPosition = _rageAnchor.localPosition;
				_recommondWeapon.localPosition = new Vector3(_recommondWeapon.localPosition.x, _recommondWeapon.localPosition.y,-1);
				SetupRecommondWeaponOrArmor();
			}
			else
			{
				_recommondHp.localPosition = _hpAnchorBossRush.localPosition;
				_recommondRage.localPosition = _rageAnchorBossRush.localPosition;
				_recommondWeapon.localPosition = new Vector3(_recommondWeapon.localPosition.x, _recommondWeapon.localPosition.y, -200);
			}
			SetupPotionHp();
			SetupPotionRage();
			SetupBtnLink();
		}
	}
	
	
	/// <summary>
	/// Shows the first item of _weaponStoreData. It sets the icon and rarity mask, price, discount,
	/// rarity background, forge text and score compared with the equipped item, and sets the action
	/// button to buy or equip depending on whether the item is already owned. The method does
	/// nothing while _weaponStoreData is null.
	/// </summary>
	public void SetupRecommondWeaponOrArmor()
	{
		if(null != _weaponStoreData){
		{
			string weaponOrArmorId = _weaponStoreData.Items[0].ItemID;
			ItemData weaponOrArmorData = GameManager.Instance.ItemDatabase[weaponOrArmorId];
			bool isPurchased = false;
			if(null != GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(weaponOrArmorData))
			{
				isPurchased = true;
			}
			
			// Shows the item's maximum value from CraftManager.GetStoreItemMaxValue, after the
			// IDS_MAX label.
			int maxvalue = CraftManager.GetStoreItemMaxValue(weaponOrArmorData);
			_maxValue.Text = LanguageTextManager.GetString("IDS_MAX") + " " + maxvalue.ToString();
			
			_recommendWeaponTitle.Text = LanguageTextManager.GetString("IDS_RECOMMEND_WEAPON");
			_buyAndEquipButton.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY_EQUIP");
			
			// setNumber is the item's _rareColor and picks the background from _weaponBg. It stays
			// 1 for items that are neither weapon nor armor.
			int setNumber = 1;
			if(ItemData.ItemType.Weapon == ItemData.GetItemType(weaponOrArmorData))
			{
				_attIcon.Hide(false);
				_defIcon.Hide(true);
				
				WeaponData wpnData = (WeaponData)weaponOrArmorData;
				setNumber = wpnData._rareColor;
			}
			else if(ItemData.ItemType.Armor == ItemData.GetItemType(weaponOrArmorData))
			{
				_attIcon.Hide(true);
				_defIcon.Hide(false);
				_recommendWeaponTitle.Text = LanguageTextManager.GetString("IDS_RECOMMEND_ARMOR");
				
				ArmorData amrData = (ArmorData)weaponOrArmorData;
				setNumber = amrData._rareColor;
			}
			
			// icon and mask shows up
			// remove the icon with name "icon" under _weaponIconAnchor
			Transform iconTrans = _weaponIconAnchor.FindChild("icon");
			if(null != iconTrans)
			{
				// using Object.DestroyImmediate will cause 
				// "DestroyObject destroying game objects immediately is not permitted during physics trigger/contact callbacks. Please use DestroyObject instead." error.
				// So we have to move the objects to be destroyed on the top of the hierachy. And destroy it here.
				// These objects will not be reused in the near future. So it is ok.
				iconTrans.parent = null;
				Object.Destroy(iconTrans.gameObject);
			}
			// remove the background with name "mask" under _weaponIconAnchor
			Transform maskTrans = _weaponIconAnchor.FindChild("mask");
			if(null != maskTrans)
			{
				// using Object.DestroyImmediate will cause 
				// "DestroyObject destroying game objects immediately is not permitted during physics trigger/contact callbacks. Please use DestroyObject instead." error.
				// So we have to move the objects to be destroyed on the top of the hierachy. And destroy it here.
				// These objects will not be reused in the near future. So it is ok.
				maskTrans.parent = null;
				Object.Destroy(maskTrans.gameObject);
			}
			// add new icon and mask on _weaponIconAnchor
			GameObject icon = Instantiate(_weaponStoreData.StoreIcon) as GameObject;
			// The new objects are named "icon" and "mask" so that the next call finds and removes
			// them with FindChild.
			icon.name = "icon";
			icon.transform.parent = _weaponIconAnchor;
			icon.transform.localPosition = new Vector3(0,-1,0);
			icon.transform.localScale= new Vector3(0.7f,0.7f,0.7f);
	
			GameObject mask = Instantiate(weaponOrArmorData.MaskPrefab) as GameObject;
			mask.name = "mask";
			mask.transform.parent = _weaponIconAnchor;
			mask.transform.localPosition = new Vector3(0,0,-1.1f);
			mask.GetComponent<PackedSprite>().Color = weaponOrArmorData._maskColor;
			mask.transform.localScale= new Vector3(0.7f,0.7f,0.7f);
			
			// A price in hard currency is shown with "#", otherwise the soft currency price with
			// "@". The same prefix is passed to _promontionUI.
			Cost cost = new Cost();
			cost += _weaponStoreData.BuyCost;
			if(cost.HardCurrency > 0){
				_weaponPrice.Text = "#" + cost.HardCurrency;
			}else{
				_weaponPrice.Text = "@" + cost.SoftCurrency;
			}
			if(GameManager.Instance.SelectedTowerId != "dungeon_04")
			{
				PromotionData promoteData = PromotionManager.Instance.getPromotionData("Recommended_weapon_discount");
	            // The discount display is given the price in its currency, and dragon towers
	            // hide the sale flags instead.
				if(cost.HardCurrency > 0){
					_promontionUI._originalInt = cost.HardCurrency;
					_promontionUI._addtionStr = "#";
				}else{
					_promontionUI._originalInt = cost.SoftCurrency;
					_promontionUI._addtionStr = "@";
				}
				promoteData.addUI(_promontionUI);
			}
			else
			{
				// dungeon related code
				_saleOffBg.Hide(true);
				_saleOffFlash.Hide(true);
				_saleOffText.Hide(true);
			}
			// set weapon rare color
			foreach(SpriteBase weaponBg in _weaponBg)
			{
				weaponBg.Hide(true);
			}
			// _rareColor is used as a 1-based index, so a value of 3 shows _weaponBg[2] and a
			// value of 0 would be out of range.
			_weaponBg[setNumber - 1].Hide(false);
			
			// set the equip button
			_buyAndEquipButton.scriptWithMethodToInvoke = this;
			_buyAndEquipButton.methodToInvoke = "BuyAndEquipRecommendWeapon";
			// An item already in the inventory switches the button from buying to
			// EquipRecommendWeapon and relabels it.
			if(isPurchased)
			{
				_buyAndEquipButton.methodToInvoke = "EquipRecommendWeapon";
				_buyAndEquipButton.Text = LanguageTextManager.GetString("IDS_BUTTON_EQUIP");
			}
			
			_weaponForgeDesc.Text = StringUtils.GetEquipmentForgeStr(weaponOrArmorData._level,GetAttList(weaponOrArmorData));
			_weaponScore.Text = GetStoreItemScore(GetAttList(weaponOrArmorData),weaponOrArmorData).ToString();
			
			// detail
			_detailButton.scriptWithMethodToInvoke = this;
			_detailButton.methodToInvoke = "ShowDetail";
			
			// The score is compared with the inventory entry of the item equipped in the same
			// class. A higher score gets " U" in green, a lower one " D" in red, an equal one
			// plain white text.
			ItemInfo currentItemInfo = GameManager.Instance.PlayerProfile.GetEquippedItemInfo(weaponOrArmorData._class);
            ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(currentItemInfo);
            int oldS = inventory.GetScore();
        	int scoreChange = GetStoreItemScore(GetAttList(weaponOrArmorData),weaponOrArmorData);
            if(scoreChange > oldS){
				_weaponScore.Text = scoreChange+" U";
				_weaponScore.Color = Color.green;
			}else if(scoreChange == oldS){
				_weaponScore.Text = scoreChange+"";
				_weaponScore.Color = Color.white;
			}else{
				_weaponScore.Text = scoreChange+" D";
				_weaponScore.Color = Color.red;
			}
		}
		}
	}
	/// <summary>
	/// Opens the item detail view for the first item of _weaponStoreData, with the same attribute
	/// list and score used by the panel.
	/// </summary>
	void ShowDetail()
	{
		if(HomeUIController.Instance.isShowingStageSelect){
			AAds.Custom.Hide("goVip");
		}
		HomeUIController.Instance.isShowingCompare = true;
		PluginManager.Instance.ShowAd(false);
		string weaponId = _weaponStoreData.Items[0].ItemID;
		ItemData iData = GameManager.Instance.ItemDatabase[weaponId];
		EquipAttList attList = GetAttList(iData);
		ItemDetailController.Instance.ShowDetail(_weaponStoreData,iData,attList,GetStoreItemScore(attList,iData),ItemDetailController.ItemDetailMode.MODE_RECOMMEND_WEAPON, false);
		
	}
	/// <summary>
	/// The store data and icon are fetched and instantiated only on the first call, because the
	/// cached _hpPotionStoreData stops the lookup afterwards. Later calls only refresh the owned
	/// count and price.
	/// </summary>
	void SetupPotionHp()
	{
		if(_hpPotionStoreData == null)
		{
			_hpPotionStoreData = StoreUIController.Instance.GetStoreData(_hpPotionStoreId);
			if(null != _hpPotionStoreData)
			{
				GameObject icon = Instantiate(_hpPotionStoreData.StoreIcon) as GameObject;
				icon.transform.parent = _hpPotionIconAnchor;
				icon.transform.localPosition = new Vector3(0,-1,0);
				icon.transform.localScale= new Vector3(0.5f,0.5f,0.5f);
			}
		}
		
		if(null != _hpPotionStoreData)
		{
			ItemData hpPotionData = GameManager.Instance.ItemDatabase[_hpPotionStoreData._items[0].ItemID];
			ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(hpPotionData);

			_hpPotionOwnText.Text = LanguageTextManager.GetString("IDS_OWN") + inventory.Amount.ToString();
			
			// The HP potion price depends on the player's current level via PotionManager.
			// BuyPotionHp charges the same soft currency figure.
			int level = GameManager.Instance.PlayerProfile.CurrentLevel;
			_hpPrice.Text = "@ " + PotionManager.Instance.GetHpPotionPrice(level);
			// check whether it can be buy, beyond the max count or not
			_hpBuyText.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY");
			// At MAX_HP_POTION_COUNT or above, the buy button is disabled. Otherwise it is enabled
			// and pointed at BuyPotionHp.
			if(inventory.Amount >= GameManager.Instance.LateGameConst.MAX_HP_POTION_COUNT)
			{
				_hpBuyButton.controlIsEnabled = false;
			}
			else
			{
				_hpBuyButton.controlIsEnabled = true;
				
				_hpBuyButton.scriptWithMethodToInvoke = this;
				_hpBuyButton.methodToInvoke = "BuyPotionHp";
			}
		}
	}
	
	/// <summary>
	/// Same caching as SetupPotionHp. The rage potion price comes from its store entry, and the buy
	/// button is always wired, with no count limit.
	/// </summary>
	void SetupPotionRage()
	{
		if(_ragePotionStoreData == null)
		{
			_ragePotionStoreData = StoreUIController.Instance.GetStoreData(_ragePotionStoreId);
			if(null != _ragePotionStoreData)
			{
				GameObject icon = Instantiate(_ragePotionStoreData.StoreIcon) as GameObject;
				icon.transform.parent = _ragePotionIconAnchor;
				icon.transform.localPosition = new Vector3(0,-1,0);
				icon.transform.localScale= new Vector3(0.5f,0.5f,0.5f);
			}
		}
		
		if(null != _ragePotionStoreData)
		{
			ItemData ragePotionData = GameManager.Instance.ItemDatabase[_ragePotionStoreData._items[0].ItemID];
			ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(ragePotionData);

			_ragePotionOwnText.Text = LanguageTextManager.GetString("IDS_OWN") + inventory.Amount.ToString();
			
			// check the price
			if(_ragePotionStoreData.BuyCost.HardCurrency > 0){
				_ragePrice.Text = "# " + _ragePotionStoreData.BuyCost.HardCurrency;
			}else{
				_ragePrice.Text = "@ " + _ragePotionStoreData.BuyCost.SoftCurrency;
			}
			
			_rageBuyText.Text = LanguageTextManager.GetString("IDS_BUTTON_BUY");
			_rageBuyButton.scriptWithMethodToInvoke = this;
			_rageBuyButton.methodToInvoke = "BuyPotionRage";
		
		}
	}

	/// <summary>
	/// Transition callback that shows a general popup closed by ClosePopup.
	/// </summary>
	public void TransitionComplete(UIPanelBase panel, EZTransition transition)
	{
		string msg = LanguageTextManager.GetString("IDS_POPUP_UNLOCK_DUNHEON");
		string okStr = LanguageTextManager.GetString("IDS_BUTTON_OK");

		PopupManager.Instance.ShowGeneralPopup(msg, okStr, this, "ClosePopup");
	}
	
	public void ClosePopup()
	{
		PopupManager.Instance.Close();
	}

	/// <summary>
	/// Detaches the weapon discount display first. Then it shows the recommend popup when
	/// ShouldShowLevelRecommendWeapon allows it, otherwise it enters combat directly.
	/// </summary>
	public void GoToCombat()
	{
		PromotionData promoteData = PromotionManager.Instance.getPromotionData("Recommended_weapon_discount");
		promoteData.removeUI(_promontionUI);
		if(ShouldShowLevelRecommendWeapon())
		{
			AAds.Custom.Hide("goVip");
			HomeUIController.Instance.isSowingLevelRecommendWeapon = true;
			HomeUIController.Instance.isShowingStageSelect = true;
			HomeUIController.Instance.isShowingTowerSelect = true;
			// Go to combat, show popup
			string stageId = GameManager.Instance.SelectedStageId;
			LevelRecommendData recommendData = GameManager.Instance.GetLevelRecommendData(stageId);
			StoreData storeData = StoreDataManager.Instance.GetStoreData(recommendData._recommendWeaponId);
			
			// In the popup, Back continues to combat through DoGoToCombat, Shop goes to the store,
			// and the third button buys and equips with isPopup true.
			ButtonConfig back = new ButtonConfig();
			back._text = LanguageTextManager.GetString("IDS_BUTTON_BACK");
			back.script = this;
			back._method = "DoGoToCombat";
			
			ButtonConfig shop = new ButtonConfig();
			shop._text = LanguageTextManager.GetString("IDS_BUTTON_SHOP");
			shop.script = this;
			shop._method = "GoToStore";
			
			ButtonConfig buyEquip = new ButtonConfig();
			buyEquip._text = LanguageTextManager.GetString("IDS_BUTTON_BUY_EQUIP");
			buyEquip.script = this;
			buyEquip._method = "BuyAndEquipLevelRecommendWeaponByPopup";
			
			PopupManager.Instance.ShowLevelRecommendWeapon(back, shop, buyEquip, storeData);
		}
		else
		{
			DoGoToCombat();
		}
	}
	
	
	/// <summary>
	/// Decides whether to offer the recommended weapon before entering the selected stage. It
	/// returns false for a ranked stage, on every third entry, when no recommend data exists, or
	/// when the equipped weapon already meets the recommended score.
	/// </summary>
	public bool ShouldShowLevelRecommendWeapon()
	{
		string stageId = GameManager.Instance.SelectedStageId;
		
		// if the stage is passed before, do not show it,
		string rank = GameManager.Instance.PlayerProfile.GetLevelRank(stageId);
		if(string.Empty != rank)
		{
			return false;
		}
		
		// show the recommend weapon only on some of the entries
		int enterTime = GameManager.Instance.PlayerProfile.GetLevelEnterTime(stageId) + 1;
		// enterTime is the stored count plus one. Stored counts 0, 3, 6 give 1, 4, 7, which all
		// have remainder 1 and are skipped; counts 1 and 2 give 2 and 3 and go on to the other
		// checks.
		if(enterTime % 3 == 1)
		{
			return false;
		}
		
		
		LevelRecommendData recommendData = GameManager.Instance.GetLevelRecommendData(stageId);
		if(null == recommendData)
		{
			return false;
		}
		
		// Example: a recommended score of 500 and an equipped weapon score of 480 still shows the
		// popup; 500 or more does not.
		int score = GameManager.Instance.PlayerProfile.GetEquippedWeaponScore();
		if(score >= recommendData._weaponScore)
		{
			return false;
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Clears the home flags, detaches the boss rush promotion, records one more entry for the
	/// stage, closes any popup and switches GameManager to the COMBAT state.
	/// </summary>
	public void DoGoToCombat()
	{
		AAds.Custom.Hide("goVip");
		HomeUIController.Instance.isSowingLevelRecommendWeapon = false;
		HomeUIController.Instance.isShowingStageSelect = false;
		HomeUIController.Instance.isShowingTowerSelect = false;
		PromotionData promoteData = PromotionManager.Instance.getPromotionData("Multiple_boss_rush_reward");
		promoteData.removeUI(_bossRushPromotion);

		string stageId = GameManager.Instance.SelectedStageId;
		// This count is what ShouldShowLevelRecommendWeapon reads on the next attempt at this
		// stage.
		GameManager.Instance.PlayerProfile.AddLevelEnterTime(stageId);
		
		// Go to combat, do not show popup
		PopupManager.Instance.Close();
		SoundManager.Instance.PlaySoundEffect("ui_button_fight");
		GameManager.Instance.GotoState(GameManager.State.COMBAT);
	}

	
	/// <summary>
	/// Returns true and shows a popup when the weapon and armor count reaches the alert line;
	/// callers then stop. The popup's Continue button re-enters through GoToCombat, and its
	/// Inventory button leaves through GoToInventory.
	/// </summary>
	private bool tryWarningInventroySpace()
	{
		int current = GameManager.Instance.PlayerProfile.PlayerInventory.GetWeaponAndArmorCount();
		int alertLine = GameManager.Instance.LateGameConst.InventoryALertLine;
		if(current >= alertLine)
		{
			string msg = LanguageTextManager.GetString("IDS_WARNING_NOT_ENOUGH_INVENTORY");
			ButtonConfig inventory = new ButtonConfig();
			inventory._text =  LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
			inventory.script = this;
			inventory._method = "GoToInventory";
			
			ButtonConfig confirm = new ButtonConfig();
			confirm._text =  LanguageTextManager.GetString("IDS_BUTTON_CONTINUE");
			confirm.script = this;
			confirm._method = "GoToCombat";
			
			
			PopupManager.Instance.ShowPopup(string.Empty, msg, string.Empty,string.Empty, null, inventory, null, confirm, null);
			
			return true;
		}
		return false;
	}

	/// <summary>
	/// Handles taps on boss rush buttons. Data is unboxed as an int and used directly as an index
	/// into _bossRushButtonControllers.
	/// </summary>
	public void OnBossRushSelectButtonInput(ref POINTER_INFO ptr)
	{
		if(_blockButton)return;
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP
			&& null != ((IEZDragDrop)ptr.targetObj).Data)
		{
			int index = ((int)((IEZDragDrop)ptr.targetObj).Data);
			// Buttons whose controller reports canClick false ignore taps.
			if(!_bossRushButtonControllers[index].canClick())
			{
				return;
			}
			GameManager.Instance.SelectedStageId = BossRushManager.Instance.getLevelId(index);
			bool isHC = false;
			int reward = BossRushManager.Instance.getReward(out isHC,index);
			// A gem reward that GameManager.checkIsHCWillFull reports as too much makes the tap
			// return without action; the selected stage id has already been set by then.
			if(isHC
				&& GameManager.Instance.checkIsHCWillFull(reward)){
				return ;
			}
			
			// Single play checks inventory space, then goes to combat. Multiplay starts a session
			// instead: auto match creates a room, otherwise friends are invited, and
			// NetworkManager.LaunchServer is used when VALMELOR is not in use.
			if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay)
			{
				if(tryWarningInventroySpace() == false)
				{
					GoToCombat();
				}
			}else{ // Multiplay mode
				SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
				if(VALMELORNetworkManager.UsingVALMELOR){
					 if(VALMELORNetworkManager.Instance._isAutoMatchMode){
						VALMELORNetworkManager.Instance.CreateRoom ();
					 }else{
						VALMELORNetworkManager.Instance.InviteFriends();
					 }
				}else{
					NetworkManager.Instance.LaunchServer();
				}
			}
		}
	}
	/// <summary>
	/// Shared tap handler for normal and dragon buttons. Data holds the level id set in
	/// SetupNormalLevel or SetupDragonLevel, and locked slots have null Data, so taps on them are
	/// ignored.
	/// </summary>
	public void OnLevelSelectButtonInput(ref POINTER_INFO ptr)
	{
		if(_blockButton)return;
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP
			&& null != ((IEZDragDrop)ptr.targetObj).Data)
		{
			GameManager.Instance.SelectedStageId = (string)((IEZDragDrop)ptr.targetObj).Data;
			
			if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay)
			{
				if(tryWarningInventroySpace() == false)
				{
					GoToCombat();
				}
			}
			else // Multiplay mode
			{
				SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
				if(VALMELORNetworkManager.UsingVALMELOR){
					 if(VALMELORNetworkManager.Instance._isAutoMatchMode){
						VALMELORNetworkManager.Instance.CreateRoom ();
					 }else{
						VALMELORNetworkManager.Instance.InviteFriends();
					 }
				}
				else
				{
					NetworkManager.Instance.LaunchServer();
				}
			}
			// Reports leaving the recommend screen with the first item id of _weaponStoreData, so
			// the panel must have store data when a level is tapped.
			IntentionManager.Instance.onExitLevelRecommend(_weaponStoreData._items[0].ItemID);
		}
	}
	
	/// <summary>
	/// Returns to the tower list and detaches both promotion displays first. The weapon discount
	/// display is detached here as well as the boss rush one.
	/// </summary>
	public void BackToTowerSelect()
	{
		if(_blockButton)return;
		PromotionData promoteData = PromotionManager.Instance.getPromotionData("Multiple_boss_rush_reward");
		promoteData.removeUI(_bossRushPromotion);
		promoteData = PromotionManager.Instance.getPromotionData("Recommended_weapon_discount");
		promoteData.removeUI(_promontionUI);
		HomeUIController.Instance.GoToStageSelect();
		SoundManager.Instance.PlaySoundEffect("ui_button_back");
		HomeUIController.Instance.isShowingStageSelect = false;
		HomeUIController.Instance.isShowingTowerSelect = true;
		AAds.Custom.Hide("goVip");
	}
	
	/// <summary>
	/// Equips the already-owned recommended item using the ItemInfo of its inventory entry, then
	/// refreshes the player model and the store's basic values.
	/// </summary>
	public void EquipRecommendWeapon()
	{
		ItemData itemData = GameManager.Instance.ItemDatabase[_weaponStoreData._items[0].ItemID];
		ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(itemData).ItemInfo;
		if(null != itemData){
			// Weapons and armor both go through EquipItem. Other item types are not equipped, but
			// the sound still plays.
			ItemData.ItemType itemType = ItemData.GetItemType(itemData);
			if(ItemData.ItemType.Weapon == itemType)
			{
				GameManager.Instance.PlayerProfile.EquipItem(itemData,itemInfo);
				
			}
			else if(ItemData.ItemType.Armor == itemType)
			{
				GameManager.Instance.PlayerProfile.EquipItem(itemData,itemInfo);
			}
			SoundManager.Instance.PlaySoundEffect("ui_equip");
		}
		
		PlayerSimple.Instance.UpdateEquips();
		StoreUIController.Instance.RefreshBasicValue();
		
	}
	
	/// <summary>
	/// Popup button entry point. It tracks the purchase as coming from the popup, while
	/// BuyAndEquipLevelRecommendWeapon() tracks it as coming from stage select.
	/// </summary>
	public void BuyAndEquipLevelRecommendWeaponByPopup()
	{
		BuyAndEquipLevelRecommendWeapon(true);
	}
	
	public void BuyAndEquipLevelRecommendWeapon()
	{
		BuyAndEquipLevelRecommendWeapon(false);
	}
	
	/// <summary>
	/// Buys the item recommended for the selected stage's LevelRecommendData, which is not
	/// necessarily the item in _weaponStoreData. On success it adds one copy to the inventory,
	/// equips it, refreshes the panel and disables the popup's right button. On failure it shows
	/// the matching not-enough-currency popup.
	/// </summary>
	public void BuyAndEquipLevelRecommendWeapon(bool isPopup)
	{
		string stageId = GameManager.Instance.SelectedStageId;
		LevelRecommendData recommendData = GameManager.Instance.GetLevelRecommendData(stageId);
		StoreData storeData = StoreDataManager.Instance.GetStoreData(recommendData._recommendWeaponId);
		Cost cost = new Cost();
		cost += storeData.BuyCost;
		// check the discount
		PromotionData promoteData = PromotionManager.Instance.getPromotionData("Recommended_weapon_discount");
		// While the promotion is in time, both currency amounts of the local cost are scaled. This
		// scaled cost is the figure passed to trackHcConsume below.
		if(promoteData.isInTime()){
			cost.HardCurrency = promoteData.scaleInt(cost.HardCurrency);
			cost.SoftCurrency = promoteData.scaleInt(cost.SoftCurrency);
		}
		
		
		// The profile is charged storeData.BuyCost. The two strings label the transaction.
		if(GameManager.Instance.PlayerProfile.TryApplyCost(storeData.BuyCost, 
			"EquipRecommendWeapon " + storeData._displayName, "DEBIT_IN_APP_PURCHASE", "EquipRecommendWeapon "+storeData._displayName))
		{
			SoundManager.Instance.PlaySoundEffect("ui_equip");
            
            ItemData itemData = GameManager.Instance.ItemDatabase[storeData._items[0].ItemID];
            // A fresh ItemInfo is created for the new copy and passed to both AddItem and
            // EquipItem, so the item that is equipped is the one just added.
            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
            EquipAttList attList = GetAttList(itemData);
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, attList, 1);
            
            if(null != itemData){
	            ItemData.ItemType itemType = ItemData.GetItemType(itemData);
	            if(ItemData.ItemType.Weapon == itemType)
	            {
	                GameManager.Instance.PlayerProfile.EquipItem(itemData,itemInfo);
	            }
	            else if(ItemData.ItemType.Armor == itemType)
	            {
	                GameManager.Instance.PlayerProfile.EquipItem(itemData, itemInfo);
	            }
            	SoundManager.Instance.PlaySoundEffect("ui_equip");
            }
            PlayerSimple.Instance.UpdateEquips();
            StoreUIController.Instance.RefreshBasicValue();
            
            SetupRecommondWeaponOrArmor();
			
          	PopupManager.Instance.DisableLevelRecommendRightButton();
          	
			IntentionManager.Instance.IsBuyRecommned = true;
			PluginManager.HcConsumeType2 type2 = isPopup?PluginManager.HcConsumeType2.popup :PluginManager.HcConsumeType2.stageSelect;
			PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_RECOMMEND,
				itemData._nameId, type2, PluginManager.HcConsumeType3.weapon, cost.HardCurrency);
		}
		else
		{
			HomeUIController.Instance.isSowingLevelRecommendWeapon = false;
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
			// Which popup appears depends only on whether the store price has any hard currency.
			if(storeData.BuyCost.HardCurrency > 0)
			{
				PopupManager.Instance.ShowHcNotEnough();
			}
			else
			{
				PopupManager.Instance.ShowScNotEnough();
			}
		}
	}
	
	// 购买搭配的装备
	public void BuyAndEquipRecommendWeapon()
	{
		// Buys and equips the item in _weaponStoreData from the panel button. It follows the same
		// steps as BuyAndEquipLevelRecommendWeapon, then shows a success popup instead of touching
		// the recommend popup.
		AAds.Custom.Hide("goVip");
		Cost cost = new Cost();
		cost += _weaponStoreData.BuyCost;
		// check the discount
		PromotionData promoteData = PromotionManager.Instance.getPromotionData("Recommended_weapon_discount");
		// Like the popup variant, the scaled cost here feeds only the tracking call.
		if(promoteData.isInTime()){
			cost.HardCurrency = promoteData.scaleInt(cost.HardCurrency);
			cost.SoftCurrency = promoteData.scaleInt(cost.SoftCurrency);
		}
		
		if(GameManager.Instance.PlayerProfile.TryApplyCost(_weaponStoreData.BuyCost, 
			"EquipRecommendWeapon " + _weaponStoreData._displayName, "DEBIT_IN_APP_PURCHASE", "EquipRecommendWeapon "+_weaponStoreData._displayName))
		{
			SoundManager.Instance.PlaySoundEffect("ui_equip");
            
            ItemData itemData = GameManager.Instance.ItemDatabase[_weaponStoreData._items[0].ItemID];
            ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
            EquipAttList attList = GetAttList(itemData);
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, itemInfo, attList, 1);
            
            if(null != itemData){
	            ItemData.ItemType itemType = ItemData.GetItemType(itemData);
	            if(ItemData.ItemType.Weapon == itemType)
	            {
	                GameManager.Instance.PlayerProfile.EquipItem(itemData,itemInfo);
	            }
	            else if(ItemData.ItemType.Armor == itemType)
	            {
	                GameManager.Instance.PlayerProfile.EquipItem(itemData, itemInfo);
	            }
            	SoundManager.Instance.PlaySoundEffect("ui_equip");
            }
            PlayerSimple.Instance.UpdateEquips();
            StoreUIController.Instance.RefreshBasicValue();
			
			SetupRecommondWeaponOrArmor();
			string msg = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
			string okStr = LanguageTextManager.GetString("IDS_BUTTON_OK");
			
			PopupManager.Instance.ShowGeneralPopup(msg, okStr, this, "ClosePopup");
			
			// Marks the recommended purchase for IntentionManager, then reports the consumption
			// with stageSelect as the source.
			IntentionManager.Instance.IsBuyRecommned = true;
			PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_RECOMMEND,
				itemData._nameId, PluginManager.HcConsumeType2.stageSelect, cost.HardCurrency);
		}
		else
		{
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
			if(_weaponStoreData.BuyCost.HardCurrency > 0)
			{
				PopupManager.Instance.ShowHcNotEnough();
			}
			else
			{
				PopupManager.Instance.ShowScNotEnough();
			}
		}
	}
	
	/// <summary>
	/// Charges a soft-only cost equal to the level-based price shown by SetupPotionHp, then adds
	/// one potion and refreshes the count, which may disable the buy button.
	/// </summary>
	public void BuyPotionHp()
	{
		// just check the cost
		ItemData hpPotionData = GameManager.Instance.ItemDatabase[_hpPotionStoreData._items[0].ItemID];
		Cost hpCost = new Cost();
		hpCost.HardCurrency = 0;
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		hpCost.SoftCurrency = PotionManager.Instance.GetHpPotionPrice(level);
		if(GameManager.Instance.PlayerProfile.TryApplyCost(hpCost, 
			"Buy HP Potion" ,"DEBIT_IN_APP_PURCHASE", "Buy HP Potion"))
		{
			ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
			GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(hpPotionData, itemInfo, 1);
			RefreshHpPotionCount();
			SoundManager.Instance.PlaySoundEffect("ui_buy_sc");
		}
		else
		{
			AAds.Custom.Hide("goVip");
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
			PopupManager.Instance.ShowScNotEnough();
		}
	}
	
	/// <summary>
	/// Charges the rage potion's store price. A failed charge shows the hard or soft currency popup
	/// depending on that price.
	/// </summary>
	public void BuyPotionRage()
	{
		if(GameManager.Instance.PlayerProfile.TryApplyCost(_ragePotionStoreData.BuyCost, 
			"Buy Rage Potion " ,"DEBIT_IN_APP_PURCHASE", "Buy Rage Potion"))
		{
			ItemData ragePotionData = GameManager.Instance.ItemDatabase[_ragePotionStoreData._items[0].ItemID];
			ItemInfo itemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
			GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(ragePotionData, itemInfo, 1);
			RefreshRagePotionCount();
			SoundManager.Instance.PlaySoundEffect("ui_buy_sc");
		}
		else
		{
			AAds.Custom.Hide("goVip");
			SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
			if(_ragePotionStoreData.BuyCost.HardCurrency > 0)
			{
				PopupManager.Instance.ShowHcNotEnough();
			}
			else
			{
				PopupManager.Instance.ShowScNotEnough();
			}
		}
	}
	
	/// <summary>
	/// Updates the owned HP count and disables the buy button once the maximum is reached. It never
	/// re-enables the button; SetupPotionHp does that.
	/// </summary>
	public void RefreshHpPotionCount()
	{
		ItemData hpPotionData = GameManager.Instance.ItemDatabase[_hpPotionStoreData._items[0].ItemID];
		ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(hpPotionData);

		int current = inventory.Amount;
		_hpPotionOwnText.Text = LanguageTextManager.GetString("IDS_OWN") + current.ToString();
		// check whether it can be buy, beyond the max count or not
		if(current >= GameManager.Instance.LateGameConst.MAX_HP_POTION_COUNT)
		{
			_hpBuyButton.controlIsEnabled = false;
		}
	}
	
	/// <summary>
	/// Updates only the owned rage potion count, because rage purchases have no limit here.
	/// </summary>
	public void RefreshRagePotionCount()
	{
		ItemData ragePotionData = GameManager.Instance.ItemDatabase[_ragePotionStoreData._items[0].ItemID];
		ItemInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory.GetItemInventory(ragePotionData);

		int current = inventory.Amount;
		_ragePotionOwnText.Text = LanguageTextManager.GetString("IDS_OWN") + current.ToString();
	}
	
	/// <summary>
	/// Builds a new EquipAttList from an item's minimum stats: base damage for weapons, base
	/// defence for armor, plus up to three extra attributes. An attribute id that is null or "0"
	/// means the slot is empty and is skipped. Any other item type gives an empty list.
	/// </summary>
	private EquipAttList GetAttList(ItemData data)
	{
		// A new ScriptableObject instance is created on every call.
		EquipAttList attList = ScriptableObject.CreateInstance<EquipAttList>();
		attList.name = "CreateAttForPurchaseStoreItem";
		
		switch(ItemData.GetItemType(data))
		{
		case ItemData.ItemType.Weapon:
			WeaponData wp = (WeaponData)data;
			
			// Damage att min attribute
			int damageValue = wp._basicAttMin;
			attList.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, damageValue, true);
			
			// att1
			if(null != wp._attrId1 && wp._attrId1 != "0")
			{
				// CraftManager.ParseAttribute turns the attribute id into the EW_HIT_PARAMS key,
				// and the minimum roll is used as its value.
				EW_HIT_PARAMS att1Type = CraftManager.ParseAttribute(wp._attrId1);
				attList.AddParam(att1Type, wp._attrMin1, true);
			}
			
			// att2
			if(null != wp._attrId2 && wp._attrId2 != "0")
			{  
				EW_HIT_PARAMS att2Type = CraftManager.ParseAttribute(wp._attrId2);
				attList.AddParam(att2Type, wp._attrMin2, true);
			}
			
			// att3
			if(null != wp._attrId3 && wp._attrId3 != "0")
			{
				EW_HIT_PARAMS att3Type = CraftManager.ParseAttribute(wp._attrId3);
				attList.AddParam(att3Type, wp._attrMin3, true);
			}
			
			break;
		case ItemData.ItemType.Armor:
			ArmorData amr = (ArmorData)data;
			
			// Defence att min attribute
			int defValue = amr._basicDefMin;
			attList.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, defValue, true);
			
			// att1
			if(null != amr._attrId1 && amr._attrId1 != "0")
			{
				EW_HIT_PARAMS att1Type = CraftManager.ParseAttribute(amr._attrId1);
				attList.AddParam(att1Type, amr._attrMin1, true);
			}
			
			// att2
			if(null != amr._attrId2 && amr._attrId2 != "0")
			{  
				EW_HIT_PARAMS att2Type = CraftManager.ParseAttribute(amr._attrId2);
				attList.AddParam(att2Type, amr._attrMin2, true);
			}
			
			// att3
			if(null != amr._attrId3 && amr._attrId3 != "0")
			{
				EW_HIT_PARAMS att3Type = CraftManager.ParseAttribute(amr._attrId3);
				attList.AddParam(att3Type, amr._attrMin3, true);
			}
			break;
		default:
			break;
		}
		return attList;
	}
	
	/// <summary>
	/// Score of a store item from its attribute list. Each attribute value is multiplied by the
	/// per-level weight that CraftManager gives for armor or weapon, and the sum is truncated. For
	/// example, 10 × 2.0 + 5 × 1.5 = 27.5 gives 27. Items that are neither weapon nor armor score
	/// 0.
	/// </summary>
	private int GetStoreItemScore(EquipAttList attList, ItemData data)
	{
		float ret = 0;
		if(ItemData.ItemType.Armor == ItemData.GetItemType(data))
		{
			foreach (EquipAttributes att in attList._equipAttributes)
			{
				ret += (att.HitValues * CraftManager.GetArmorAttValue(att.HitParames,data._level));
			}
		}
		else if (ItemData.ItemType.Weapon == ItemData.GetItemType(data))
		{
			foreach (EquipAttributes att in attList._equipAttributes)
			{
				ret += (att.HitValues * CraftManager.GetWeaponAttValue(att.HitParames,data._level));
			} 
		}
		return (int)ret;
	}
}
