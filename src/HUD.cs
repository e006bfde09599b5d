/*
 * Drives the in-battle heads-up display through a static instance set in Awake: the countdown
 * clock, XP bar, dragon titles, PvP round markers, red overlay pulses and the per-player panels in
 * playersHudInfo. Callers pass network ids, and GetUpdateIdx turns each one into a panel slot,
 * with the local player in slot 0, before the call is forwarded to HUD_PLAYER_INFO or BuffUI.
 * Awake caches the XP bar size and builds the local title. Start then lays out PvP or non-PvP
 * positions. Update advances the two pulses begun by HeadFlash and FrameFlash.
 */
using UnityEngine;

public class HUD : MonoBehaviour {
	public SpriteText _pvpRoundTimerText;
	private static HUD instance;
	// ===============================
	public SpriteText _time;
	public PackedSprite _timerBackground;
	public SpriteText _level;
	public PackedSprite _xpPercent;
	public SpriteText _pvpRoundText;
	public PackedSprite _headRed;
	public PackedSprite _frameRed;
	public PackedSprite _energyFull;
	public BuffUI _buffUI;
	/// <summary>
	/// Full width and height of the XP bar, captured in Awake; SetXpPrecent scales the width from
	/// it.
	/// </summary>
	private Vector2 _xpSize;
	public GameObject _sc;
	public GameObject _hc;
	private Vector2 _tmpSize;
	/// <summary>
	/// Last whole second written by SetTimer, so the text is rebuilt only when the second changes.
	/// </summary>
	private int _lastTime;
	/// <summary>
	/// True while a pulse is running; Update clears it when the alpha falls back below zero.
	/// </summary>
	private bool _headFlashFlag;
	private bool _frameFlashFlag;	
	/// <summary>
	/// Signed alpha change per second; Update negates it at the peak so the pulse rises and then
	/// falls.
	/// </summary>
	private float _headSpeed;
	private float _frameSpeed;
	/// <summary>
	/// Divisors for the peak alphas below when deriving pulse speeds, e.g. 0.3 / 0.2 = 1.5 alpha
	/// per second.
	/// </summary>
	private float _headTimer = 0.2f;
	private float _frameTimer = 0.3f;
	private float _headAlpha = 0.3f;
	private float _frameAlpha = 0.4f;
	public Transform _rewanTrans1;
	public Transform _rewanTrans2;
	
	// ===============================
	// data
	
	public Transform _titleTransform;
	public Transform _otherTitleTrasnform;
	public GameObject _titleText; 
	GameObject _selfTitle;
	GameObject _selfTitleText;
	GameObject _otherTitle;
	public GameObject _otherTitleText;
	public SpriteText _oTitleText;
	
	
	public Transform _dragonBloodBar;
	
	public Transform _pvpAnchor;
	public Transform _timer;
	public Transform _player2Info;
	public SpriteBase[] _roundSigns;
	
	public UIPanel[] _pnls_roundResultIndicator;
	
	/// <summary>
	/// Indexed by the slot GetUpdateIdx returns, with the local player's id mapped to slot 0.
	/// </summary>
	public HUD_PLAYER_INFO[] playersHudInfo = new HUD_PLAYER_INFO[2];
	public GameObject[] _nidList = new GameObject[2];
	
	//===========================================
	
	public Color _xpColor;
	
	/// <summary>
	/// Null until a HUD has run Awake; afterwards it refers to the most recently woken one.
	/// </summary>
	public static HUD Instance { 
		get { 
			return instance; 
		} 		
	}	
	
	/// <summary>
	/// Looks up the opponent's dragon title from OtherDragpnPoint, instantiates its picture under
	/// _otherTitleTrasnform at half scale, and writes the localized name into _oTitleText. The
	/// instance is kept in _otherTitle so that HideOtherTitle and OnDestroy can reach it.
	/// </summary>
	public void ShowOtherTitle()
	{
		
		int otherPt = GameManager.Instance.OtherDragpnPoint;
		DragonTitleData otherData = GameManager.Instance.GetDragonTitleData( otherPt );
		
        _otherTitle = Instantiate( otherData.PicPrefab ) as GameObject;		
        _otherTitle.transform.parent = _otherTitleTrasnform;
		_otherTitle.transform.localPosition	= new Vector3( -21, -67,0 );
		_otherTitle.transform.localScale = new Vector3( 0.5f,0.5f,1 );		
		_oTitleText.Text = LanguageTextManager.GetString(otherData._name);		
		
	}
	
	public void HideOtherTitle()
	{
		// Both objects must exist; if either is missing, nothing is hidden.
		if ( _otherTitle != null && _otherTitleText != null )
		{
			_otherTitle.SetActive( false );
			_otherTitleText.SetActive( false );
		}		
	}
	
	public void ShowSelfTitle()
	{
		// Tutorial levels get no title, leaving _selfTitle and _selfTitleText null for OnDestroy's
		// checks.
		if(TutorialManager.Instance.IsTutorialLevel)
			return;
		
		int pt = GameManager.Instance.PlayerProfile.DragonPoint;
		DragonTitleData data = GameManager.Instance.GetDragonTitleData( pt );
		
        _selfTitle = Instantiate( data.PicPrefab ) as GameObject;		
        _selfTitle.transform.parent = _titleTransform;
		_selfTitle.transform.localScale = new Vector3( 0.5f,0.5f,1 );
		
		_selfTitleText = Instantiate( _titleText ) as GameObject;
        _selfTitleText.transform.parent = _titleTransform;
		_selfTitleText.transform.localScale	= new Vector3( 1,1,1 );
		// The title text prefab must hold a SpriteText somewhere in its hierarchy; it receives the
		// localized title name.
		SpriteText textOfTitle = _selfTitleText.GetComponentInChildren<SpriteText>();
		textOfTitle.Text = LanguageTextManager.GetString(data._name);
		
		if ( GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay )
		{	
			_selfTitle.transform.localPosition	= new Vector3( -21, 20,0 );
			_selfTitleText.transform.localPosition = new Vector3( -6,18,0);
		}
		else
		{
			_selfTitle.transform.localPosition	= new Vector3( -21, 20,0 );
			_selfTitleText.transform.localPosition = new Vector3( -6,18,0);
		}
		
	}
	
	
	/// <summary>
	/// Destroys only the title objects instantiated by ShowSelfTitle and ShowOtherTitle;
	/// _otherTitleText is not created by this class and is left alone.
	/// </summary>
	void OnDestroy() {
		if ( _selfTitle != null )
		{
			Destroy( _selfTitle );		
		}
		
		if ( _selfTitleText != null )
		{
			Destroy( _selfTitleText );		
		}
		
		if ( _otherTitle != null )
		{
			Destroy( _otherTitle );	
		}

	}
	
	void Awake() {
		instance = this;
		
		// The local player's panel in slot 0 is shown from the start; other slots are shown later
		// by SetNickNameText or SetLevelText.
		playersHudInfo[0].RenderEnabled( true );		
				
		// A negative time hides the clock and its background until SetTimer receives a positive
		// value.
		SetTimer( -1 );
		
		// Both red overlays start fully transparent, and each pulse fades them in from alpha 0.
		Color col = Color.white;
		col.a = 0;
		_headRed.Color = col;
		_frameRed.Color = col;

		// With 0.3 / 0.2 = 1.5 alpha per second, a head pulse peaks after 0.2 s and fades out
		// after another 0.2 s.
		_headSpeed = _headAlpha / _headTimer;
		_frameSpeed = _headAlpha / _frameTimer;
		
		// Captured before any SetXpPrecent call, because later calls shrink the sprite and the
		// full width would otherwise be lost.
		_xpSize.x = _xpPercent.width;
		_xpSize.y = _xpPercent.height;
		
		ShowSelfTitle();

		if ( ! NetworkManager.Instance.IsPVPEnabled )
		{
			_xpPercent.Color = _xpColor;
		}
		
		_pvpRoundText.Text = LanguageTextManager.GetString( "IDS_PVP_SUMMARY_ROUND" );
	}
	
	void Start () {
		// In PvP, a 1v1 match moves the second player's panel to _pvpAnchor. The timer is brought
		// to z 0, the home status bar is hidden, and both _rewanTrans objects move 500 units back
		// along their own z axis. Outside PvP, the timer is pushed to z -500 and the bar is shown.
		if ( NetworkManager.Instance.IsPVPEnabled )
		{
			if ( PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1  )
			{
				_player2Info.position = new Vector3( _pvpAnchor.position.x,_pvpAnchor.position.y, _player2Info.position.z );
			}
			
			_timer.localPosition = new Vector3( _timer.localPosition.x, _timer.localPosition.y, 0);
			
			HomeStatesBarController.Instance.Show( false );
			
			_rewanTrans1.Translate(new Vector3(0, 0, -500.0f));
			_rewanTrans2.Translate(new Vector3(0, 0, -500.0f));
		}
		else
		{
			_timer.localPosition = new Vector3( _timer.localPosition.x, _timer.localPosition.y, -500);
			HomeStatesBarController.Instance.Show( true );
		}
		
		foreach (SpriteBase round in _roundSigns)
		{
			round.Hide( true );
		}
	}
	
	/// <summary>
	/// round is 1-based and selects the result panel, so round 1 uses
	/// _pnls_roundResultIndicator[0]; index is 0-based into _roundSigns. In infinite mode neither
	/// is shown.
	/// </summary>
	public void ShowRoundSigns( int round, int index )
	{
		if ( ! PvPManager.Instance.infiniteMode )
		{
			_roundSigns[index].Hide( false );
			_pnls_roundResultIndicator[round-1].BringIn();
		}
	}
	
    /// <summary>
    /// Locks the first UIButton found under _sc and under _hc; if a lookup finds none, that side is
    /// skipped. EnableBuyButton reverses this for the same two buttons.
    /// </summary>
    public void DisableBuyButton() {
        UIButton btn = _sc.GetComponentInChildren<UIButton>();
        if (btn != null)
        {
            btn.controlIsEnabled = false;
        }

        UIButton btn2 = _hc.GetComponentInChildren<UIButton>();
        if (btn2 != null)
        {
            btn2.controlIsEnabled = false;
        }
    }

    public void EnableBuyButton()
    {
        UIButton btn = _sc.GetComponentInChildren<UIButton>();
        if (btn != null)
        {
            btn.controlIsEnabled = true;
        }

        UIButton btn2 = _hc.GetComponentInChildren<UIButton>();
        if (btn2 != null)
        {
            btn2.controlIsEnabled = true;
        }
    }
	
    /// <summary>
    /// Applies hudState's two visibility flags, then disables the home bar's buy button in tutorial
    /// levels and enables it elsewhere; the home bar may be absent, so each call is guarded.
    /// </summary>
    public void SetHudState(HudState hudState) {
        _sc.SetActive(hudState._sc);
        _hc.SetActive(hudState._hc);

        if (TutorialManager.Instance.IsTutorialLevel)
        {
			if ( HomeStatesBarController.Instance != null )
			{
				HomeStatesBarController.Instance.DisableBuyButton();
			}
        }
        else
        {
			if ( HomeStatesBarController.Instance != null )
			{
				HomeStatesBarController.Instance.EnableBuyButton();
			}
        }
    }
	
	/// <summary>
	/// Starts one head pulse; a call made while a pulse is running is ignored rather than
	/// restarting it. The speed is reset here because Update leaves it negative at the end of the
	/// previous pulse.
	/// </summary>
	public void HeadFlash(bool active) {
		if (!_headFlashFlag)
		{
			_headFlashFlag = true;
			Color col = Color.white;
			col.a = 0;
			_headRed.Color = col;
			_headSpeed = _headAlpha / _headTimer;
		}
    }
	
	public void FrameFlash(bool active) {
		if (!_frameFlashFlag)
		{
			_frameFlashFlag = true;
			Color col = Color.white;
			col.a = 0;
			_frameRed.Color = col;
			// The frame pulse rises at _headAlpha / _headTimer, 1.5 alpha per second, toward its
			// 0.4 peak; this replaces the speed computed in Awake.
			_frameSpeed = _headAlpha / _headTimer;
		}
    }
	
	/// <summary>
	/// Each pulse climbs by speed × deltaTime until it passes its peak, where alpha is clamped and
	/// the speed flips sign. It then falls until it drops below zero, where alpha is pinned to 0
	/// and the flag cleared.
	/// </summary>
	public void Update() {
		if (_headFlashFlag)
		{
			Color col = _headRed.Color;
			col.a += (Time.deltaTime * _headSpeed);
			if (col.a > _headAlpha)
			{
				col.a = _headAlpha;
				_headSpeed = _headSpeed * -1;
			}
			
			if (col.a < 0)
			{
				col.a = 0;
				_headFlashFlag = false;
			}
			_headRed.Color = col;
		}
		
		if (_frameFlashFlag)
		{
			Color col = _frameRed.Color;
			col.a += (Time.deltaTime * _frameSpeed);
			if (col.a > _frameAlpha)
			{
				col.a = _frameAlpha;
				_frameSpeed = _frameSpeed * -1;
			}
			
			if (col.a < 0)
			{
				col.a = 0;
				_frameFlashFlag = false;
			}
			_frameRed.Color = col;
		}
	}
	
	public void SetLevelText( string text ) {
		_level.Text = text;
	}
	
	/// <summary>
	/// percent is a fraction of the width captured in Awake and is not clamped; 0.25 on a 200-wide
	/// bar gives width 50.
	/// </summary>
	public void SetXpPrecent( float percent ) {
		_xpPercent.SetSize( _xpSize.x * percent, _xpSize.y );
	}
	
	/// <summary>
	/// Visibility changes only on sign: a positive time shows a hidden clock, a negative time hides
	/// a shown one, and exactly 0 leaves it as it is.
	/// </summary>
	public void SetTimer( float time ) {
		if ( _time.IsHidden() )
		{
			if ( time > 0 )
			{
				_time.Hide( false );
				_timerBackground.Hide( false );
			}
		}
		else
		{
			if ( time < 0 )
			{
				_time.Hide( true );
				_timerBackground.Hide( true );
			}
		}
		
		// Truncates to whole seconds; seconds are not zero-padded, so 65.7 becomes 65 and shows
		// 1:5.
		int secTime = (int)time;
		if ( _lastTime != secTime )
		{
			_lastTime = secTime;
			int minTime =  secTime / 60;
			secTime = secTime % 60;
			_time.Text = minTime.ToString() + ":" + secTime.ToString();
		}
	}
	
	/// <summary>
	/// Each per-player setter turns nid into a slot with GetUpdateIdx and makes that panel visible.
	/// </summary>
	public void SetNickNameText( int nid, string nickName ) {
		int pid = GetUpdateIdx( nid );
		playersHudInfo[pid].SetNickNameText( nickName, 1.0f );
		playersHudInfo[pid].RenderEnabled( true );
	}
	
	public void SetLevelText( int nid, int level ) {
		int pid = GetUpdateIdx( nid );
		playersHudInfo[pid].SetLevelText( level.ToString() );
		playersHudInfo[pid].RenderEnabled( true );
	}
	
	/// <summary>
	/// When nid maps to a different slot, the _nidText positions of slot nid and the mapped slot
	/// are swapped.
	/// </summary>
	public void SetDetailInfo( int nid ) {
		int new_nid = GetUpdateIdx( nid );
		if (nid != new_nid)
		{
			Vector3 temp = playersHudInfo[new_nid]._nidText.transform.position;
			playersHudInfo[new_nid]._nidText.transform.position = playersHudInfo[nid]._nidText.transform.position;
			playersHudInfo[nid]._nidText.transform.position = temp;
		}		
	}

	/// <summary>
	/// A value at or below 0 marks the panel dead, and a positive value revives it. The death
	/// icon's renderer is read before setDeadState changes it. The friend-death message is posted
	/// only outside slot 0 and outside PvP, by a panel not yet shown dead, so repeated zero values
	/// post it once.
	/// </summary>
	public void changeHpValue( int nid, float toTarget ) {
		int pid = GetUpdateIdx( nid );
		playersHudInfo[pid].changeHpValue(toTarget);
		
		if ( 0 >= toTarget )
		{
			if (pid != 0)
			{
				if ( playersHudInfo[pid]._headIconDeath.renderer.enabled == false )
				{
					if ( NetworkManager.Instance.IsPVPEnabled == false )
					{
						MessageController.Instance.AddMessage( LanguageTextManager.GetString( "IDS_FRIEND_DEAD" ) );
					}
				}
			}
			playersHudInfo[pid].setDeadState( true );
			// Outside PvP, slot 1 gets the revive button when dead; a revive of slot 1 hides the
			// button in any mode.
			if (pid == 1 && NetworkManager.Instance.IsPVPEnabled == false )
			{
				CombatController.Instance.ShowReviveButton();
			}
		}
		else if ( 0 < toTarget )
		{
			playersHudInfo[pid].setDeadState( false );
			if (pid == 1)
			{
				CombatController.Instance.HideReviveButton();
			}
		}
	}

	public void setHpValue( int nid, float toTarget ) {
		int pid = GetUpdateIdx( nid );
		playersHudInfo[pid].setHpValue(toTarget);
	}
	 
	/// <summary>
	/// For the local slot, the full-energy glow turns on when the target reaches 1 while the
	/// displayed energy is still under 0.99. Every other call for slot 0 turns it off, including a
	/// repeated full target once the bar has caught up.
	/// </summary>
	public void changeEnergyValue( int nid, float toTarget ) {
		int pid = GetUpdateIdx( nid );
		playersHudInfo[pid].changeEnergyValue(toTarget);
		if (pid == 0)
		{
			if (toTarget >= 1 && playersHudInfo[pid].GetEnergyPercent() < 0.99f)
			{							
				ManaFullHandle(true);
			}
			else
			{				
				ManaFullHandle(false);
			}
		} 
	}

	public void setEnergyValue( int nid, float toTarget ) {
		int pid = GetUpdateIdx( nid );
		playersHudInfo[pid].setEnergyValue(toTarget);
	}
	
	public void addBuff (int nid , EW_BUFFER_TYPE type)
	{
		_buffUI.addBuff (type ,GetUpdateIdx( nid ) );
	}
	
	public void removeBuff (int nid , EW_BUFFER_TYPE type)
	{
		_buffUI.removeBuff(GetUpdateIdx (nid) , type);	
	}
	
	public void alterBuff (int nid, EW_BUFFER_TYPE type)
	{
		_buffUI.alterBuff( GetUpdateIdx (nid) , type);
	}
	
	/// <summary>
	/// Maps a network id to a panel slot. In PvP or multiplayer (VALMELOR's flag when
	/// UsingVALMELOR, NetworkManager's otherwise), id 0 goes to the local NID's slot and the local
	/// NID goes to slot 0; other ids keep their value. With local NID 2: 0 → 2, 2 → 0, 1 → 1.
	/// </summary>
	public int GetUpdateIdx( int nid	 )
	{
		int idx = 0;
		if ( VALMELORNetworkManager.UsingVALMELOR )
		{
			if ( ( NetworkManager.Instance.IsPVPEnabled || ( NetworkManager.Instance.IsPVPEnabled == false && VALMELORNetworkManager.Instance.IsMultiplayerMode ) ) && nid == 0 )
			{
				idx = NetworkManager.Instance.NID;
			}
			else if ( nid == NetworkManager.Instance.NID )
			{
				idx = 0;
			}
			else
			{
				idx = nid;
			}
		}
		else
		{
			if ( ( NetworkManager.Instance.IsPVPEnabled || ( NetworkManager.Instance.IsPVPEnabled == false && NetworkManager.Instance.IsMultiplayerEnabled ) ) && nid == 0 )
			{
				idx = NetworkManager.Instance.NID;
			}
			else if ( nid == NetworkManager.Instance.NID )
			{
				idx = 0;
			}
			else
			{
				idx = nid;
			}
		}
		return idx;
	}
	
	/// <summary>
	/// Plays the animation only when it is not already playing, so repeated calls don't restart it;
	/// hiding also stops it.
	/// </summary>
	public void ManaFullHandle(bool isFull)
	{		
		if(isFull)
		{
			_energyFull.Hide(false);
			if (_energyFull.IsAnimating() == false)
			{
				_energyFull.PlayAnim(0);
			}
		}
		else
		{
			_energyFull.Hide(true);
			_energyFull.StopAnim();
		}
		
	}
}
