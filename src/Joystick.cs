/*
 * Turns analog axes, gamepad stick and touch drags into a flat movement direction, which it passes
 * to subscribers through PadPressAction. When IGMPadCtrlManager has pad navigation on, it turns
 * held drags into repeating move requests instead. Update reads the Horizontal and Vertical axes
 * first and skips touch for any frame that has axis input; otherwise InputHandlerTouchScreen
 * anchors the stick where a lower-left touch starts and measures the offset from that anchor.
 * MovePad rotates the offset, or the gamepad stick when it is off centre, into camera space and
 * flattens it to a unit direction. LateUpdate places the sprite on screen at the anchor.
 * SetUIToAP, SetUIToDefault and the tutorial methods switch between a fixed layout and a floating
 * one.
 */
using UnityEngine;

/// <summary>
/// Joystick控制
/// 处理Joystick的Trigger的显示
/// </summary>
public class Joystick : MonoBehaviour
{
	
	/// <summary>
	/// Both values are in seconds of Time.realtimeSinceStartup: a hold must last more than 0.25 s
	/// before the first request, and later requests come at most every 0.25 s.
	/// </summary>
	const float holdtimeThreshold = .25f;
	const float invokeInterval = .25f;
	
	
	//摇杆默认的大小
	public float scaleDefault;
	
	//摇杆在ap裸机时的大小
	public float scalePhoneAP;
	
	//摇杆在ap平板时的大小
	public float scalePadAP;
	
	//摇杆在ap时的固定位置
	public Transform fixedPosition;
	
	/// <summary>
	/// Backing field for IsActiveMove; assign through the property when the sprite should show or
	/// hide.
	/// </summary>
	private bool _isActiceMove;
	
	public delegate void PadPress(bool isPress,Vector3 dir);
	
	private Transform _transform;
	
	private Camera _uiCamera;
	private PackedSprite _sprite;
	private Vector3 scaleBase = new Vector3(1,1,1);
	
	/// <summary>
	/// -1 means no touch is being tracked.
	/// </summary>
	private int _fingerId = -1;
	
	
	/// <summary>
	/// For touch this is the offset from the anchor in pixels, with screen x in x and screen y in
	/// z; for axes it holds the raw axis values; y is never used.
	/// </summary>
	private Vector3 _position = Vector3.zero;
	
	public PadPress PadPressAction;
	
	/// <summary>
	/// Screen position of the touch anchor, with screen y stored in z to match _position.
	/// </summary>
	private Vector3 _guiCenter = Vector3.zero;
	private Vector3 _screenPos = Vector3.zero;
	
	/// <summary>
	/// Static, so it is shared by all instances. A negative value, set by MoveOut, makes MovePad
	/// drop non-gamepad input, and LateUpdate uses it as the depth when converting screen to world.
	/// </summary>
	private static int _zPos = 200;
	
	
	/// <summary>
	/// While true, lifting the finger does not hide the stick and LateUpdate does not move it.
	/// </summary>
	private bool _tutorial = false;
	/// <summary>
	/// While true, the IsActiveMove setter no longer shows or hides the sprite and LateUpdate no
	/// longer repositions it.
	/// </summary>
	private bool fixedPos = false;
	
	/// <summary>
	/// Remembers that the last frame had axis input, so that exactly one release is sent when the
	/// axes return to zero.
	/// </summary>
	private bool hasJoystickInput;
	
	
	/// <summary>
	/// Direction seen by the previous IGMPadCtrlHandler call; requests fire only while this matches
	/// the current direction.
	/// </summary>
	private HOLDDIR lastHoldDir = HOLDDIR.NONE;
	
	//切换虚拟摇杆按钮摆放的位置
	public void SetUIToAP()
	{
		//ap连接时，调整虚拟摇杆到点击佩戴者指定的中心位置
		transform.position = fixedPosition.position;
		MoveIn();
		// IsActiveMove is set before fixedPos so that its setter still shows the sprite; once
		// fixedPos is true, the sprite stays shown.
		IsActiveMove = true;
		fixedPos = true;
		//调整摇杆的大小
		switch(AirPlayManager.Instance.DeviceType)
		{
		case AirPlayManager.DEVICETYPE.Phone4:
		case AirPlayManager.DEVICETYPE.Phone5:
		case AirPlayManager.DEVICETYPE.Phone5S:					
		case AirPlayManager.DEVICETYPE.Pod4:
		case AirPlayManager.DEVICETYPE.Pod5:
			transform.localScale = scaleBase * scalePhoneAP;
			break;
		case AirPlayManager.DEVICETYPE.Pad12:
		case AirPlayManager.DEVICETYPE.Pad34:
			transform.localScale = scaleBase * scalePadAP;
			break;
		// For an unlisted device type the scale is left as it was and only a log line is written.
		default:
			Logger.log(LOG_TYPE.AirPlay, "unknown device type.");
			break;
		}
		
		SetPartPos();
	}
	
	//恢复虚拟摇杆按钮摆放的位置
	public void SetUIToDefault()
	{
		
		// fixedPos is cleared first so that the IsActiveMove setter can hide the sprite again; in
		// the tutorial the stick instead returns to the same position TutorialShow uses.
		fixedPos = false;
		
		if (!_tutorial) {
			IsActiveMove = false;
		}
		else {
			Vector3 temp = new Vector3 (-280f, -190f, 110f);
			transform.position = temp;
		}
		transform.localScale = scaleBase * scaleDefault;
		
		SetPartPos();
	}
	
	public void SetPartPos()
	{
		// Puts the tutorial pulse particles one unit lower in z than their targets: one at the
		// hint image, the other two at the stick. Each particle is null outside the tutorial, so
		// the checks skip it.
		Vector3 UIPosTemp = Vector3.zero;
		
		UIPosTemp = tutorialHintAP_movepad.transform.position;
		UIPosTemp += new Vector3(0,0,-1f);
		
		if(pulsepartcleOnTVWhenAP)
		{
			pulsepartcleOnTVWhenAP.transform.position = UIPosTemp;
		}
		
		
		UIPosTemp = Vector3.zero;
		
		UIPosTemp = transform.position;
		UIPosTemp += new Vector3(0,0,-1f);
		
		if(pulsepartcleDefault)
		{
			pulsepartcleDefault.transform.position = UIPosTemp;
		}
		
		if(pulsepartcleOnDeviceWhenAP)
		{
			pulsepartcleOnDeviceWhenAP.transform.position = UIPosTemp;
		}
	}
	
	
	public void ConnectionFunction(PadPress pp)
	{
		// Handlers are multicast and are cleared only in OnDestroy; subscribing the same handler
		// twice makes it run twice per call.
		PadPressAction += pp;
	}
	
	public void MovePad(bool isPress,Vector3 dir)
	{
		// When the gamepad is on and its stick is off centre, the arguments are ignored and
		// GamePadManager's stick position and press state are sent instead. With the stick
		// centred, the call falls through to the normal path.
		if (GamePadManager.Instance.GamePadEnabled && GamePadManager.Instance._position != Vector3.zero) {
			if (CombatController.Instance.PlayerAcceptInput == false) {
				return;
			}
			
			if(GamePadManager.Instance.stickPressed)
			{
				TutorialManager.Instance.OnPressButton(0);
			}
			if (PadPressAction != null) {
				Vector3 dir2 = CameraController.Inst().MainCamera.transform.TransformDirection (GamePadManager.Instance._position);
				dir2.y = 0;
				dir2.Normalize ();
				PadPressAction (GamePadManager.Instance.stickPressed, dir2);
			}
			
			return;
			
		}
		

		
		// After MoveOut sets _zPos to -200, all non-gamepad calls stop here until MoveIn restores
		// 200.
		if (_zPos < 0)
		{
			//在新手教程的靠近场景中隐藏虚拟摇杆
			//同事停止回调
			return;
		}
		
		// Only presses are blocked when the player cannot accept input, so a release can still
		// reach subscribers and stop a held move.
		if(isPress)
		{
			if (CombatController.Instance.PlayerAcceptInput == false) {
				return;
			}
		
			TutorialManager.Instance.OnPressButton(0);
		}
		Logger.log(LOG_TYPE.AllInput,isPress+""+dir.ToString());
		
		if(PadPressAction!=null)
		{
			//转化为Camera坐标
			Vector3 dir2 = CameraController.Inst().MainCamera.transform.TransformDirection(dir);
			dir2.y = 0;
			dir2.Normalize();
			PadPressAction(isPress,dir2);
		}
	}

	
	void OnDestroy()
	{
		PadPressAction = null;
	}
	
	public void MoveIn()
	{
		_zPos = 200;
	}
	
	/// <summary>
	/// The release is sent before _zPos goes negative, because afterwards MovePad would return
	/// before reaching subscribers.
	/// </summary>
	public void MoveOut()
	{
		IsActiveMove = false;
		_position = Vector3.zero;
		MovePad(false,_position);
		_zPos = -200;
	}
	
	
	public Vector3 Position
	{
		get{
			return _position;
		}
		set{
			_position = value;
		}
	}
	
	// Use this for initialization
	public void Awake ()
	{
		_transform = transform;
		
		// Used only as a null check in LateUpdate; the actual conversion there uses
		// UIManager.instance.rayCamera.
		_uiCamera = UIManager.mainCamera; 
		
		_sprite = GetComponent<PackedSprite> ();
		
		// _sprite must be fetched before this line, because the setter hides the sprite through
		// it.
		IsActiveMove = false;
		
		_tutorial = false;
		
		_zPos = 200;
		
		AdjustButtonSizeAndPos ();
	}
	
	public void AdjustButtonSizeAndPos ()
	{
	}
	
	public void Disable ()
	{
	}
	
	public bool IsActiveMove
	{
		get{ return _isActiceMove;}
		set{
			_isActiceMove = value;
			
			if(!fixedPos)
			{
				if(_isActiceMove)
				{
					_sprite.Hide (false);	
				}
				else
				{
					_sprite.Hide (true);
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps the anchor at least a tenth of the screen width from the left and bottom edges. With
	/// integer division on a 1136-wide screen the minimum is 113, so a touch at (40,300) anchors at
	/// (113,300).
	/// </summary>
	private void validCenter()
	{
		float size = UnityEngine.Screen.width/10;
		if(_guiCenter.x < size)
		{
			_guiCenter.x = size;
		}
		if(_guiCenter.z < size)
		{
			_guiCenter.z = size;
		}
	}
	
	
	// Update is called once per frame
	public void Update ()
	{
		
		
		// When paused without split screen, no input is read; OnGamePause releases any move that
		// was held.
		if (CombatController._inPause && !AirPlayManager.Instance.SplitScreenEnabled) {
			return;
		}

		
		float joystickInput_x = Input.GetAxis ("Horizontal");
		float joystickInput_z = Input.GetAxis ("Vertical");
		// Axis input takes priority, and the return skips touch handling for this frame.
		if (joystickInput_x!=0||joystickInput_z!=0){
			hasJoystickInput = true;
			_position.x = joystickInput_x;
			_position.z = joystickInput_z;
			MovePad (true, _position);
			return;
		} else {
			if(hasJoystickInput){
				hasJoystickInput = false;
				_position = Vector3.zero;
				MovePad(false,_position);
			}
		}
		
		
		InputHandlerTouchScreen ();
		
	}
	
	/// <summary>
	/// Mouse and keyboard version of the touch handler. A left click in the lower-left region
	/// anchors the stick, dragging measures the offset and releasing clears it. When the stick is
	/// idle and no gamepad is on, WASD or the arrow keys set unit axis values.
	/// </summary>
	private void InputHandlerMouseKeyboard ()
	{
		bool flag = true;
		bool sendFlag = false;
		bool active = false;
		
		if (_isActiceMove) {
			// Releasing during pad navigation restarts the hold timer, so the next hold waits the
			// full threshold.
			if (Input.GetMouseButtonUp (0)) {
				IsActiveMove = false;
				_position = Vector3.zero;
				
				sendFlag = false;
				
				if (IGMPadCtrlManager.Instance.CurPadCtrl!=null && IGMPadCtrlManager.Instance.PadCtrlEnabled) {
                	holdStartTime = Time.realtimeSinceStartup;
				}
				
				active = true;
			} else if (Input.GetMouseButton (0)) {
				
				_position.x = Input.mousePosition.x - _guiCenter.x;
				_position.z = Input.mousePosition.y - _guiCenter.z;
				
				
				if(IGMPadCtrlManager.Instance.CurPadCtrl!=null && IGMPadCtrlManager.Instance.PadCtrlEnabled){
                	IGMPadCtrlHandler();
				}else{
					sendFlag = true;
				}
				active = true;
			}
		
		} else {
			bool _isInRightArea = false;
			if (AirPlayManager.Instance.SplitScreenEnabled == true) {
				if (CameraController.Inst()) {
					Rect r  = CameraController.Inst().apCam.pixelRect;
					if (Input.GetMouseButtonDown (0)) {
						// In split screen the region is the left half of the apCam pixel rect,
						// below its top edge.
						if (Input.mousePosition.x < r.x + r.width/2) {
							if (Input.mousePosition.y < r.y + r.height) {
								_isInRightArea = true;
							}
						}
					}
				}
			}
			else{
				if(Input.GetMouseButtonDown (0))
				{
					if(Input.mousePosition.x < Screen.width/2)
					{
						if(Input.mousePosition.y < Screen.height*3/4)
						{
							_isInRightArea = true;
						}
					}
				}
			}

			if (_isInRightArea)
			{
				_guiCenter.x = Input.mousePosition.x;
				_guiCenter.z = Input.mousePosition.y;

				validCenter ();
				_position = Vector3.zero;
				IsActiveMove = true;
				active = true;
				
			} 
		}
		
		// Mouse activity, or any frame with a gamepad on, sends sendFlag as it stands. Otherwise
		// the keys decide: for example, holding A and W sends (-1,0,1) as a press.
		if ((active && !GamePadManager.Instance.GamePadEnabled) || GamePadManager.Instance.GamePadEnabled) {
			MovePad (sendFlag, _position);
		} else if (!GamePadManager.Instance.GamePadEnabled) {
			if (Input.GetKey (KeyCode.A) || Input.GetKey (KeyCode.LeftArrow)) {
				_position.x = -1;
				sendFlag |= flag;
			} else if (Input.GetKey (KeyCode.D) || Input.GetKey (KeyCode.RightArrow)) {
				_position.x = 1;
				sendFlag |= flag;
			} else {
				_position.x = 0;
			}
			
			
			if (Input.GetKey (KeyCode.S) || Input.GetKey (KeyCode.DownArrow)) {
				_position.z = -1;
				sendFlag |= flag;
			} else if (Input.GetKey (KeyCode.W) || Input.GetKey (KeyCode.UpArrow)) {
				_position.z = 1;
				sendFlag |= flag;
			} else {
				_position.z = 0;
			}
		
			MovePad (sendFlag, _position);
		}
	}
	
	private void InputHandlerTouchScreen ()
	{
	
		int count = Input.touchCount;
		bool isFind = false;
		
		bool sendFlag = false;
		
		// Only the first touch in the left half and bottom three quarters of the screen is
		// handled; on a 1136x640 screen that means x<568 and y<480. The break below ignores all
		// later touches.
		for (int i = 0; i < count; i++) {
			Touch t = Input.GetTouch (i);
			
			if(t.position.x < Screen.width/2)
			{
				if(t.position.y < Screen.height*3/4)
				{
					isFind = true;
				}
			}
			
			if (isFind) {
				if (_isActiceMove) {
					if(_tutorial)
					{
						TutorialManager.Instance.OnPressButton(0);
					}
					// While the stick is active, only the tracked finger updates it; if another
					// finger is the first touch found, nothing changes this frame.
					if (t.fingerId == _fingerId) {
						if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
							IsActiveMove = false;
							_position = Vector3.zero;
							
							if(IGMPadCtrlManager.Instance.CurPadCtrl!=null && IGMPadCtrlManager.Instance.PadCtrlEnabled){
	                			holdStartTime = Time.realtimeSinceStartup;
								
							}else{
								sendFlag = false;
							}
							
						} else {
							_position.x = t.position.x - _guiCenter.x;
							_position.z = t.position.y - _guiCenter.z;
							// During pad navigation drags feed IGMPadCtrlHandler and sendFlag
							// stays false, so subscribers receive only release calls.
							if(IGMPadCtrlManager.Instance.CurPadCtrl!=null && IGMPadCtrlManager.Instance.PadCtrlEnabled){
	                			IGMPadCtrlHandler();
							}else{
								sendFlag = true;
							}
						}
					}
				} else {
					
					// A new touch only sets the anchor and a zero offset; the offset starts to
					// change on later frames.
					IsActiveMove = true;
					_fingerId = t.fingerId;
					
					_guiCenter.x = t.position.x;
					_guiCenter.z = t.position.y;
					
					validCenter ();
					_position = Vector3.zero;
					
				}
				break;
			}
		}
		
		// With no qualifying touch, a release with a zero offset is still sent below on every such
		// frame.
		if (!isFind) {
			_fingerId = -1;
			_position = Vector3.zero;
			
			if (!_tutorial) {
				IsActiveMove = false;
			}
			
		} 
		
		MovePad (sendFlag, _position);
	}
	
	
	/// <summary>
	/// Dead zone on each axis of _position; for touch this is one pixel.
	/// </summary>
	float holdDistThreshold = 1.0f;
	
	
	
	float holdStartTime;
	float lastInvokeTime;
	
	/// <summary>
	/// The dominant axis picks the direction, and ties go vertical; for example, (-50,20) gives
	/// LEFT. Changing direction outside the dead zone does not restart holdStartTime, so the new
	/// direction can fire on its next frame once invokeInterval has passed.
	/// </summary>
	private void IGMPadCtrlHandler() {
        if (Mathf.Abs(_position.x) > holdDistThreshold || Mathf.Abs(_position.z) > holdDistThreshold) {
            HOLDDIR holddir = HOLDDIR.RELEASE;

            if (Mathf.Abs(_position.x) > Mathf.Abs(_position.z)) {
                if (_position.x < 0f) {
                    holddir = HOLDDIR.LEFT;
                } else {
                    holddir = HOLDDIR.RIGHT;
                }
            } else {
                if (_position.z < 0f) {
                    holddir = HOLDDIR.DOWN;
                } else {
                    holddir = HOLDDIR.UP;
                }
            }
			
			if(holddir == lastHoldDir) {
				if (Time.realtimeSinceStartup - holdStartTime > holdtimeThreshold 
					&& Time.realtimeSinceStartup - lastInvokeTime > invokeInterval) {
					
					
					switch(holddir) {
                    case HOLDDIR.LEFT:
                        IGMPadCtrlManager.Instance.moveLeft = true;
                        lastInvokeTime = Time.realtimeSinceStartup;
                        break;
                    case HOLDDIR.RIGHT:
                        IGMPadCtrlManager.Instance.moveRight = true;
                        lastInvokeTime = Time.realtimeSinceStartup;
                        break;
                    case HOLDDIR.UP:
                        IGMPadCtrlManager.Instance.moveUp = true;
                        lastInvokeTime = Time.realtimeSinceStartup;
                        break;
                    case HOLDDIR.DOWN:
                        IGMPadCtrlManager.Instance.moveDown = true;
                        lastInvokeTime = Time.realtimeSinceStartup;
                        break;
                    default:
					    break;
					}
					
				}
			}
			lastHoldDir = holddir;
			
        } else {
			// Back inside the dead zone, the timer restarts and the stored direction clears.
			holdStartTime = Time.realtimeSinceStartup;
			lastHoldDir = HOLDDIR.NONE;
		}
		
	}
	
	public void OnGamePause()
	{
		// In split screen the stick keeps working during a pause, matching Update's pause check.
		if (!AirPlayManager.Instance.SplitScreenEnabled) {
			ReleaseMove ();
		}
	}
	
	public void ReleaseMove()
	{
		_fingerId = -1;
		_position = Vector3.zero;
		// The release goes out while the offset is zero; hiding the stick comes after.
		MovePad (false, _position);
		IsActiveMove = false;
	}
	
	void LateUpdate ()
	{
		if (_uiCamera != null && _isActiceMove) {
			
			// Skipped in the tutorial and with fixedPos, so the stick stays where it was placed.
			// Otherwise the anchor's screen x and y go through rayCamera, with _zPos as the depth.
			if (_tutorial) {
				return;
			}
			
			//使用DPI适配分辨率之后的摇杆坐标计算
			//因为渲染正确坐标的Camera固定为ui Camera,所以使用这个camera作为转化计算
			
			
			_screenPos.x = _guiCenter.x;
			_screenPos.y = _guiCenter.z;
			_screenPos.z = _zPos;
			
			
			Camera cam = UIManager.instance.rayCamera;

			
			if(!fixedPos)
				_transform.position = cam.ScreenToWorldPoint(_screenPos);
		
		}
	}
	
	/// <summary>
	/// Particle ids filled by InitPlayer in TutorialShow and used by TutourialHide to stop the
	/// effects.
	/// </summary>
	private int _pid;
	
	private int _pid_ap;
	private int _pid_ap1;

	public GameObject tutorialHintAP_movepad;
	
	public GameObject gamepadTutorial;
	
	
	public GameObject tutorialHintAP_devicebg;
	
	/// <summary>
	/// Created through ref in TutorialShow and set back to null in TutourialHide.
	/// </summary>
	private GameObject pulsepartcleDefault;
	private GameObject pulsepartcleOnTVWhenAP;
	private GameObject pulsepartcleOnDeviceWhenAP;
	
	
	
	[ContextMenu("TutorialShow")]
	public void TutorialShow(){
		
		//摇杆激活
		IsActiveMove = true;
		
		_tutorial = true;
		
		//提示图片显示
		
		tutorialHintAP_movepad.SetActive(true);
		tutorialHintAP_devicebg.SetActive(true);
		
		//手柄按键提示
		if (GamePadManager.Instance.GamePadEnabled) {
			gamepadTutorial.SetActive (true);
		}
		
		//摇杆位置
		Vector3 temp = new Vector3(-280f,-190f,110f);
		transform.position = temp;
		
		
		//提示图片位置
		temp += new Vector3(0,0,-1f);
		
		// The default pulse is hidden in split screen and is registered in uiObj_HideInTV; the
		// next one, at the hint image, is hidden outside split screen and is registered in
		// uiObj_ShowInTV.
		ParticleManager.Instance.InitPlayer (CombatController.Instance._buttonInput._particle,
			-1f, ref temp, out _pid, ref pulsepartcleDefault);
		ParticleManager.Instance.PlayDirectly(_pid);
		
		if(pulsepartcleDefault)
		{
			if(AirPlayManager.Instance.SplitScreenEnabled)
			{
				pulsepartcleDefault.SetActive(false);
			}
			CombatController.Instance._buttonInput.uiObj_HideInTV.Add(pulsepartcleDefault);
		}
		
		Vector3 UIPosTemp = tutorialHintAP_movepad.transform.position;
		UIPosTemp += new Vector3(0,0,-1f);
		ParticleManager.Instance.InitPlayer (CombatController.Instance._buttonInput._particle,
			-1f, ref UIPosTemp, out _pid_ap1, ref pulsepartcleOnTVWhenAP);
		ParticleManager.Instance.PlayDirectly(_pid_ap1);
		
		if(pulsepartcleOnTVWhenAP)
		{
			if(!AirPlayManager.Instance.SplitScreenEnabled)
			{
				pulsepartcleOnTVWhenAP.SetActive(false);
			}
			CombatController.Instance._buttonInput.uiObj_ShowInTV.Add(pulsepartcleOnTVWhenAP);
		}
		
		
		
		ParticleManager.Instance.InitPlayer (CombatController.Instance._buttonInput._particle,
			-1f, ref temp,out _pid_ap, ref pulsepartcleOnDeviceWhenAP);
		ParticleManager.Instance.PlayDirectly(_pid_ap);
		
		if(pulsepartcleOnDeviceWhenAP)
		{
			// Moving the third pulse to the UI2 layer keeps it apart from the other two.
			Utils.ChangeLayerAllByName(pulsepartcleOnDeviceWhenAP,"UI2");
		}
	}
	
	[ContextMenu("TutourialHide")]
	public void TutourialHide(){
		
		// _tutorial is cleared first so that the IsActiveMove call and later touch handling behave
		// as outside the tutorial.
		_tutorial = false;
		IsActiveMove = false;
		
		_position = Vector3.zero;
		
		if (AirPlayManager.Instance.SplitScreenEnabled) {
			transform.position = fixedPosition.position;
		}
		
		//摇杆提示图片隐藏
		gamepadTutorial.SetActive (false);
		tutorialHintAP_movepad.SetActive(false);
		tutorialHintAP_devicebg.SetActive(false);
		
		//摇杆提示按键特效隐藏
		if(pulsepartcleDefault)
		{
			// Removed from the button input's lists before the references are nulled below; the
			// particles themselves are stopped with zero delay.
			CombatController.Instance._buttonInput.uiObj_HideInTV.Remove(pulsepartcleDefault);
		}
		
		if(pulsepartcleOnTVWhenAP)
		{
			CombatController.Instance._buttonInput.uiObj_ShowInTV.Remove(pulsepartcleOnTVWhenAP);
		}
		
		ParticleManager.Instance.StopParticle (_pid, 0f);
		ParticleManager.Instance.StopParticle (_pid_ap, 0f);
		ParticleManager.Instance.StopParticle (_pid_ap1, 0f);
		
		pulsepartcleDefault = null;
		pulsepartcleOnTVWhenAP = null;
		pulsepartcleOnDeviceWhenAP = null;
	}
	
	
}
