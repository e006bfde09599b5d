/*
 * Drives one lobby card. Init fills the card from a LobbyInfo and decides whether its match button
 * is enabled, Match and Cancel switch the button between the two actions and hand off to
 * LobbyController, and CoolDownMatch finishes each action after a delay. The button calls whatever
 * method name is stored in methodToInvoke, so that string holds the card's state.
 * LobbyController's StartMatching and StopMatching disable every card's button, and the cooldown
 * brings this card back: the button is re-enabled 5 seconds into matching, and the cards are
 * refreshed through LobbyController.Show 10 seconds after a cancel.
 */
using UnityEngine;
using System.Collections;

using EW2;

public class LobbyCardBoxController : MonoBehaviour {
	
	public SpriteText _lobbyCardName = null;
	public SpriteText _playersOnlineCount = null;
	public PackedSprite _waitingIcon = null;
	public SpriteText _waitingText = null;
	public UIButton _matchButton = null;
	
	private EW2.LobbyInfo _lobbyInfo = null;
	
	private bool _isMatching = false;
	public bool IsMatching
	{
		get {return _isMatching;}
	}
	
	private string _lobbyID = null;
	public string LobbyID
	{
		get {return _lobbyID;}
	}
	
	void Start ()
	{
		_matchButton.scriptWithMethodToInvoke = this;
		_isMatching = false;
		
		_waitingText.Text = LanguageTextManager.GetString("IDS_PVP_SEARCHING");
	}
	
	void OnDestroy ()
	{
	}
	
	void Update ()
	{
		// Spins the waiting icon 5 degrees per frame, so its speed follows the frame rate: 300
		// degrees per second at 60 frames per second.
		_waitingIcon.transform.Rotate(Vector3.back, 5.0f);
	}
	
	public void Init(EW2.LobbyInfo info)
	{
        _matchButton.Text = LanguageTextManager.GetString("IDS_BUTTON_MATCH");
        _matchButton.scriptWithMethodToInvoke = this;
        _matchButton.methodToInvoke = "Match";

        _isMatching = false;
        _needLocked = false;
		
		_lobbyInfo = info;
		_lobbyCardName.Text = LanguageTextManager.GetString(info._lobbyNameIDS);
		_lobbyID = info._lobbyID;
		_playersOnlineCount.Hide(true);
		_waitingText.Hide(true);
		_waitingIcon.Hide(true);
		_matchButton.Hide(false);

        bool isDungeon5 = false;
        if ("dungeon_05" == GameManager.Instance.SelectedTowerId || "dungeon_05_h" == GameManager.Instance.SelectedTowerId)
        {
            isDungeon5 = true;
        }

        // For the two dungeon_05 towers only the first level's index is checked, and zero
        // remaining attempts disables the button.
        if (isDungeon5)
        {
            int index = BossRushManager.Instance.getIndex(info._levelIdArr[0]);
            
            int restTime = BossRushManager.Instance.getRemainTimes(index);
            if (0 == restTime)
            {
                // Set here and cleared at the start of each Init call, so the lock applies only to
                // the lobby currently shown.
                _needLocked = true;
                _matchButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
        }

        // check whether all levels are unlocked
        bool isLocked = true;
        // isLocked stays true only while every resolved level is unlocked. The first locked level
        // sets it to false and stops the loop, and a level that can't be resolved also stops the
        // loop but keeps the current value. For levels [a, b, c] with b locked the button is
        // disabled; if a cannot be resolved, nothing is checked and the button stays enabled.
        for (int i = 0; i < info._levelIdArr.Length; i++)
        {
            LevelData ld = null;
            if (!GameManager.Instance.ResolveLevelData(info._levelIdArr[i], out ld))
            {
                break;
            }
            else
            {
                bool isUnlocked = GameManager.Instance.PlayerProfile.IsLevelUnLocked(ld._levelId);
                if (!isUnlocked)
                {
                    isLocked = false;

                    break;
                }
            }
        }
        // A locked level disables the button; otherwise the button is set back to normal unless
        // the boss-rush lock above applies.
        if (!isLocked)
        {
            _matchButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
        else
        {
            if (!_needLocked)
            {
                _matchButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
        }

		// The count is formatted with 0, and the label stays hidden from earlier in Init.
		_playersOnlineCount.Text = string.Format(LanguageTextManager.GetString("IDS_PLAYERS_ONLINE"), 0);
	}

    private bool _needLocked = false;
	
	/// <summary>
	/// Match reads _lobbyInfo, so a cleared card needs another Init before its button can be used.
	/// </summary>
	public void ClearLobbyInfo()
	{
		_lobbyInfo = null;
		_lobbyCardName.Text = string.Empty;
		_playersOnlineCount.Hide(true);
		_waitingText.Hide(true);
		_waitingIcon.Hide(true);
		_matchButton.Hide(true);
	}
	
	void Match()
	{
        // The cancel flag is set before the boss-rush check, so it stays set when that check
        // returns early.
        HomeUIController.Instance.isShowingMatchPlayerCancel = true;
        bool isDungeon5 = false;
        if ("dungeon_05" == GameManager.Instance.SelectedTowerId || "dungeon_05_h" == GameManager.Instance.SelectedTowerId)
        {
            isDungeon5 = true;
        }

        // Matching is refused as soon as any level's reward is flagged isHc and checkIsHCWillFull
        // reports that reward id.
        if (isDungeon5)
        {
            for (int i = 0; i < _lobbyInfo._levelIdArr.Length; i++)
            {
                int index = BossRushManager.Instance.getIndex(_lobbyInfo._levelIdArr[i]);

                bool isHc = false;
                int id = BossRushManager.Instance.getReward(out isHc, index);
                if (isHc)
                {
                    if (GameManager.Instance.checkIsHCWillFull(id))
                    {
                        return;
                    }
                }
            }
        }

        PluginManager.Instance.trackPVEMatchMakingRules("Match_Attempt");
		_isMatching = true;
		
		// StartMatching disables every card's button, this one included, and CoolDownMatch(5,
		// true) re-enables it so Cancel can be pressed.
		LobbyController.Instance.StartMatching(_lobbyInfo);
		
		_matchButton.Text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");
		_matchButton.methodToInvoke = "Cancel";
		
		_waitingText.Hide(false);
		_waitingIcon.Hide(false);
		_playersOnlineCount.Hide(true);
		
		StartCoroutine(CoolDownMatch(5, true));
	}
	
	void Cancel()
	{
        if (VALMELORNetworkManager.UsingVALMELOR && VALMELORNetworkManager.Instance)
        {
		    VALMELORNetworkManager.Instance.ResetRoom();
        }

        PluginManager.Instance.trackPVEMatchMakingRules("Match_Cancel");
		_isMatching = false;
		
		// The method switches back to Match at once, but the label reads as cancel until the
		// cooldown restores it ten seconds later.
		_matchButton.methodToInvoke = "Match";

		LobbyController.Instance.StopMatching();
		
		_waitingText.Hide(true);
		_playersOnlineCount.Hide(true);
		
		// StopMatching leaves all buttons disabled. After 10 seconds the cooldown calls
		// LobbyController.Show, whose Init calls set every card's button state again.
		StartCoroutine(CoolDownMatch(10, false));

        HomeUIController.Instance.isShowingMatchPlayerCancel = false;
	}
	
	IEnumerator CoolDownMatch(int seconds, bool isMatch)
	{
		yield return new WaitForSeconds(seconds);
		if(isMatch)
		{
			_matchButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			_matchButton.Text = LanguageTextManager.GetString("IDS_BUTTON_MATCH");
			_waitingIcon.Hide(true);
			LobbyController.Instance.Show();
		}
	}
}
