/*
 * Drives the tower-selection screen. Show toggles the tower buttons, their name labels, the
 * double-coin tip and the online-player label together. BackToHome hides the screen, plays the
 * exit animation and routes away by game mode. Start hides everything and loads localized texts,
 * and Update refreshes the online count each frame only while the screen is shown in pure-Photon
 * multiplayer.
 */
using UnityEngine;

public class StageSelectController : MonoBehaviour {
	private const int MAX_TOUCHES = 5;
	
	public TowerSelectButtonController[] _towerSelectButtonControllers;
	public SpriteText[] _towerNames;
	
	public SpriteText _tipText;
	public SpriteText _doubleCoinBuffTipText;
	public Animation _backToMainAnimation;
	public AnimationClip _backToMainAnimClip;
	public float _backToMainAnimSpeed;

	public SpriteText _totalPlayerOnlineCount;
	
	public HandControl handCtrl;
	private bool _show;
	/// <summary>
	/// True between a press start and its finish; HandleMouse uses it to tell a new press from a
	/// held one.
	/// </summary>
	private bool _moveBegin;
	
	private static StageSelectController _instance = null;
	public static StageSelectController Instance {
		get {
			// Unity's overloaded checks treat a destroyed object as false, so a stale reference
			// triggers a fresh scene search, which still returns null if no controller exists.
			if(_instance == null || !_instance) {
				_instance = FindObjectOfType(typeof(StageSelectController)) as StageSelectController;
			}
			return _instance;
		}	
	}
	
	void OnDestroy() {
		_instance = null;
	}
	
	void Start() {
		Show(false); 
		_tipText.Text = LanguageTextManager.GetString("IDS_SELECT_TOWER");
		 
		_doubleCoinBuffTipText.Text = LanguageTextManager.GetString("IDS_BONUS_DOUBLE_COINS_CHOOSE_TOWER");
		// The online-player label is found by object name among active children and deactivated;
		// only the first match is touched.
		Transform[] trans = GetComponentsInChildren<Transform>();
		for(int i=0; i<trans.Length; i++){
			if(trans[i].gameObject && trans[i].gameObject.name == "TotalPlayersOnlineText"){
				trans[i].gameObject.SetActive(false);
				break;
			}
		}
	}

	void Update(){
		if(_show && 
		   GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay &&
		   NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE){
			_totalPlayerOnlineCount.Text = string.Format(LanguageTextManager.GetString("IDS_PLAYERS_ONLINE"), NetworkManager.Instance.PlayerCountOnline);
		}
	}
	
	/// <summary>
	/// While Fire1 is held, the first frame starts a press and later frames pass the position on; a
	/// release after a press finishes it. Example: holding for three frames gives TouchStarted,
	/// TouchHandle, TouchHandle, then TouchFinish on release.
	/// </summary>
	public void HandleMouse() {
		if(Input.GetButton ("Fire1")) {
			Vector2 position = new Vector2();
			position.x = Input.mousePosition.x;
			position.y = Input.mousePosition.y;
			if(_moveBegin == false) {
				TouchStarted(position);
			} else {
				TouchHandle(position);
			}
		} else {
			if(_moveBegin == true) {
				TouchFinish();
			}
		}
	}
	
	private void HandleMultiTouch() {
		if(Input.touchCount > 0) {
			int fingerID = 0;
			
			for (int i = 0; i < Input.touchCount && i < MAX_TOUCHES; ++i) {			
				Touch touch = Input.touches[i];
				fingerID = touch.fingerId;
				if(fingerID < MAX_TOUCHES) {
					if(touch.phase == TouchPhase.Began) {
						TouchStarted(touch.position);
					} else if(touch.phase == TouchPhase.Moved) {
						TouchHandle(touch.position);
					} else if(touch.phase == TouchPhase.Ended) {
						TouchFinish();
					}
				}
			}
		}
	}
	
	public void TouchStarted(Vector2 pos) {
		_moveBegin = true;
	}
	
	public void TouchHandle(Vector2 pos) {
	}
	
	public void TouchFinish() {
		_moveBegin = false;	
	}
	
	public void BackToHome() {
		HomeUIController.Instance.isShowingStageSelect = false;
		HomeUIController.Instance.isShowingTowerSelect = false;
		TouchFinish();
		Show(false);
		_backToMainAnimation.clip = _backToMainAnimClip;
		// Starting the state at its end means the clip only visibly runs if _backToMainAnimSpeed
		// is negative, which plays it in reverse.
		AnimationState state = _backToMainAnimation[_backToMainAnimClip.name];
		state.time = state.length;
		state.speed = _backToMainAnimSpeed;
		_backToMainAnimation.Play();
		SoundManager.Instance.PlaySoundEffect("ui_button_back");
		// Single play goes home and invite-based multiplayer returns to its lobby. Any other
		// multiplayer mode resets the network intention state and records the back action before
		// going home.
		if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay) {
			HomeUIController.Instance.GoToHome();
		} else {
			if((NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)) {
				HomeUIController.Instance.GoToGCLobby();
			} else {
				IntentionManager.Instance.NetState = IntentionManager.NetworkState.none;
				PluginManager.Instance.trackLevelSelectBack();
				HomeUIController.Instance.GoToHome();
			}
		}
	}
	
	/// <summary>
	/// Showing clears the selected tower, shows the double-coin tip only while the coin buff is on,
	/// and shows the online label only in pure-Photon multiplayer. Hiding hides the buttons, names
	/// and online label but leaves both tips as they were.
	/// </summary>
	public void Show(bool show) {		
		_show = show;
		if(_show) {
			GameManager.Instance.SelectedTowerId = null;	
			foreach(TowerSelectButtonController towerCtrl in _towerSelectButtonControllers) {
				towerCtrl.Show(true);
			}
			foreach(SpriteText towerName in _towerNames) {
				towerName.Hide(false);
			}
			if(GameManager.Instance.IsCoinBuffOn) {
				_doubleCoinBuffTipText.Hide(false);
			} else {
				_doubleCoinBuffTipText.Hide(true);
			}
			if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay &&
			   NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE){
				_totalPlayerOnlineCount.Hide(false);
			}
			
		} else {
			_totalPlayerOnlineCount.Hide(true);
			foreach(TowerSelectButtonController towerCtrl in _towerSelectButtonControllers) {
				towerCtrl.Show(false);
			}
			foreach(SpriteText towerName in _towerNames) {
				towerName.Hide(true);
			}
		}
	}
	
	public void RefreshTowerLockStats() {
		foreach(TowerSelectButtonController towerCtrl in _towerSelectButtonControllers) {
			towerCtrl.RefreshLockStats();
		}	
	}
}
