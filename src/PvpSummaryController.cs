/*
 * Drives the end-of-match PvP summary screen. SetupVictory reads both players' results from
 * PvPManager and fills the labels. ShowVictory brings the panel in and registers AfterBringIn,
 * which starts the StartSummaryAni coroutine. That coroutine brings in each sub-panel of pnls in
 * order, waiting intervals[i] after each one. For the score-change panels it runs
 * ApplyChangeToRankScore and learns when that finishes through the shared finishApplyChange flag.
 * When the sequence ends the return button appears, and Escape or the button calls GoBack, which
 * hides the screen and goes to the lobby that matches the network mode.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PvpSummaryController : MonoBehaviour
{
	public UIPanel _pnl_this;
	
	public SpriteText _txt_title;
	public SpriteText _txt_resultP1;
	public SpriteText _txt_resultP2;
	public SpriteText _txt_resultScoreP1;
	public SpriteText _txt_resultScoreP2;
	public SpriteText _txt_resultChangeScoreP1;
	public SpriteText _txt_resultChangeScoreP2;
	public SpriteText _txt_resultPowerP1;
	public SpriteText _txt_resultPowerP2;
	public SpriteText _txt_idP1;
	public SpriteText _txt_idP2;
	public SpriteText _txt_nicknameP1;
	public SpriteText _txt_nicknameP2;
	public SpriteText _txt_moneyP1;
	public SpriteText _txt_moneyP2;
	public SpriteText _txt_streakCountP1;
	public SpriteText _txt_streakCountP2;
	public SpriteText _txt_streakBonusP1;
	public SpriteText _txt_streakBonusP2;
	public SpriteText _tipsText;
	
	public SpriteText _lbl_resultScoreP1;
	public SpriteText _lbl_resultScoreP2;
	public SpriteText _lbl_resultScoreChangeP1;
	public SpriteText _lbl_resultScoreChangeP2;
	public SpriteText _lbl_resultPowerP1;
	public SpriteText _lbl_resultPowerP2;
	public SpriteText _lbl_resultStreakBonusP1;
	public SpriteText _lbl_resultStreakBonusP2;

	public PackedSprite _pckSpr_bonusBoxP1;
	public PackedSprite _pckSpr_bonusBoxP2;
	
	public PackedSprite _pckSpr_resultWinBGP1;
	public PackedSprite _pckSpr_resultWinBGP2;
	public PackedSprite _pckSpr_resultLoseBGP1;
	public PackedSprite _pckSpr_resultLoseBGP2;
	public PackedSprite _pckSpr_resultDrawBGP1;
	public PackedSprite _pckSpr_resultDrawBGP2;
	public PackedSprite _waitingIcon;

	public UIButton _btn_left;
	/// <summary>
	/// Delay in seconds after each entry of pnls, indexed in parallel with it, so it needs at least
	/// as many entries as pnls.
	/// </summary>
	public float[] intervals;

	/// <summary>
	/// Sub-panels revealed one after another by StartSummaryAni. SetupVictory dismisses each of
	/// them so the sequence replays from an empty screen. Panels are recognised by comparing their
	/// GameObject names with the pnlName_ fields.
	/// </summary>
	[HideInInspector] public List<UIPanel> pnls = new List<UIPanel>();

	public GameObject _gcAlias;
	public GameObject _gcAlias2;
	
	public GCUI _gcName1;
	public GCUI _gcName2;
	/// <summary>
	/// P1 fields hold the local player's results and P2 fields the opponent's, whichever network
	/// slot each occupies. _resultP1 first holds the raw "win"/"lose" string and is then replaced
	/// by localized text.
	/// </summary>
	string _resultP1 = string.Empty;
	string _resultP2 = string.Empty;
	int _bonusMoneyP1;
	int _bonusMoneyP2;
	int _resultScoreP1;
	/// <summary>
	/// Orgn scores are rank scores from before the match; the _resultScore fields are the scores
	/// after it, including the streak bonus.
	/// </summary>
	int _resultOrgnScoreP1;
	int _resultOrgnScoreP2;
	int _resultScoreP2;
	int _resultPowerP1;
	int _resultPowerP2;
	int _resultRankP1;
	int _resultRankP2;
	float _resultRateP1;
	float _resultRateP2;
	int _resultStreakP1;
	int _resultStreakP2;
	int _resultStreakBonusP1;
	int _resultStreakBonusP2;
	int _totalScore;
	/// <summary>
	/// Set only at the end of StartSummaryAni, so Escape cannot leave the screen while the
	/// animation is still running.
	/// </summary>
	bool _isShowingVictory = false;
    bool _allStageCleared = false;
	public Color colorResultTextWin;
	public Color colorResultTextLose;
	public Color colorResultTextDraw;
	public ParticleSystem _parSys_bonusFlashP1;
	public ParticleSystem _parSys_bonusFlashP2;

	private bool _isShowing = false;
	
	[Header("rank score changing related")]
	public int scoreDelta = 1;
	public float scoreChangeInterval = 0.05f;
	/// <summary>
	/// Vertical distance the score text jumps on each tick, alternating up and down.
	/// </summary>
	public float scoreVacilateOffset = 1f;
	public Color scoreColorIncrease = Color.green;
	public Color scoreColorDecrease = Color.red;

	public bool IsShowing
	{
		get
		{
			return _isShowing;
		}
	}

	private HandControl _handControl;

	public string pnlName_result;
	public string pnlName_scoreChange;
	public string pnlName_streakScoreChange;
	public string pnlName_bonus1;
	public string pnlName_bonus2;
	public string pnlName_boxAnim;
    public float interval_boxAnim;

	/// <summary>
	/// Handshake between StartSummaryAni and ApplyChangeToRankScore: the animation polls it every
	/// frame until the counting coroutine sets it true.
	/// </summary>
	private bool finishApplyChange = false;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null while no summary component
	/// exists.
	/// </summary>
	static PvpSummaryController _instance = null;
	public static PvpSummaryController Instance
	{
		get
		{
			return _instance;
		}
	}
	void OnDestroy()
	{
		_instance = null;
	}
	
	void Awake()
	{
		_instance = this;
		_handControl = this.GetComponent<HandControl>();
	}
	
	void Start()
	{
		_txt_title.Text = LanguageTextManager.GetString("IDS_PVPSUMMTITLE");
		_tipsText.Text = "";
		_btn_left.Text = LanguageTextManager.GetString("IDS_PVPSUMMRETURN");
		_btn_left.scriptWithMethodToInvoke = this;
		_btn_left.methodToInvoke = "OnBtnClicked_LeftButton";
	}
	
	void Update()
	{
		// Rotates by a fixed 5 degrees per frame, so the spin speed follows the frame rate.
		_waitingIcon.transform.Rotate(Vector3.back, 5f);

		// Escape only acts once the summary sequence has finished.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (_isShowingVictory)
			{
				GoBack();
			}
		}
	}
	
	public void OnBtnClicked_LeftButton()
	{
		GoBack();
	}

	/// <summary>
	/// Hides first, which also stops any running summary coroutines, then returns to a lobby. In GC
	/// invite mode that is the Game Center lobby; otherwise, when PvP is enabled, it is the
	/// practice or PvP lobby. The VALMELOR reset runs in every mode whenever that manager is in
	/// use.
	/// </summary>
	public void GoBack()
	{
		Hide();
		NetworkManager.Instance.IsShowDisconnectMsg = false;
		if (NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
		{
			CombatController.Instance.BackToGCLobby();
		}
		else if( NetworkManager.Instance.IsPVPEnabled )
		{
			_isShowingVictory = false;
			if (PvPManager.Instance.IsPractice)
			{
				CombatController.Instance.BackToPracticeLobby();
			}
			else
			{
				CombatController.Instance.BackToPvpLobby();
			}
		}

		if (VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance)
		{
			VALMELORNetworkManager.Instance.Reset();
		}
	}
	
	/// <summary>
	/// AfterBringIn is registered before BringIn so the animation starts only after the panel
	/// transition completes. SetupVictory fills the labels before the panel becomes visible, and
	/// input is then routed to this object's HandControl.
	/// </summary>
	public void ShowVictory()
	{
		_pnl_this.AddTempTransitionDelegate(AfterBringIn);
		
		SetupVictory();
		_isShowing = true;
		
		if (CombatController.Instance._pauseWindow.IsShowing())
		{
			CombatController.Instance._pauseWindow.MoveOut();
		}

		_pnl_this.BringIn();

		NetworkManager.Instance.IsShowDisconnectMsg = false;
		NetworkManager.Instance.IsMultiplayerEnabled = false;
		IGMPadCtrlManager.Instance.CurPadCtrl = _handControl;
	}
	/// <summary>
	/// StopAllCoroutines halts both the summary sequence and any score counting. Hiding
	/// mid-animation therefore leaves the scores where they stopped and skips the steps at the end
	/// of the sequence.
	/// </summary>
	public void Hide()
	{
		_isShowing = false;
		StopAllCoroutines();
		_pnl_this.Dismiss();
	}
	
	/// <summary>
	/// Resets every widget to a blank state, then loads both players' values from PvPManager and
	/// the local profile and writes them out. Calling it again redraws the whole screen.
	/// </summary>
	public void SetupVictory()
	{
		SetButtonState(false);
		_isShowingVictory = false;

		foreach (UIPanel pnl in pnls)
		{
			pnl.Dismiss();
		}

		// All six result backgrounds are turned off here; the win, lose or draw branch below turns
		// one per side back on.
		_pckSpr_resultWinBGP1.gameObject.SetActive(false);
		_pckSpr_resultWinBGP2.gameObject.SetActive(false);
		_pckSpr_resultLoseBGP1.gameObject.SetActive(false);
		_pckSpr_resultLoseBGP2.gameObject.SetActive(false);
		_pckSpr_resultDrawBGP1.gameObject.SetActive(false);
		_pckSpr_resultDrawBGP2.gameObject.SetActive(false);
		_pckSpr_bonusBoxP1.Hide(true);
		_pckSpr_bonusBoxP2.Hide(true);

		_pckSpr_bonusBoxP1.StopAnim();
		_pckSpr_bonusBoxP2.StopAnim();
		
		_txt_moneyP1.Text = LanguageTextManager.GetString("IDS_PVPSUMMNOTAVAILABLE");
		_txt_moneyP2.Text = LanguageTextManager.GetString("IDS_PVPSUMMNOTAVAILABLE");

		_lbl_resultScoreP1.Text = LanguageTextManager.GetString("IDS_PVPSUMMLBLRANKSCORE");//1p score
		_lbl_resultScoreP2.Text = LanguageTextManager.GetString("IDS_PVPSUMMLBLRANKSCORE");//2p score
		_lbl_resultScoreChangeP1.Text = LanguageTextManager.GetString("IDS_PVPSUMMLBLRANKSCORECHANGE");//1p score
		_lbl_resultScoreChangeP2.Text = LanguageTextManager.GetString("IDS_PVPSUMMLBLRANKSCORECHANGE");//2p score
		_lbl_resultPowerP1.Text = LanguageTextManager.GetString("IDS_PVPSUMMLBLPOWERSCORE");//power score 1p
		_lbl_resultPowerP2.Text = LanguageTextManager.GetString("IDS_PVPSUMMLBLPOWERSCORE");//power score 2p
		_lbl_resultStreakBonusP1.Text = LanguageTextManager.GetString("IDS_PVPSUMMLBLSTREAKBONUS");//streakbonus score 1p
		_lbl_resultStreakBonusP2.Text = LanguageTextManager.GetString("IDS_PVPSUMMLBLSTREAKBONUS");//streakbonus score 2p

		// These texts are cleared because values are later appended with +=. Without this, a
		// second showing would add onto the old text.
		_txt_resultP1.Text = string.Empty;
		_txt_resultP2.Text = string.Empty;
		_txt_resultScoreP1.Text = string.Empty;
		_txt_resultScoreP2.Text = string.Empty;
		_txt_resultChangeScoreP1.Text = string.Empty;
		_txt_resultChangeScoreP2.Text = string.Empty;
		_txt_resultPowerP1.Text = string.Empty;
		_txt_resultPowerP2.Text = string.Empty;
		_txt_idP1.Text = string.Empty;
		_txt_idP2.Text = string.Empty;
		_txt_nicknameP1.Text = string.Empty;
		_txt_nicknameP2.Text = string.Empty;
		_txt_streakBonusP1.Text = string.Empty;
		_txt_streakBonusP2.Text = string.Empty;
		_txt_streakCountP1.Text = string.Empty;
		_txt_streakCountP2.Text = string.Empty;
		_tipsText.Text = LanguageTextManager.GetString("IDS_PVPSUMMBATTLEFINISHED");

		ResetGCName();

		_resultScoreP1 = PvPManager.Instance.RankScore;
		_resultOrgnScoreP1 = PvPManager.Instance.orgnScore;
		_resultPowerP1 = PvPManager.Instance.PowerScore;
		_resultP1 = PvPManager.Instance.MatchReultString;
		_bonusMoneyP1 = PvPManager.Instance.scBonus;
		_resultStreakBonusP1 = PvPManager.Instance.SelfStreakBonus;
		_resultStreakP1 = GameManager.Instance.PlayerProfile.PvPWinningStreak;

		_resultOrgnScoreP2 = PvPManager.Instance.OtherOrgnScore;
		_resultScoreP2 = PvPManager.Instance.OtherRankScore;
		_resultPowerP2 = PvPManager.Instance.OtherPowerScore;
		_bonusMoneyP2 = PvPManager.Instance.otherScBonus;
		_resultStreakBonusP2 = PvPManager.Instance.OtherStreakBonus;
        _resultStreakP2 = PvPManager.Instance.OtherWinningStreak;

		// The network id decides only the 1P/2P tags; the P1 widgets always show the local player.
		if (CombatController.Instance.PlayerController._NID == 0)
		{
			_txt_idP1.Text = "1P";
			_txt_idP2.Text = "2P";
		}
		else//2p
		{
			_txt_idP1.Text = "2P";
			_txt_idP2.Text = "1P";
		}

		// Any result other than "win" or "lose" counts as a draw, which uses the lose background
		// on both sides. A streak count is shown only for the winner, and only from a streak of 2
		// upward.
		if (_resultP1 == "win")
		{
			_resultP1 = LanguageTextManager.GetString("IDS_PVPSUMMWIN");
			_resultP2 = LanguageTextManager.GetString("IDS_PVPSUMMLOSE");
			_pckSpr_resultWinBGP1.gameObject.SetActive(true);
			_pckSpr_resultLoseBGP2.gameObject.SetActive(true);
			_txt_resultP1.Color = colorResultTextWin;
			_txt_resultP2.Color = colorResultTextLose;
            if (_resultStreakP1 > 1)
            {
                _txt_streakCountP1.Hide(false);
            }
            else
            {
                _txt_streakCountP1.Hide(true);
            }
            _txt_streakCountP2.Hide(true);
		}
		else if (_resultP1 == "lose")
		{
			_resultP1 = LanguageTextManager.GetString("IDS_PVPSUMMLOSE");
			_resultP2 = LanguageTextManager.GetString("IDS_PVPSUMMWIN");
			_pckSpr_resultWinBGP2.gameObject.SetActive(true);
			_pckSpr_resultLoseBGP1.gameObject.SetActive(true);
			_txt_resultP1.Color = colorResultTextLose;
			_txt_resultP2.Color = colorResultTextWin;
            _txt_streakCountP1.Hide(true);
            if (_resultStreakP2 > 1)
            {
                _txt_streakCountP2.Hide(false);
            }
            else
            {
                _txt_streakCountP2.Hide(true);
            }
		}
		else
		{
			_resultP1 = LanguageTextManager.GetString("IDS_PVPSUMMDRAW");
			_resultP2 = LanguageTextManager.GetString("IDS_PVPSUMMDRAW");
			_pckSpr_resultLoseBGP1.gameObject.SetActive(true);
			_pckSpr_resultLoseBGP2.gameObject.SetActive(true);
			_txt_resultP1.Color = colorResultTextDraw;
			_txt_resultP2.Color = colorResultTextDraw;
            _txt_streakCountP1.Hide(true);
            _txt_streakCountP2.Hide(true);
		}
		_txt_resultP1.Text += _resultP1;
		_txt_resultP2.Text += _resultP2;
		_txt_resultScoreP1.Text += _resultOrgnScoreP1.ToString();
		_txt_resultScoreP2.Text += _resultOrgnScoreP2.ToString();
		// Change excluding the streak bonus. For example, rank score 1030, original 1000 and bonus
		// 10 give +20. The sign is written separately from the absolute value, so -15 shows as
		// "-15".
		int high = (_resultScoreP1 - _resultOrgnScoreP1 - _resultStreakBonusP1);
		int low = (_resultScoreP2 - _resultOrgnScoreP2 - _resultStreakBonusP2);
		_txt_resultChangeScoreP1.Text += (high >= 0 ? "+" : "-") + Mathf.Abs(high).ToString();
		_txt_resultChangeScoreP2.Text += (low >= 0 ? "+" : "-") + Mathf.Abs(low).ToString();
		_txt_resultPowerP1.Text += _resultPowerP1.ToString();
		_txt_resultPowerP2.Text += _resultPowerP2.ToString();
		_txt_moneyP1.Text = LanguageTextManager.GetString("IDS_BONUS") + _bonusMoneyP1.ToString();
		_txt_moneyP2.Text = LanguageTextManager.GetString("IDS_BONUS") + _bonusMoneyP2.ToString();
		_txt_streakBonusP1.Text = _resultStreakBonusP1.ToString();
		_txt_streakBonusP2.Text = _resultStreakBonusP2.ToString();
		// IDS_PVPSTREAKCOUNT is used as a format string with the streak count as its argument; the
		// bonus is appended in parentheses.
		_txt_streakCountP1.Text = string.Format(LanguageTextManager.GetString("IDS_PVPSTREAKCOUNT"), _resultStreakP1) + "(+" + _resultStreakBonusP1 + ")";
		_txt_streakCountP2.Text = string.Format(LanguageTextManager.GetString("IDS_PVPSTREAKCOUNT"), _resultStreakP2) + "(+" + _resultStreakBonusP2 + ")";
		// Practice matches get no rank or streak display, so those labels and values are turned
		// off. Otherwise they are turned back on, in case an earlier practice match hid them.
		if (PvPManager.Instance.IsPractice)
		{
			_txt_resultScoreP1.gameObject.SetActive(false);
			_txt_resultScoreP2.gameObject.SetActive(false);
			_txt_resultChangeScoreP1.gameObject.SetActive(false);
			_txt_resultChangeScoreP2.gameObject.SetActive(false);
			_lbl_resultScoreP1.gameObject.SetActive(false);
			_lbl_resultScoreP2.gameObject.SetActive(false);
			_lbl_resultScoreChangeP1.gameObject.SetActive(false);
			_lbl_resultScoreChangeP2.gameObject.SetActive(false);
			_txt_streakCountP1.gameObject.SetActive(false);
			_txt_streakCountP2.gameObject.SetActive(false);
			_txt_streakBonusP1.gameObject.SetActive(false);
			_txt_streakBonusP2.gameObject.SetActive(false);
			_lbl_resultStreakBonusP1.gameObject.SetActive(false);
			_lbl_resultStreakBonusP2.gameObject.SetActive(false);
		}
		else
		{
			_txt_resultScoreP1.gameObject.SetActive(true);
			_txt_resultScoreP2.gameObject.SetActive(true);
			_txt_resultChangeScoreP1.gameObject.SetActive(true);
			_txt_resultChangeScoreP2.gameObject.SetActive(true);
			_lbl_resultScoreP1.gameObject.SetActive(true);
			_lbl_resultScoreP2.gameObject.SetActive(true);
			_lbl_resultScoreChangeP1.gameObject.SetActive(true);
			_lbl_resultScoreChangeP2.gameObject.SetActive(true);
			_txt_streakCountP1.gameObject.SetActive(true);
			_txt_streakCountP2.gameObject.SetActive(true);
			_txt_streakBonusP1.gameObject.SetActive(true);
			_txt_streakBonusP2.gameObject.SetActive(true);
			_lbl_resultStreakBonusP1.gameObject.SetActive(true);
			_lbl_resultStreakBonusP2.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Transition callback registered in ShowVictory; it starts the summary sequence.
	/// </summary>
	public void AfterBringIn(UIPanelBase panel, EZTransition transition)
	{
		StartCoroutine(StartSummaryAni());
	}
	
	/// <summary>
	/// Later checks override earlier ones. The host hides the waiting icon, while a client shows
	/// the icon when show is true and always sets the wait message. The all-cleared and PvP states
	/// override both, so in PvP the tip always ends as the battle-finished text.
	/// </summary>
	public void SetButtonState(bool show)
	{
		_btn_left.Hide(!show);

		if (NetworkManager.Instance._isServer)
		{
			_waitingIcon.Hide(true);
			_tipsText.Text = string.Empty;
		}
		else
		{
			_waitingIcon.Hide(!show);
			_tipsText.Text = LanguageTextManager.GetString("IDS_MULTI_WAIT_HOST");
		}
		if (_allStageCleared)
		{
			_waitingIcon.Hide(true);
			_tipsText.Text = LanguageTextManager.GetString("IDS_ALL_LEVEL_CLEARED");
		}
		if (NetworkManager.Instance.IsPVPEnabled)
		{
			_waitingIcon.Hide(true);
			_tipsText.Text = LanguageTextManager.GetString("IDS_PVPSUMMBATTLEFINISHED");
		}
	}
	
	/// <summary>
	/// Brings in each panel of pnls in list order. The result and bonus1 panels play a sound, and
	/// bonus1 also hides the money texts until the bonus2 box animation has run for
	/// interval_boxAnim. Score-change panels wait 0.5 s, then block until ApplyChangeToRankScore
	/// sets finishApplyChange. After every panel the loop waits intervals[i].
	/// </summary>
	private System.Collections.IEnumerator StartSummaryAni()
	{
        SoundManager.Instance.PlaySoundEffect("ui_summary_victory");
        int i = 0;
        while (i < pnls.Count)
        {
            if (pnls[i].gameObject.name == pnlName_result)
            {
                SoundManager.Instance.PlaySoundEffect("ui_summary_rank");
            }
            else if (pnls[i].gameObject.name == pnlName_bonus1)
            {
                SoundManager.Instance.PlaySoundEffect("ui_summary_bonus");
                _txt_moneyP1.Hide(true);
                _txt_moneyP2.Hide(true);
            }

            pnls[i].BringIn ();
            
            // The plain score-change panel counts without the streak bonus. The streak panel
            // starts from the value the plain panel ends on and adds the bonus.
            if (pnls[i].gameObject.name == pnlName_scoreChange || pnls[i].gameObject.name == pnlName_streakScoreChange)
            {
                //score reflesh
                yield return new WaitForSeconds(0.5f);
                StartCoroutine(this.ApplyChangeToRankScore(pnls[i].gameObject.name == pnlName_scoreChange ? false : true));
                while (finishApplyChange == false)
                {
                    yield return null;
                }
            }
            else if (pnls[i].gameObject.name == pnlName_bonus2)
            {
                //bonus box open animation
                StartBonusOpenAni();
                yield return new WaitForSeconds(interval_boxAnim);
                _txt_moneyP1.Hide(false);
                _txt_moneyP2.Hide(false);
            }

            yield return new WaitForSeconds(intervals[i]);
            i++;
        }

        // These final steps run only if the sequence completes; Hide stops the coroutine before it
        // gets here.
        CombatController.Instance.AlertAddItemToInventory();
        SetButtonState(true);

		IntentionManager.Instance.isCombatFinish = true;
		IntentionManager.Instance.onExitCombat ();
		_isShowingVictory = true;

        if (MultiplayerPacketManager.Instance)
        {
            MultiplayerPacketManager.Instance.Reset();
        }
    }

    /// <summary>
    /// streak가 true일때는 순수하게 rank score를 계산해서 streak의 bonus를 더한값을 갱신한다.
    /// streak가 false일때는 현재 rank score에서 streak bonus를 빼면 순수하게 rank score가 나온다
    /// </summary>
    /// <param name="streak"></param>
    /// <returns></returns>
    IEnumerator ApplyChangeToRankScore(bool streak)
    {
        this.finishApplyChange = false;//최초에 어떤값이 들어올지 몰라 초기화하는게 필요.

        // In practice mode the flag is set after one frame, so the counting loop below never runs.
        if (PvPManager.Instance.IsPractice)
        {
            yield return null;
            this.finishApplyChange = true;
        }
        int orgnScoreP1;
        int orgnScoreP2;
        int finalScoreP1;
        int finalScoreP2;
        Color beforeColor;
        Vector3 beforeResultScorePosP1;
        Vector3 beforeResultScorePosP2;

        // For example, with original 1000, rank score 1030 and bonus 10, the plain pass counts
        // 1000 to 1020 and the streak pass counts 1020 to 1030.
        if (streak == false)
        {
            orgnScoreP1 = _resultOrgnScoreP1;
            orgnScoreP2 = _resultOrgnScoreP2;
            finalScoreP1 = _resultScoreP1 - _resultStreakBonusP1;
            finalScoreP2 = _resultScoreP2 - _resultStreakBonusP2;
        }
        else
        {
            orgnScoreP1 = _resultScoreP1 - _resultStreakBonusP1;
            orgnScoreP2 = _resultScoreP2 - _resultStreakBonusP2;
            finalScoreP1 = _resultScoreP1;
            finalScoreP2 = _resultScoreP2;
        }

        bool finishP1 = false;
        bool finishP2 = false;

        //visual effect related
        beforeColor = this._txt_resultScoreP1.Color;
        beforeResultScorePosP1 = this._txt_resultScoreP1.transform.position;
        beforeResultScorePosP2 = this._txt_resultScoreP2.transform.position;



        int dir = 1;

        bool ScoreIncreaseP1 = false;
        bool ScoreIncreaseP2 = false;

        // Equal scores take the decreasing branch, which finishes on the first tick without moving
        // the text.
        if (orgnScoreP1 < finalScoreP1)
        {
            ScoreIncreaseP1 = true;
        }
        else
        {
            ScoreIncreaseP1 = false;
        }

        if (orgnScoreP2 < finalScoreP2)
        {
            ScoreIncreaseP2 = true;
        }
        else
        {
            ScoreIncreaseP2 = false;
        }
        // Each tick moves both scores one step, colours them, jumps the text by the offset in
        // alternating directions and shows the interim value. A side finishes once it reaches or
        // passes its target; it then snaps to the exact final score and restores its colour and
        // position. For example, 1000 to 1020 with scoreDelta 3 goes 1003 … 1018, 1021, then snaps
        // to 1020.
        while (this.finishApplyChange == false)
        {
            if (ScoreIncreaseP1 == true)
            {
                if (orgnScoreP1 < finalScoreP1 && finishP1 == false)
                {
                    orgnScoreP1 += this.scoreDelta;
                    this._txt_resultScoreP1.SetColor(this.scoreColorIncrease);
                    this._txt_resultScoreP1.transform.position = new Vector3(this._txt_resultScoreP1.transform.position.x, this._txt_resultScoreP1.transform.position.y + this.scoreVacilateOffset * dir, this._txt_resultScoreP1.transform.position.z);
                    this._txt_resultScoreP1.Text = orgnScoreP1.ToString();
                }
                else
                {
                    finishP1 = true;
                    this._txt_resultScoreP1.Text = finalScoreP1.ToString();
                    this._txt_resultScoreP1.SetColor(beforeColor);
                    this._txt_resultScoreP1.transform.position = new Vector3(beforeResultScorePosP1.x, beforeResultScorePosP1.y, beforeResultScorePosP1.z);
                }
            }
            else
            {
                if (orgnScoreP1 > finalScoreP1 && finishP1 == false)
                {
                    orgnScoreP1 -= this.scoreDelta;
                    this._txt_resultScoreP1.SetColor(this.scoreColorDecrease);
                    this._txt_resultScoreP1.transform.position = new Vector3(this._txt_resultScoreP1.transform.position.x, this._txt_resultScoreP1.transform.position.y + this.scoreVacilateOffset * dir, this._txt_resultScoreP1.transform.position.z);
                    this._txt_resultScoreP1.Text = orgnScoreP1.ToString();
                }
                else
                {
                    finishP1 = true;
                    this._txt_resultScoreP1.Text = finalScoreP1.ToString();
                    this._txt_resultScoreP1.SetColor(beforeColor);
                    this._txt_resultScoreP1.transform.position = new Vector3(beforeResultScorePosP1.x, beforeResultScorePosP1.y, beforeResultScorePosP1.z);
                }
            }

            if (ScoreIncreaseP2 == true)
            {
                if (orgnScoreP2 < finalScoreP2 && finishP2 == false)
                {
                    orgnScoreP2 += this.scoreDelta;
                    this._txt_resultScoreP2.SetColor(this.scoreColorIncrease);
                    this._txt_resultScoreP2.transform.position = new Vector3(this._txt_resultScoreP2.transform.position.x, this._txt_resultScoreP2.transform.position.y + this.scoreVacilateOffset * dir, this._txt_resultScoreP2.transform.position.z);
                    this._txt_resultScoreP2.Text = orgnScoreP2.ToString();
                }
                else
                {
                    finishP2 = true;
                    this._txt_resultScoreP2.Text = finalScoreP2.ToString();
                    this._txt_resultScoreP2.SetColor(beforeColor);
                    this._txt_resultScoreP2.transform.position = new Vector3(beforeResultScorePosP2.x, beforeResultScorePosP2.y, beforeResultScorePosP2.z);
                }
            }
            else
            {
                if (orgnScoreP2 > finalScoreP2 && finishP2 == false)
                {
                    orgnScoreP2 -= this.scoreDelta;
                    this._txt_resultScoreP2.SetColor(this.scoreColorDecrease);
                    this._txt_resultScoreP2.transform.position = new Vector3(this._txt_resultScoreP2.transform.position.x, this._txt_resultScoreP2.transform.position.y + this.scoreVacilateOffset * dir, this._txt_resultScoreP2.transform.position.z);
                    this._txt_resultScoreP2.Text = orgnScoreP2.ToString();
                }
                else
                {
                    finishP2 = true;
                    this._txt_resultScoreP2.Text = finalScoreP2.ToString();
                    this._txt_resultScoreP2.SetColor(beforeColor);
                    this._txt_resultScoreP2.transform.position = new Vector3(beforeResultScorePosP2.x, beforeResultScorePosP2.y, beforeResultScorePosP2.z);
                }
            }

            if (finishP1 == true && finishP2 == true)
            {
                this.finishApplyChange = true;
            }
            //visual effect related
            dir *= -1;
            // The loop ends on the tick after both sides finish, following one more wait.
            yield return new WaitForSeconds(scoreChangeInterval);
        }
    }

    /// <summary>
    /// Reveals both bonus boxes and starts their first animation together with both flash particle
    /// systems.
    /// </summary>
    private void StartBonusOpenAni()
    {
        _pckSpr_bonusBoxP1.Hide(false);
        _pckSpr_bonusBoxP2.Hide(false);
        _pckSpr_bonusBoxP1.PlayAnim(0);
        _pckSpr_bonusBoxP2.PlayAnim(0);
        _parSys_bonusFlashP1.Play();
        _parSys_bonusFlashP2.Play();
    }

    /// <summary>
    /// Destroys the main texture of the material shared by each alias object's renderer; because
    /// sharedMaterial is used, every renderer sharing that material loses the texture.
    /// </summary>
    private void ResetGCName()
    {
        Texture tempTex = _gcAlias.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex");
        if (tempTex != null)
        {
            Destroy(tempTex);
            tempTex = null;
        }
        
        tempTex = _gcAlias2.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex");
        if (tempTex != null)
        {
            Destroy(tempTex);
            tempTex = null;
        }
    }
}
