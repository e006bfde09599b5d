/*
 * Keeps a single shared record of which HandControl takes directional navigation, and whether pad
 * navigation is on at all. Each frame, Update's CheckState compares GamePadManager's gamepad flag
 * and AirPlayManager's split-screen flag against cached copies, and acts only when one of them
 * changes. Joystick and other callers set the moveUp/moveDown/moveLeft/moveRight requests.
 * LateUpdate's InputHandler then applies at most one request to the current control and clears all
 * four. ChangeTab and outside callers switch controls through the CurPadCtrl setter, which
 * unselects the old control, selects the new one, and in combat switches how the combat buttons
 * are invoked.
 */
using UnityEngine;

public class IGMPadCtrlManager : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null before Awake and after
	/// destruction.
	/// </summary>
	private static IGMPadCtrlManager _instance;
	
	/// <summary>
	/// True while pad navigation is on; EnablePadCtrl and DisablePadCtrl keep
	/// UIManager._padCtrlEnabled in step with it.
	/// </summary>
	private bool _padCtrlEnabled;
	/// <summary>
	/// Last seen value of GamePadManager.GamePadEnabled, so icon changes in CheckState happen once
	/// per transition rather than every frame.
	/// </summary>
	private bool _gamepadEnabled;
	
	private HandControl _curPadCtrl;
	public static IGMPadCtrlManager Instance {
		get{ return _instance; }
	}
	
	public bool PadCtrlEnabled {
		get{ return _padCtrlEnabled; }
	}
	
	public HandControl CurPadCtrl {
		get{ return _curPadCtrl; }
		set {
			// While CurLvl is 0 or -2 the assignment is ignored: the old control stays current and
			// no select or unselect callbacks run.
			if (AirPlayManager.Instance.CurLvl == 0 || AirPlayManager.Instance.CurLvl == -2) {
				return;
			}
			
			// Assigning the control that is already current still calls OnUnselected and then
			// OnSelected on it.
			if (_curPadCtrl != null) {
				_curPadCtrl.OnUnselected ();
			}
			_curPadCtrl = value;
			if (_curPadCtrl != null) {
				Logger.log(LOG_TYPE.HandCtrl, ("curhandctrl set to " + _curPadCtrl.gameObject.name));
				_curPadCtrl.OnSelected();
			} else {
				Logger.log(LOG_TYPE.HandCtrl, "curhandctrl set to null");
			}
			// Only in combat: with split screen on, a non-null control switches the button input
			// to SetBtnInvokeToAP and null restores the default; the joypad tutorial shows while
			// IsTutorialAPFinished is false.
			if (GameManager.Instance.CurrentState == GameManager.State.COMBAT) {
				if (_curPadCtrl != null){
					if (AirPlayManager.Instance.SplitScreenEnabled) {
						CombatController.Instance._buttonInput.SetBtnInvokeToAP ();
					}
					if (TutorialManager.Instance.IsTutorialAPFinished == false) {
						CombatController.Instance._buttonInput.ShowJoyPadTutorial();
					}
				}else{
					if (AirPlayManager.Instance.SplitScreenEnabled) {
						CombatController.Instance._buttonInput.SetBtnInvokeToDefault ();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// One-shot navigation requests, consumed and cleared by InputHandler in LateUpdate.
	/// </summary>
	private bool _moveUp;
	private bool _moveDown;
	private bool _moveLeft;
	private bool _moveRight;
	
	
	public bool moveUp
	{
		get{ return _moveUp; }
		set{ _moveUp = value; }
	}
	
	public bool moveDown {
		set{ _moveDown = value; }
		get{ return _moveDown; }
	}
	
	public bool moveLeft {
		set{ _moveLeft = value; }
		get{ return _moveLeft; }
	}
	
	public bool moveRight {
		set{ _moveRight = value; }
		get{ return _moveRight; }
	}
	
	
	void Awake(){
		_instance = this;
	}
	
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
		
		CheckState ();
		
	}
	
	/// <summary>
	/// LateUpdate runs after every Update, so requests set during this frame's Update are applied
	/// in the same frame.
	/// </summary>
	void LateUpdate() {
		InputHandler();
	}
	
	private void CheckState() {
		if (GamePadManager.Instance == null) {
			return;
		}
		
		// Pad navigation is on if either a gamepad or split screen is active; for example, split
		// screen with no gamepad enables navigation but leaves the gamepad icons off.
		if (GamePadManager.Instance.GamePadEnabled == true || AirPlayManager.Instance.SplitScreenEnabled) {
			if (_padCtrlEnabled == false) {
				EnablePadCtrl();
			}
		} else {
			if (_padCtrlEnabled == true) {
				DisablePadCtrl();
			}
		}
		
		// Gamepad icons and the instruction panel follow the gamepad flag alone; the panel is
		// shown on connect but is not hidden here on disconnect.
		if (GamePadManager.Instance.GamePadEnabled == true) {
			if (_gamepadEnabled == false) {
				if (_curPadCtrl != null) {
					_curPadCtrl.SetIcon(true);
				}
				if (GamepadInstructionController.Instance != null) {
					GamepadInstructionController.Instance.Show();
				}
				if (GameManager.Instance.CurrentState == GameManager.State.COMBAT) {
					CombatController.Instance._buttonInput.hpGamepadIcon.SetActive(true);
					CombatController.Instance._buttonInput.rageGamepadIcon.SetActive(true);
				}
				_gamepadEnabled = true;
				
			}
		} else {
			if (_gamepadEnabled == true) {
				if (_curPadCtrl != null) {
					_curPadCtrl.SetIcon(false);
				}
				if (GameManager.Instance.CurrentState == GameManager.State.COMBAT) {
					CombatController.Instance._buttonInput.hpGamepadIcon.SetActive(false);
					CombatController.Instance._buttonInput.rageGamepadIcon.SetActive(false);
				}
				_gamepadEnabled = false;
			}
		}
	}
	
	
	private void InputHandler() {
		if (GamePadManager.Instance == null) {
			return;
		}
		
		// This early return skips the reset at the end, so requests stay pending until navigation
		// is enabled and a control is set.
		if (_padCtrlEnabled == false || _curPadCtrl == null) {
			return;
		}
		
		// Only one direction acts per frame, in the order up, down, left, right; the reset below
		// drops any other request set in the same frame.
		if (_moveUp) {	
			// When the current control is the PvP rank's handCtrl, vertical moves also turn the
			// page: up passes false and down passes true.
			if(PvPRankController.Instance!=null&&_curPadCtrl==PvPRankController.Instance.handCtrl){
				PvPRankController.Instance.changePage(false);
			}

			_curPadCtrl.ChangeBtnV (true);
		}
		else if (_moveDown) {
			if(PvPRankController.Instance!=null&&_curPadCtrl==PvPRankController.Instance.handCtrl){
				PvPRankController.Instance.changePage(true);
			}
			_curPadCtrl.ChangeBtnV (false);
		}
		else if (_moveLeft) {
			_curPadCtrl.ChangeBtnH (true);
		}
		else if (_moveRight) {
			_curPadCtrl.ChangeBtnH (false);
		}
		
		
		_moveUp = false;
		_moveDown = false;
		_moveLeft = false;
		_moveRight = false;
	}
	
	public void EnablePadCtrl() {
		UIManager._padCtrlEnabled = true;
		
		_padCtrlEnabled = true;
		// In combat, SetBtnPosWhenGamepad runs even with no current control; in HOME only the
		// control's icon and selected button change; in other states only the flags change.
		if (GameManager.Instance.CurrentState == GameManager.State.COMBAT) {
			if (_curPadCtrl != null) {
				_curPadCtrl.SetIcon(true);
				if (_curPadCtrl._selectedBtn != null) {
					_curPadCtrl._selectedBtn.Selected = true;
				}
				
				if (AirPlayManager.Instance.SplitScreenEnabled) {
					CombatController.Instance._buttonInput.SetBtnInvokeToAP ();
				}
			}
			CombatController.Instance._buttonInput.SetBtnPosWhenGamepad ();
		} else if (GameManager.Instance.CurrentState == GameManager.State.HOME) {
			
			if (_curPadCtrl != null) {
				_curPadCtrl.SetIcon(true);
				if (_curPadCtrl._selectedBtn != null) {
					_curPadCtrl._selectedBtn.Selected = true;
				}
			}
			
		}
	}
	
	/// <summary>
	/// Mirror of EnablePadCtrl: the icon is hidden, the selected button is deselected, and in
	/// combat the button positions are reapplied.
	/// </summary>
	public void DisablePadCtrl() {
		UIManager._padCtrlEnabled = false;
		
		_padCtrlEnabled = false;
		if (GameManager.Instance.CurrentState == GameManager.State.COMBAT) {
			if (_curPadCtrl != null) {
				_curPadCtrl.SetIcon(false);
				if (_curPadCtrl._selectedBtn != null) {
					_curPadCtrl._selectedBtn.Selected = false;
				}
				
			}
			CombatController.Instance._buttonInput.SetBtnPosWhenGamepad ();
		} else if (GameManager.Instance.CurrentState == GameManager.State.HOME) {
			if (_curPadCtrl != null) {
				_curPadCtrl.SetIcon(false);
				if (_curPadCtrl._selectedBtn != null) {
					_curPadCtrl._selectedBtn.Selected = false;
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Requires a non-null current control. A neighbour is chosen only if its tab's control is
	/// enabled, its object is active and it is not hidden; otherwise nothing changes, and the
	/// setter's level check can still ignore the switch.
	/// </summary>
	public void ChangeTab(bool next) {
		if (next && _curPadCtrl._nextHandCtrl != null && _curPadCtrl._nextHandCtrl._tab.controlIsEnabled && _curPadCtrl._nextHandCtrl._tab.gameObject.activeSelf && !_curPadCtrl._nextHandCtrl._tab.IsHidden ()) {
			CurPadCtrl = _curPadCtrl._nextHandCtrl;
		} else if (!next && _curPadCtrl._prevHandCtrl != null && _curPadCtrl._prevHandCtrl._tab.controlIsEnabled && _curPadCtrl._prevHandCtrl._tab.gameObject.activeSelf && !_curPadCtrl._prevHandCtrl._tab.IsHidden ()) {
			CurPadCtrl = _curPadCtrl._prevHandCtrl;
		}
	}
	
	/// <summary>
	/// Clears the static reference so Instance does not return a destroyed object.
	/// </summary>
	void OnDestroy() {
		_instance = null;
	}
}
