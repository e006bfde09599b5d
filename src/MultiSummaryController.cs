/*
 * Runs the two-player victory summary screen. ShowVictory resets every panel through SetupVictory,
 * which also computes this player's rank, reads the other player's rank and records the stage
 * rank. It then brings in the main panel, whose transition delegate starts the StartSummaryAni
 * coroutine. That coroutine reveals title, names, ranks and rewards in a fixed order, waiting a
 * configured time after each step. It then credits rewards, enables the buttons and notifies
 * IntentionManager. Hide stops every coroutine, so leaving midway cancels the remaining steps,
 * reward crediting included.
 */
using UnityEngine;
using System;
using System.Collections;

public class MultiSummaryController : MonoBehaviour 
{
	/// <summary>
	/// Paired fields: the unsuffixed one belongs to the local player's column and the one ending in
	/// 2 to the other player's, as GetOtherPlayerInfo fills only the 2 fields from the player that
	/// is not IsMine.
	/// </summary>
	public UIPanel _panel;
	public UIPanel _titlePanel;
	public UIPanel _rankPanel;
	public UIPanel _rankPanel2;
	public UIPanel _bonusPanel;
	public UIPanel _bonusPanel2;
	public UIPanel _rankTextPanel;
	public UIPanel _rankTextPanel2;
	public UIPanel _namePanel;
	public UIPanel _namePanel2;
	
	public SpriteText _idText;
	public SpriteText _idText2;
	public SpriteText _nickName;
	public SpriteText _nickName2;
	
	public GameObject _gcAlias;
	public GameObject _gcAlias2;
	
	/// <summary>
	/// Wait used after both the title step and the name step.
	/// </summary>
	public float _titleSetpTime;
	
	public float _rankStepTime;
	public float _rankTextAniTime;
	public float _bonusAppearTime;
	public float _bonusOpenAniTime;
	public float _moneyAniTime;
	
	public SpriteText _rankText;
	public SpriteText _rankText2;
	public PackedSprite _boxAni;
	public PackedSprite _boxAni2;
	public PackedSprite _dragonPointBoxAni;
	public PackedSprite _dragonPointBoxAni2;
	public float _rankAniTime;
	public SpriteText _moneyCount;
	public SpriteText _moneyCount2;
	public PackedSprite _arenaBonus;
	public PackedSprite _arenaBonus2;
	public PackedSprite _bonusHcIcon;
	public PackedSprite _bonusScIcon;
	public PackedSprite _bonusHcIcon2;
	public PackedSprite _bonusScIcon2;
	public SpriteText _titleText;
	public SpriteText _rankTitle;
	public SpriteText _rankTitle2;
	
	public ParticleSystem _boxFlash;
	public ParticleSystem _boxFlash2;
	
	/// <summary>
	/// Filled from the rank table and replaced in StartBonusOpenAni; only _bonusMoneyCount is
	/// credited to this player's profile, the other is display only.
	/// </summary>
	int _bonusMoneyCount;
	int _bonusMoneyCount2;
	int _totalScore;
	
	public UIButton _leftButton;
	public UIButton _middleButton;
	public HandControl _handControl;
	public SpriteText _tipsText;
	public PackedSprite _waitingIcon;
	
	/// <summary>
	/// Set at the end of SetupVictory. The SetButtonState(false) call at its start therefore reads
	/// the value left from the previous showing, while the final SetButtonState(true) reads the new
	/// one.
	/// </summary>
	bool _allStageCleared;
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null before this component wakes and
	/// after it is destroyed.
	/// </summary>
	private static MultiSummaryController _instance = null;
	public static MultiSummaryController Instance
	{
		get
		{
			return _instance;
		}
	}

	void  OnDestroy () 
	{
		_instance = null;
	}
	
	void Awake() 
	{
		_instance = this;
	}
	// Use this for initialization
	void Start ()
	{
		_titleText.Text = LanguageTextManager.GetString("IDS_SUMMARY_TITLE");
		_rankTitle.Text = LanguageTextManager.GetString("IDS_RANK");
		_rankTitle2.Text = LanguageTextManager.GetString("IDS_RANK");
		_tipsText.Text = string.Empty;
		
		_leftButton.Text = string.Empty;
		// Buttons call their target by method name: the left one calls GotoLobby here, while the
		// middle one calls GoToNext on CombatController.Instance.
		_leftButton.scriptWithMethodToInvoke = this;
		_leftButton.methodToInvoke = "GotoLobby";
		
		_middleButton.Text = LanguageTextManager.GetString("IDS_BUTTON_NEXT_LEVEL");
		_middleButton.scriptWithMethodToInvoke = CombatController.Instance;
		_middleButton.methodToInvoke = "GoToNext";
	}
	
	void Update()
	{
		// Turns 5 degrees per frame, so the spin speed follows the frame rate; it runs even while
		// the icon is hidden.
		_waitingIcon.transform.Rotate(Vector3.back, 5);
	}
	
	public void GotoInventory()
	{
		Hide();
		CombatController.Instance.BackInventory();
	}
	
	public void GotoSkill()
	{
		Hide();
		CombatController.Instance.GoToSkill();
	}
	
	public void GotoLobby()
	{
		// Both paths tell the other side to run OnRPCRemoteQuit before leaving: one sends a packet
		// naming CombatController's object and type, the other a Photon RPC to
		// PhotonTargets.Others. In either path DoToLobby runs even when multiplayer is off.
		if(VALMELORNetworkManager.UsingVALMELOR)
		{
			if(VALMELORNetworkManager.Instance.IsMultiplayerMode)
			{
				var packet = Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(
					Zenmetor.Plugins.ASocial.PlayGameServices.ParticipantID, 
					CombatController.Instance.gameObject.name, 
					CombatController.Instance.GetType().FullName,
					"OnRPCRemoteQuit"
					);
				packet.SendPacket();
			}	
			
			DoToLobby();
		}
		else
		{
			if(NetworkManager.Instance.IsMultiplayerEnabled)
				CombatController.Instance.PhotonView.RPC("OnRPCRemoteQuit", PhotonTargets.Others);
			
			DoToLobby();
		}
	}
	
	public void DoToLobby()
	{
		Hide();
		NetworkManager.Instance.IsShowDisconnectMsg = false;
		// In GC_INVITE_PHOTON_MODE it returns to the GC lobby; any other mode returns to the
		// store.
		if (NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
		{
			CombatController.Instance.BackToGCLobby();
		}
		else 
		{
			CombatController.Instance.BackToStore();
		}
	}
	
	public void ShowVictory()
	{
		// Setup runs before BringIn so the panel becomes visible with cleared content. The
		// delegate is registered first so AfterBringIn can start the animation when the bring-in
		// transition ends.
		CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.SUMMCOOP;
		IGMPadCtrlManager.Instance.CurPadCtrl = _handControl;
		_panel.AddTempTransitionDelegate(AfterBringIn);
		SetupVictory();
		_isShowing = true;
		_panel.BringIn();	
	}
	
	public void Hide()
	{
		IGMPadCtrlManager.Instance.CurPadCtrl = null;
		_isShowing = false;
		// Stops StartSummaryAni wherever it is; if this happens before StartBonusOpenAni finishes,
		// nothing is credited and the buttons stay as SetupVictory left them.
		StopAllCoroutines();
		_panel.Dismiss();
	}
	
	public void SetupVictory()
	{
		// Every sub-panel, icon and text is cleared so a reused screen starts empty; the later
		// animation steps bring them back one by one.
		SetButtonState(false);
		_titlePanel.Dismiss();
		_rankPanel.Dismiss();
		_bonusPanel.Dismiss();
		_rankTextPanel.Dismiss();
		_rankPanel2.Dismiss();
		_bonusPanel2.Dismiss();
		_rankTextPanel2.Dismiss();
		
		_namePanel.Dismiss();
		_namePanel2.Dismiss();
		
		_moneyCount.Text = string.Empty;
		_moneyCount2.Text = string.Empty;
		
		_bonusScIcon.Hide(true);
		_bonusHcIcon.Hide(true);
		_arenaBonus.Hide(true);
		
		_bonusScIcon2.Hide(true);
		_bonusHcIcon2.Hide(true);
		_arenaBonus2.Hide(true); 
		

		// Each column picks its reward display independently. A dragon level shows the dragon
		// point box in both columns. Otherwise a column shows the arena bonus only on an arena
		// level where that player's reward flag is set, and the box animation in every other case.
		// Example: arena level, CanSelf true, CanOther false gives the arena bonus on the left and
		// the box on the right.
		bool isDragon = CombatController.Instance.IsDragonLevel();
		bool isArena = CombatController.Instance.IsArenaLevel()
			&& GameManager.Instance.CanSelfGetArenaReward;
		bool isArena2 = CombatController.Instance.IsArenaLevel()
			&& GameManager.Instance.CanOtherGetArenaReward;
		
		if (!isDragon) 
		{
			if (isArena)
			{
				_boxAni.Hide(true);
				_arenaBonus.Hide(false);
			}
			else
			{
				_boxAni.Hide(false);
			}
			_dragonPointBoxAni.Hide(true);
			
			_dragonPointBoxAni2.Hide(true);
			if (isArena2)
			{
				_boxAni2.Hide(true);
				_arenaBonus2.Hide(false);
			}
			else
			{
				_boxAni2.Hide(false);
			}
		}
		else
		{
			_dragonPointBoxAni.Hide(false);
			_boxAni.Hide(true);
			
			_dragonPointBoxAni2.Hide(false);
			_boxAni2.Hide(true);
		}
		
		_rankText.Text = string.Empty;
		_rankText2.Text = string.Empty;
		
		_idText.Text = string.Empty;
		_idText2.Text = string.Empty;
		_nickName.Text = string.Empty;
		_nickName2.Text = string.Empty;
		
		ResetGCName();
		
		_boxAni.StopAnim();
		_boxAni2.StopAnim();
		_dragonPointBoxAni.StopAnim();
		_dragonPointBoxAni2.StopAnim();
		
		int timeScore;
		int combatScore;
        int maxDropProbabilityScore;
        int minddleCharSkillLvScore;
		int timeLimit;
		// Only _totalScore and _rank are kept from the out values. Under GC_INVITE_PHOTON_MODE in
		// Multiplay only the GC host writes the level rank; every other case always writes it.
		GameManager.Instance.CountFinalScore(out timeScore, out combatScore, out maxDropProbabilityScore, out minddleCharSkillLvScore, out _totalScore, out _rank,out timeLimit);
		
		if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay && NetworkManager.Instance._multiConnMode == 
			NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
		{
			if(NetworkManager.Instance._isGCHost)
			{
				GameManager.Instance.PlayerProfile.ChangeLevelRank(GameManager.Instance.SelectedStageId,_rank);
			}
		}
		else 
		{
			GameManager.Instance.PlayerProfile.ChangeLevelRank(GameManager.Instance.SelectedStageId,_rank);
		}
		GetOtherPlayerInfo();
		
		string levelIdOfNextLevel = GameManager.Instance.LevelManager.GetNextLevel(GameManager.Instance.SelectedStageId);
		// GetNextLevel returning the current stage id is taken as the last stage being cleared;
		// SetButtonState then hides the next-level button.
		_allStageCleared = GameManager.Instance.SelectedStageId.Equals(levelIdOfNextLevel);
	}
	
	public void AfterBringIn(UIPanelBase panel, EZTransition transition)
	{
		StartCoroutine(StartSummaryAni());
	}
	
	/// <summary>
	/// Walks every object tagged Player and fills the second column from each one that is not
	/// IsMine, so with several such players the last one wins. If none is found, _rank2 keeps the
	/// value it already held.
	/// </summary>
	void GetOtherPlayerInfo()
	{
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
    	
		foreach(GameObject item in players)
		{
			PlayerWarrior player = item.GetComponent<PlayerWarrior>();
			if(!player.IsMine)
			{
				_rank2 = player.Rank;
				_rankText2.Text = _rank2;
				_bonusMoneyCount2 = GetBonus(_rank2);
				// Written while the bonus panel is dismissed; StartBonusOpenAni recomputes and
				// rewrites this text before it is seen.
				_moneyCount2.Text = LanguageTextManager.GetString("IDS_BONUS") + _bonusMoneyCount2.ToString();
				if(_gcAlias2 != null)
				{
					_gcAlias2.renderer.enabled = false;
				}
				_nickName2.Text = NetworkManager.Instance.GetPlayerNameFull(player._NickName);
			}
		}
	}
	
	
	/// <summary>
	/// True from ShowVictory until Hide.
	/// </summary>
	private bool _isShowing = false;
	public bool IsShowing
	{
		get
		{
			return _isShowing;
		}	
	}
	
	/// <summary>
	/// _rank comes from CountFinalScore and _rank2 from the remote PlayerWarrior. The animation
	/// steps read both later, so SetupVictory must run before StartSummaryAni.
	/// </summary>
	string _rank = string.Empty;
	string _rank2 = string.Empty;
	
	
	/// <summary>
	/// The left button follows show. The middle button shows only on the server side; a client
	/// instead gets the waiting icon and the wait-for-host tip. The tip text is set even when show
	/// is false, though the icon then stays hidden. A cleared final stage overrides both sides: the
	/// middle button and icon are hidden and the all-cleared tip shows.
	/// </summary>
	public void SetButtonState(bool show)
	{
		_leftButton.Hide(!show);
		if(VALMELORNetworkManager.UsingVALMELOR)
		{
			if(VALMELORNetworkManager.Instance.IsServer)
			{
				_middleButton.Hide(!show);
				_waitingIcon.Hide(true);
				_tipsText.Text = string.Empty;
			}
			else
			{
				_middleButton.Hide(true);
				_waitingIcon.Hide(!show);
				_tipsText.Text = LanguageTextManager.GetString("IDS_MULTI_WAIT_HOST");
			}
			
			if(_allStageCleared)
			{
				_middleButton.Hide(true);
				_waitingIcon.Hide(true);
				_tipsText.Text = LanguageTextManager.GetString("IDS_ALL_LEVEL_CLEARED");
			}	
		}
		else
		{
			if(NetworkManager.Instance._isServer)
			{
				_middleButton.Hide(!show);
				_waitingIcon.Hide(true);
				_tipsText.Text = string.Empty;
			}
			else
			{
				_middleButton.Hide(true);
				_waitingIcon.Hide(!show);
				_tipsText.Text = LanguageTextManager.GetString("IDS_MULTI_WAIT_HOST");
			}
			
			if(_allStageCleared)
			{
				_middleButton.Hide(true);
				_waitingIcon.Hide(true);
				_tipsText.Text = LanguageTextManager.GetString("IDS_ALL_LEVEL_CLEARED");
			}	
		}
	}
	
	IEnumerator StartSummaryAni()
	{
		// Unity objects convert to bool, so the reset runs only when a packet manager exists.
		if (MultiplayerPacketManager.Instance)
		{
			MultiplayerPacketManager.Instance.Reset();
		}
		
		SoundManager.Instance.PlaySoundEffect("ui_summary_victory");		
		// Each step yields on its nested coroutine, so the steps run strictly one after another,
		// each ending with its own wait.
		yield return StartCoroutine(StartTitleAni());
		
		yield return StartCoroutine(StartNameAni());
		
		yield return StartCoroutine(StartRankAni());
		SoundManager.Instance.PlaySoundEffect("ui_summary_rank");
		yield return StartCoroutine(StartRankTextAni());
		
		
		yield return StartCoroutine(StartBonusAppearAni());
		SoundManager.Instance.PlaySoundEffect("ui_summary_bonus");
		yield return StartCoroutine(StartBonusOpenAni());
		
		// Runs only after rewards are computed, then enables the buttons and marks combat as
		// finished.
		CombatController.Instance.AlertAddItemToInventory();
		
		SetButtonState(true);
		_handControl.SetIcon();
		
		IntentionManager.Instance.isCombatFinish = true;
		IntentionManager.Instance.onExitCombat();
	}
	
	IEnumerator StartNameAni()
	{
		// The local player is labeled 1P when its _NID is 0 and 2P otherwise, and the other column
		// gets the opposite label.
		if(CombatController.Instance.PlayerController._NID == 0)
		{
			_idText.Text = "1P";
			_idText2.Text = "2P";
		}
		else
		{
			_idText.Text = "2P";
			_idText2.Text = "1P";
		}
		
		if(_gcAlias != null)
		{
			_gcAlias.renderer.enabled = false;
		}
		_nickName.Text = NetworkManager.Instance.GetPlayerNameFull(CombatController.Instance.PlayerController._NickName);
		
		_namePanel.BringIn();
		_namePanel2.BringIn();
		
		yield return new WaitForSeconds(_titleSetpTime);
	}
	IEnumerator StartTitleAni()
	{
		_titlePanel.BringIn();
		yield return new WaitForSeconds(_titleSetpTime);
	}
	
	IEnumerator StartRankAni()
	{
		_rankPanel.BringIn();
		_rankPanel2.BringIn();
		yield return new WaitForSeconds(_rankStepTime);
	}
	
	IEnumerator StartRankTextAni()
	{
		// Shows the ranks stored during SetupVictory and GetOtherPlayerInfo.
		_rankText.Text = _rank;
		_rankText2.Text = _rank2;
		
		_rankTextPanel.BringIn();
		_rankTextPanel2.BringIn();
		
		yield return new WaitForSeconds(_rankTextAniTime);
	}
	
	IEnumerator StartBonusAppearAni()
	{
		_bonusPanel.BringIn();
		_bonusPanel2.BringIn();
		yield return new WaitForSeconds(_bonusAppearTime);
	}
	
	/// <summary>
	/// Repeats SetupVictory's visibility choice and this time plays the box animations. It waits
	/// _bonusOpenAniTime before any amount is computed or credited.
	/// </summary>
	IEnumerator StartBonusOpenAni()
	{
		bool isDragon = CombatController.Instance.IsDragonLevel();
		int index = BossRushManager.Instance.getIndex(GameManager.Instance.SelectedStageId);
		bool isArena = CombatController.Instance.IsArenaLevel()
			&& GameManager.Instance.CanSelfGetArenaReward;
		bool isArena2 = CombatController.Instance.IsArenaLevel()
			&& GameManager.Instance.CanOtherGetArenaReward;

		if (!isDragon) 
		{
			_dragonPointBoxAni.Hide(true);
			if (isArena)
			{
				_boxAni.Hide(true);
				_arenaBonus.Hide(false);
			}
			else
			{
				_boxAni.Hide(false);
				_boxAni.PlayAnim(0);
				_arenaBonus.Hide(true);
			}
			
			_dragonPointBoxAni2.Hide(true);
			if (isArena2)
			{
				_boxAni2.Hide(true);
				_arenaBonus2.Hide(false);
			}
			else
			{
				_boxAni2.Hide(false);
				_boxAni2.PlayAnim(0);
				_arenaBonus2.Hide(true);
			}
		}
		else
		{
			_dragonPointBoxAni.Hide(false);
			_boxAni.Hide(true);
			_dragonPointBoxAni.PlayAnim(0);
			
			_dragonPointBoxAni2.Hide(false);
			_boxAni2.Hide(true);
			_dragonPointBoxAni2.PlayAnim(0);
		}
		
		_boxFlash.Play();
		_boxFlash2.Play();
		yield return new WaitForSeconds(_bonusOpenAniTime);
		// Rank-table amounts; the arena branch replaces them below.
		_bonusMoneyCount = GetBonus(_rank);
		_bonusMoneyCount2 = GetBonus(_rank2);
		
		if (!isDragon) 
		{
			bool isHc = false;
			if ( isArena ) 
			{
				// The arena reward comes from BossRushManager by stage index, and isHc reports its
				// kind. It is scaled by the promotion when IsArenaPromotion is set, then by a
				// hard-mode multiplier picked by isHc. The int cast truncates: 100 times 1.25
				// gives 125, and 101 times 1.25 gives 126.
				_bonusMoneyCount = BossRushManager.Instance.getReward(out isHc, index);
				PromotionData  pd = PromotionManager.Instance.getPromotionData("Multiple_boss_rush_reward");
				if(GameManager.Instance.IsArenaPromotion)
				{
					_bonusMoneyCount = pd.scaleInt(_bonusMoneyCount);
				}
				if(GameManager.Instance.IsHardMode)
				{
					_bonusMoneyCount = (int)(_bonusMoneyCount * (isHc? GameManager.Instance.LateGameConst.HARD_MODE_HC_TIMES: GameManager.Instance.LateGameConst.HARD_MODE_BOSS_RUSH_SC_TIMES));
				}
				_moneyCount.Text = _bonusMoneyCount.ToString();
				// When isHc is true the Sc icon hides and the Hc icon shows; otherwise the
				// reverse.
				_bonusScIcon.Hide(isHc);
				_bonusHcIcon.Hide(!isHc);							
				// Only the local amount is credited: the isHc path goes through GWalletHelper with
				// Hc tracking, the other through AddSoftCurrency with Sc tracking.
				if (isHc) 
				{
					PopupManager.Instance.ShowHcScPopup( _bonusMoneyCount, 0, _boxAni.transform.position);
									
					GWalletHelper.AddCurrency(_bonusMoneyCount, "CREDIT_IN_GAME_AWARD", "Boss Rush Bonus");
					PluginManager.Instance.trackGainHc("HC_GAME", _bonusMoneyCount);
				}
				else 
				{
					PopupManager.Instance.ShowHcScPopup( 0, _bonusMoneyCount, _boxAni.transform.position);
					
					GameManager.Instance.PlayerProfile.AddSoftCurrency(_bonusMoneyCount, false);
					PluginManager.Instance.trackGainSc("boss_rush", _bonusMoneyCount);
				}
			}
			else 
			{
				// Non-arena: in hard mode the rank bonus is multiplied by HARD_MODE_REWARD_TIMES
				// and truncated, then credited through AddSoftCurrency.
				if(GameManager.Instance.IsHardMode)
				{
					_bonusMoneyCount = (int)(_bonusMoneyCount * GameManager.Instance.LateGameConst.HARD_MODE_REWARD_TIMES);
				}
				_moneyCount.Text = LanguageTextManager.GetString("IDS_BONUS") + _bonusMoneyCount.ToString();
				GameManager.Instance.PlayerProfile.AddSoftCurrency(_bonusMoneyCount, false);
			}
			
			// The other player's amount is computed the same way but only displayed, never
			// credited or tracked; getReward overwrites isHc first.
			if ( isArena2 ) 
			{
				_bonusMoneyCount2 = BossRushManager.Instance.getReward(out isHc, index);
				PromotionData  pd = PromotionManager.Instance.getPromotionData("Multiple_boss_rush_reward");
				if(GameManager.Instance.IsArenaPromotion)
				{
					_bonusMoneyCount2 = pd.scaleInt(_bonusMoneyCount2);
				}
				if(GameManager.Instance.IsHardMode)
				{
					_bonusMoneyCount2= (int)(_bonusMoneyCount2 * (isHc?GameManager.Instance.LateGameConst.HARD_MODE_HC_TIMES:GameManager.Instance.LateGameConst.HARD_MODE_BOSS_RUSH_SC_TIMES));
				}
				_moneyCount2.Text = _bonusMoneyCount2.ToString();
				_bonusScIcon2.Hide(isHc);
				_bonusHcIcon2.Hide(!isHc);							
			}
			else 
			{
				if(GameManager.Instance.IsHardMode)
				{
					_bonusMoneyCount2 = (int)(_bonusMoneyCount2 * GameManager.Instance.LateGameConst.HARD_MODE_REWARD_TIMES);
				}
				_moneyCount2.Text = LanguageTextManager.GetString("IDS_BONUS") + _bonusMoneyCount2.ToString();
			}		
		}
		else 
		{
			string levelId = GameManager.Instance.SelectedStageId;
			// The stage award is split by the local player's damage share, read at its _NID.
			// Truncation puts the remainder on the other side: 100 points at a share of 0.555
			// gives 55 self and 45 other. Hard mode then scales each part separately, and only the
			// self part is added to DragonPoint.
			int dragonPointAwarded = GameManager.Instance.GetDragonPointAward(levelId, 
																				"A", 
																				true);
			
			int nId = CombatController.Instance.PlayerController._NID;
			float damagePercentSelf = CombatController.Instance.DamagePercentFromPlayer[nId];
			int dragonPointAwardedSelf = (int)(dragonPointAwarded * damagePercentSelf);
			int dragonPointAwardedOther = dragonPointAwarded - dragonPointAwardedSelf;
			
		
			if(GameManager.Instance.IsHardMode)
			{
				dragonPointAwardedSelf = (int)(dragonPointAwardedSelf * GameManager.Instance.LateGameConst.HARD_MODE_REWAN_TIMES);
				dragonPointAwardedOther = (int)(dragonPointAwardedOther * GameManager.Instance.LateGameConst.HARD_MODE_REWAN_TIMES);
			}
			_moneyCount.Text = LanguageTextManager.GetString("IDS_DRAGON_POINT_SUMMARY") + " " + dragonPointAwardedSelf.ToString();
			_moneyCount2.Text = LanguageTextManager.GetString("IDS_DRAGON_POINT_SUMMARY") + " " + dragonPointAwardedOther.ToString();
			
			GameManager.Instance.PlayerProfile.DragonPoint += dragonPointAwardedSelf;
			CombatController.Instance.ReportDragonPointLeaderboard();
		}
	}
	
	/// <summary>
	/// Matches exact rank strings D through S to their configured amounts; any other string, empty
	/// or lowercase included, yields 0.
	/// </summary>
	public int GetBonus(string rank)
	{
		int bonus = 0;
		switch(rank)
		{
			case "D" :
				bonus = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_D;
				break;
			case "C" :
				bonus = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_C;
				break;
			case "B" :
				bonus = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_B;
				break;
			case "A" :
				bonus = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_A;
				break;
			case "S" :
				bonus = GameManager.Instance.LateGameConst.SUMMARY_AWARD_MONEY_RANK_S;
				break;
		}
		return bonus; 
	}
	
	void ResetGCName()
	{
		// Destroys the main texture of each alias renderer's shared material when one is set.
		// Because it is the shared material, every renderer using that material loses the texture.
		Texture tempTexture = _gcAlias.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex");
		if(tempTexture != null)
		{
			Destroy(tempTexture);
			tempTexture = null;
		}
		
		tempTexture = _gcAlias2.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex");
		if(tempTexture != null)
		{
			Destroy(tempTexture);
			tempTexture = null;
		}
	}
}
