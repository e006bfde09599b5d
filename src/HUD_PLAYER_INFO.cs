/*
 * Draws one player's panel: HP and energy bars, a head icon with a death variant, nickname, level,
 * and name labels chosen by network mode. Each bar is two sprites scaled along x from full sizes
 * cached in Awake; the Up sprite follows the target value and the Center sprite the current one.
 * The change methods set a target that LateUpdate eases the current value toward, while the set
 * methods move both at once. HUD forwards its per-player calls here after choosing the slot.
 */
using UnityEngine;

public class HUD_PLAYER_INFO : MonoBehaviour {
	public PackedSprite _hpBarCenter;
	public PackedSprite _hpBarUp;
	public PackedSprite _energyBarCenter;
	public PackedSprite _energyBarUp;
	public PackedSprite _headIcon;
	public PackedSprite _headIconDeath;
	public SpriteText _nickName;
	public SpriteText _level;
	
	public GameObject _nidText;
	
	public GCUI _gcName;
	
	private ActionController _observer;
	private Vector2 _hpBarCenterSize = new Vector2();
	private Vector2 _hpBarUpSize = new Vector2();
	private Vector2 _energyBarCenterSize = new Vector2();
	private Vector2 _energyBarUpSize = new Vector2();

	/// <summary>
	/// Fractions from 0 to 1; keepInRange clamps every target before it is stored.
	/// </summary>
	private float _hpCurrent = 0;
	private float _hpTarget = 0;
	private float _energyCurrent = 0;
	private float _energyTarget = 0;
	
	private Vector2 tmpSize = new Vector2();
	
	public ActionController Observer {
        get {
            return _observer;
        }
		set {
            _observer = value;
        }
    }
	
	private Transform thisTransform;
	private GameObject thisObj;
	
	/// <summary>
	/// Full sprite sizes are cached before any resize, because every later SetSize derives from
	/// them. The HP Center sprite is optional; the other three bar sprites must be assigned.
	/// </summary>
	void Awake () {
		thisTransform = this.transform;
		thisObj = this.gameObject;
		
		if (_hpBarCenter)
		{
			_hpBarCenterSize.x = _hpBarCenter.width;
			_hpBarCenterSize.y = _hpBarCenter.height;
		}
		
		_hpBarUpSize.x = _hpBarUp.width;
		_hpBarUpSize.y = _hpBarUp.height;
		
		_energyBarCenterSize.x = _energyBarCenter.width;
		_energyBarCenterSize.y = _energyBarCenter.height;
		
		_energyBarUpSize.x = _energyBarUp.width;
		_energyBarUpSize.y =_energyBarUp.height;
		
		// The panel starts hidden, with an empty name and the live head icon showing.
		_nickName.Text = string.Empty;
		RenderEnabled( false );
		setDeadState( false );
	}
	
	/// <summary>
	/// The death icon's renderer serves as the dead flag: a request that matches the current state
	/// returns early, and HUD.changeHpValue reads the same renderer to post its death message once.
	/// </summary>
	public void setDeadState( bool isPlayerDead )
	{
		if ( isPlayerDead )
		{
			if ( _headIconDeath.renderer.enabled )
			{
				return;
			}
			_headIconDeath.renderer.enabled = true;
			_headIcon.renderer.enabled = false;
		}
		else
		{
			if ( !_headIconDeath.renderer.enabled )
			{
				return;
			}
			_headIconDeath.renderer.enabled = false;
			_headIcon.renderer.enabled = true;
		}
	}

	public void SetNickNameText( string nickName, float scale ) {
		
		SetNickNameText(nickName, scale, false);	
	}
	
	public void SetNickNameText(string nickName, float scale, bool onlyGCID ) {
		if ( (nickName == PlayerWarrior.obfuscateName( VALMELORNetworkManager.Instance.LocalParticipant.DisplayName ) ) || ( NetworkManager.Instance.IsPVPEnabled && ! VALMELORNetworkManager.Instance.IsAutoMatchMode ) )
		{
			_nickName.Text = nickName;
			_nickName.SetCharacterSize( 20 );
			if (_hpBarCenter) ((SpriteRoot)_hpBarCenter).height = 15;
		}
		else
		{
			_nickName.Text = NetworkManager.Instance.GetPlayerNameFull( nickName );
			_nickName.SetCharacterSize( 20 );
			if (_hpBarCenter) ((SpriteRoot)_hpBarCenter).height = 15;
		}		
	}
	
	public void SetLevelText( string level ) {
		_level.Text = level;
	}
	
	/// <summary>
	/// Writes the id into _nickName, replacing any nickname.
	/// </summary>
	public void setNidText( string nid )
	{
		_nickName.Text = nid;
	}
	

	/// <summary>
	/// On a drop, the Up sprite snaps to the new target at once and the Center sprite eases down in
	/// LateUpdate, so the lost part stays visible briefly. On a rise, only LateUpdate moves the
	/// bars.
	/// </summary>
	public void changeHpValue( float toTarget ) {
		_hpTarget = keepInRange( toTarget );
		if (toTarget < _hpCurrent )
		{
			ReCalHpUp();
		}
		
		// Targets of 0.05 or less skip easing: the current value and both sprites jump to the
		// target at once.
		if (_hpTarget <= 0.05)
		{
			_hpCurrent = _hpTarget;
			ReCalHpUp();
			ReCalHpCenter();
		}
	}

	/// <summary>
	/// Sets current and target together and resizes both sprites, leaving LateUpdate nothing to
	/// ease.
	/// </summary>
	public void setHpValue( float toTarget ) {
		_hpCurrent = _hpTarget = keepInRange( toTarget );
		
		ReCalHpUp();
		ReCalHpCenter();
	}
	 
	void ReCalHpCenter() {
		if (!_hpBarCenter)
		{
			return;
		}
		
		tmpSize = _hpBarCenterSize;
		tmpSize.x *= _hpCurrent;		
		_hpBarCenter.SetSize( tmpSize.x, tmpSize.y );
	}

	void ReCalHpUp() {
		tmpSize = _hpBarUpSize;
		tmpSize.x *= _hpTarget;
		_hpBarUp.SetSize( tmpSize.x, tmpSize.y );
	}

	/// <summary>
	/// Same drop handling as changeHpValue, without the near-empty snap.
	/// </summary>
	public void changeEnergyValue( float toTarget ) {
		_energyTarget = keepInRange( toTarget );
		if (toTarget < _energyCurrent )
		{
			ReCalEnergyUp();
		}		
	}
	
	/// <summary>
	/// Returns the eased current value rather than the target, so it lags behind changeEnergyValue
	/// until LateUpdate catches up.
	/// </summary>
	public float GetEnergyPercent()
	{
		return _energyCurrent;	
	}
	
	public void setEnergyValue( float toTarget ) {	
		_energyCurrent = _energyTarget = keepInRange( toTarget );
		
		ReCalEnergyUp();
		ReCalEnergyCenter();
	}
	
	void ReCalEnergyCenter() {
		tmpSize = _energyBarCenterSize;
		tmpSize.x *= _energyCurrent;
		_energyBarCenter.SetSize( tmpSize.x, tmpSize.y );
	}

	void ReCalEnergyUp() {
		tmpSize = _energyBarUpSize;
		tmpSize.x *= _energyTarget;
		_energyBarUp.SetSize( tmpSize.x, tmpSize.y );
	}

	/// <summary>
	/// Each frame, the current value moves 2 × deltaTime of the remaining gap toward the target; at
	/// 60 fps that is about 3.3%, so going from 0.2 to 1.0 covers about 0.027 on the first frame.
	/// Easing stops once the gap is within 0.001. The Up sprite is resized here only while rising,
	/// so after a drop it stays at the target.
	/// </summary>
	public void LateUpdate() {
		
		if ( Mathf.Abs(_hpCurrent - _hpTarget)  > 0.001)
		{
			
			_hpCurrent = Mathf.Lerp( _hpCurrent, _hpTarget, Time.deltaTime * 2);
		
			if (_hpBarCenter)
			{
				tmpSize = _hpBarCenterSize;
				tmpSize.x *= _hpCurrent;
				_hpBarCenter.SetSize( tmpSize.x, tmpSize.y );
			}
			
			if (_hpTarget >= _hpCurrent)
			{
				tmpSize = _hpBarUpSize;
				tmpSize.x *= _hpCurrent;
				_hpBarUp.SetSize( tmpSize.x, tmpSize.y );
			}
		}
		if ( Mathf.Abs(_energyCurrent - _energyTarget) > 0.001 )
		{
			_energyCurrent = Mathf.Lerp( _energyCurrent, _energyTarget, Time.deltaTime * 2 );
			tmpSize = _energyBarCenterSize;
			tmpSize.x *= _energyCurrent;
			_energyBarCenter.SetSize( tmpSize.x, tmpSize.y );
						
			if (_energyTarget >= _energyCurrent)
			{
				tmpSize = _energyBarUpSize;
				tmpSize.x *= _energyCurrent;
				_energyBarUp.SetSize( tmpSize.x, tmpSize.y );
			}			
		}
	}

	
	/// <summary>
	/// Clamps to [0, 1]: 1.3 becomes 1 and -0.2 becomes 0. A NaN passes through unchanged, because
	/// both comparisons are false.
	/// </summary>
	float keepInRange( float toTarget ) {
		if ( toTarget <= 0 )
		{
			toTarget = 0;
		}
		if (toTarget > 1)
		{
			toTarget = 1;
		}
		return toTarget;
	}
	
	/// <summary>
	/// Relies on thisObj cached in Awake. Toggles the whole panel, always hides the child named
	/// energyBar, then picks the name label. Outside multiplayer, the nickname, _gcName and
	/// _nidText are hidden. VALMELOR multiplayer shows the nickname, and GC_INVITE_PHOTON_MODE
	/// shows _gcName instead. Other NetworkManager multiplayer modes leave the labels unchanged,
	/// and with no NetworkManager the nickname is shown.
	/// </summary>
	public void RenderEnabled( bool isEnabled ) {
		if ( ! _nickName)
		{
			return;
		}
		
		thisObj.SetActive( isEnabled ) ;
		
		Transform color_energy_bar = thisTransform.FindChild( "energyBar" );
		if (color_energy_bar && color_energy_bar.gameObject)
		{
			color_energy_bar.gameObject.SetActive( false );
		}
		
		if ( VALMELORNetworkManager.UsingVALMELOR )
		{		
			if ( ! VALMELORNetworkManager.Instance.IsMultiplayerMode)
			{
				if (_nickName != null)
				{
					_nickName.renderer.enabled = false;
				}
				if (_gcName != null)
				{
					_gcName.show( false );
				}
				
				if ( _nidText )
				{
					_nidText.SetActive( false );
				}
			}

			else
			{
				if (_nickName != null)
				{
					_nickName.renderer.enabled = true;
				}
				
				if (_gcName != null)
				{
					_gcName.show( false );
				}
			}
		}
		
			
		else if (NetworkManager.Instance != null && !NetworkManager.Instance.IsMultiplayerEnabled) {
				if (_nickName != null)
				{
					_nickName.renderer.enabled = false;
				}
				if (_gcName != null)
				{
					_gcName.show( false );
				}
				
				if ( _nidText )
				{
					_nidText.SetActive( false );
				}
			}
		    else if (NetworkManager.Instance != null) 
			{
				
				if ( NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE )
				{
					if (_nickName != null)
					{
						_nickName.renderer.enabled = false;
					}
					
					if (_gcName != null)
					{
						_gcName.show( true );
					}
				}
			}
				
			else {
				if (_nickName != null)
				{
					_nickName.renderer.enabled = true;
				}
				
				if (_gcName != null)
				{
					_gcName.show( false );
				}
			}
	}
}
