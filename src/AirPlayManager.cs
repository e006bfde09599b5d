using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#if UNITY_IPHONE
using UnityEngine.iOS;
using System.Linq;
#endif

public class AirPlayManager : MonoBehaviour {

	[HideInInspector]
	public enum DEVICETYPE{
		None = 0,
		Pad12 = 1,		//iPad1, 2
		Pad34 = 2,		//iPad3, 4
		Phone4 = 3,		//iPhone4, 4S
		Phone5 = 4,		//iPhone5, 5c
		Phone5S = 5,	//iPhone5S
		Pod4 = 6,		//iPod4
		Pod5 = 7,		//iPod5
		Android = 8,	//Android
	}
	const int devWidth_Pad12 = 1024; 
	const int devHeight_Pad12 = 768;
	const int devWidth_Pad34 = 2048;
	const int devHeight_Pad34 = 1536;
	const int devWidth_Phone5 = 1136;
	const int devHeight_Phone5 = 640;
	const int devWidth_Phone4 = 960;
	const int devHeight_Phone4 = 640;
	const int extWidth = 1280;
	const int extHeight = 720;

	static AirPlayManager _instance;

	#region ENUM for scene type
	//keep the same order in build settings of unity
	private enum SCENETYPE{
		NONE = -1,
		BOOTSTRAP = 0,
		ENTERPOINT = 1,
		COMBAT = 2,
		EMPTY = 3,
		WORLDMAP = 4
	}
	#endregion

	#region Public Properties
	public static AirPlayManager Instance{
		get{
			return _instance;
		}
	}
	bool AirPlayModuleOn = true;
	public bool IsDebugEnabled{
		get{ return _isDebugEnabled; }
		set{ _isDebugEnabled = value; }
	}
	public List<Camera> tvCams{
		get{ return _tvCams; }
		set{ _tvCams = value; }
	}
	public List<Camera> deviceCams{
		get{ return _deviceCams; }
		set{ _deviceCams = value; }
	}
	public bool SplitScreenEnabled{
		get{ return splitScreenEnabled; }
	}
	public bool InEditor{
		get{ return _inEditor; }
	}
	public DEVICETYPE fakeDevType = DEVICETYPE.Pad34;
	#endregion

	#region Private Properties
	bool _isDebugEnabled;
	List<Camera> _tvCams;
	List<Camera> _deviceCams;
	private bool cameraReady{
		get{
			if(_tvCams != null && _deviceCams!=null){
				if(_tvCams.Count> 0 && _deviceCams.Count>0){
					foreach(Camera cam1 in _tvCams){
						if(cam1 == null){
							if(log) Logger.log(LOG_TYPE.AirPlay, "one of tvCams is null!");
							return false;
						}
					}
					foreach(Camera cam2 in _deviceCams){
						if(cam2 == null){
							if(log) Logger.log(LOG_TYPE.AirPlay, "one of deviceCams is null!");
							return false;
						}
					}
					return true;
				}else{
					if(log) Logger.log(LOG_TYPE.AirPlay, "tvCams or deviceCams array\'s Length is 0!");
					return false;
				}
			}else{
				if(log) Logger.log(LOG_TYPE.AirPlay, "tvCams or deviceCams array is null!");
				return false;
			}
		}
	}
	private bool displayReady{
		get{
			if(Display.displays.Length>1){
				return true;
			}else{
				if(log) Logger.log(LOG_TYPE.AirPlay, "No 2nd display connected!");
				return false;
			}

		}
	}
	bool autoSwitchInEditor = false;	//usually false, only be on when really test
	bool splitScreenOn = false;
	bool splitScreenEnabled = false;
	bool log = true;
	private bool splitScreenReady{
		get{
			if(_inEditor){
				return splitScreenOn && cameraReady;
			}else{
				return splitScreenOn && cameraReady && displayReady;
			}
		}
	}
	private bool _inEditor = false;
	bool _inIOS = false;
	public bool uiCtrlShowInDeviceWhenAP = false;
	
	PackedSprite bg_ap;

	int w_dev = devWidth_Phone5;
	int h_dev = devHeight_Phone5;
	int w_ext = extWidth;
	int h_ext = extHeight;
	#endregion

	#region Public Property
	public DEVICETYPE DeviceType{
		get{
			if(_inEditor){
				return fakeDevType;
			}else if(_inIOS){
				//unity bug: SystemInfo.deviceModel not work in < 4.2.2
				//workaround: use function from a 3rd party lib that use DeviceNameChcek.h/m
				string machineName = DeviceNameChecker.GetMachineName();
				//iPhone
				if(machineName.Contains("Phone6")){
					return DEVICETYPE.Phone5S;
				}else if(machineName.Contains("Phone5")){

					return DEVICETYPE.Phone5;
				}else if(machineName.Contains("Phone4")){
					return DEVICETYPE.Phone4;
				}else if(machineName.Contains("Pod5")){
					return DEVICETYPE.Pod5;
				}else if(machineName.Contains("Pod4")){
					return DEVICETYPE.Pod4;
				}else if(machineName.Contains("Pad1") || machineName.Contains("Pad2")){
					return DEVICETYPE.Pad12;
				}else if(machineName.Contains("Pad3") || machineName.Contains("Pad4")){
					return DEVICETYPE.Pad34;
				}

				return DEVICETYPE.None;
			}else{
				return DEVICETYPE.Android;
			}
		}
	}
	#endregion

	#region Enable/Disable method
	void Enable(){
		Logger.log(LOG_TYPE.AirPlay, "now enable splitscreen");
		ConsoleManager.Instance.OutputToConsole("now enable splitscreen", EW_OUTPUT_TYPE.NETWORK);
		InitCamera();
		InitUI();
		splitScreenEnabled = true;
	}
	void InitCamera(){
		Logger.log(LOG_TYPE.AirPlay, "initializing cameras");
		ConsoleManager.Instance.OutputToConsole("initializing cameras", EW_OUTPUT_TYPE.NETWORK);
		foreach(Camera cam1 in _deviceCams){
			Logger.log(LOG_TYPE.AirPlay, "device cam name: " + cam1.gameObject.name);
			ConsoleManager.Instance.OutputToConsole("device cam name: ", EW_OUTPUT_TYPE.NETWORK);
			if(curLvl != (int)SCENETYPE.WORLDMAP){
				cam1.enabled = true;
			}
		}

		w_dev = devWidth_Phone5;
		h_dev = devHeight_Phone5;
		w_ext = extWidth;
		h_ext = extHeight;

		if(_inEditor){
			switch(fakeDevType){
			case DEVICETYPE.Phone4:
			case DEVICETYPE.Pod4:
				w_dev = devWidth_Phone4;
				h_dev = devHeight_Phone4;
				break;
			case DEVICETYPE.Phone5:
			case DEVICETYPE.Phone5S:
			case DEVICETYPE.Pod5:
				w_dev = devWidth_Phone5;
				h_dev = devHeight_Phone5;
				break;
			case DEVICETYPE.Pad12:
				w_dev = devWidth_Pad12;
				h_dev = devHeight_Pad12;
				break;
			case DEVICETYPE.Pad34:
				w_dev = devWidth_Pad34;
				h_dev = devHeight_Pad34;
				break;
			default:
				w_dev = devWidth_Phone5;
				h_dev = devHeight_Phone5;
				break;
			}
			foreach(Camera cam2 in _tvCams){
				float ratio = (float)w_ext/(float)h_ext;
				float halfHeight1 = (float)cam2.pixelHeight/2f;
				float halfWidth1 = (float)cam2.pixelHeight/2f*ratio;
				cam2.pixelRect = new Rect(0,halfHeight1,halfWidth1,halfHeight1);
			}
			
			foreach(Camera cam3 in _deviceCams){
				float ratio = (float)w_dev/(float)h_dev;
				float halfHeight1 = (float)cam3.pixelHeight/2f;
				float halfWidth1 = (float)cam3.pixelHeight/2f*ratio;
				cam3.pixelRect = new Rect(0,0,halfWidth1,halfHeight1);
			}
		}else if(_inIOS){
			w_ext = Display.displays[1].systemWidth;
			h_ext = Display.displays[1].systemHeight;
			Display.displays[1].SetRenderingResolution(w_ext,h_ext);

			Logger.log(LOG_TYPE.AirPlay, "ext display resolution set to "+w_ext+" x "+h_ext);
			ConsoleManager.Instance.OutputToConsole("ext display resolution set to "+w_ext+" x "+h_ext, EW_OUTPUT_TYPE.NETWORK);
			
			foreach(Camera cam in _tvCams){
				Logger.log(LOG_TYPE.AirPlay, "tv cam name: " + cam.gameObject.name);
				ConsoleManager.Instance.OutputToConsole("tv cam name: ", EW_OUTPUT_TYPE.NETWORK);
				cam.SetTargetBuffers(Display.displays[1].colorBuffer, Display.displays[1].depthBuffer);
				cam.aspect = (float)w_ext/(float)h_ext;
			}
		}
		EnableExternalDisplays();
	}
	void InitUI(){
		Logger.log(LOG_TYPE.AirPlay, "initializing ui");
		ConsoleManager.Instance.OutputToConsole("initializing ui", EW_OUTPUT_TYPE.NETWORK);
		if(UIManager.instance){
			if(CameraController.Inst() != null)
			{
				UIManager.instance.uiCameras[0].mask = 0x20000000;	//bit of interface camera
				UIManager.instance.ReplaceCamera(0, CameraController.Inst().apCam);
				UIManager.instance.rayCamera = UIManager.instance.uiCameras[0].camera;

			}else{
				Logger.log(LOG_TYPE.AirPlay, "cameracontroller is null!");
				ConsoleManager.Instance.OutputToConsole("cameracontroller is null!", EW_OUTPUT_TYPE.NETWORK);
			}
		}
		if(CombatController.Instance){
			CombatController.Instance._buttonInput.SetUIToAP();
			CombatController.Instance._joyStick.SetUIToAP();
			if(uiCtrlShowInDeviceWhenAP){
				CombatController.Instance._joyStick.MoveIn();
				CombatController.Instance._buttonInput.MoveIn();
			}
		}
		if(bg_ap){
			bg_ap.Hide(false);
		}
	}
	void Disable(){
		Logger.log(LOG_TYPE.AirPlay, "now disable splitscreen");
		ConsoleManager.Instance.OutputToConsole("now disable splitscreen", EW_OUTPUT_TYPE.NETWORK);
		log = true;
		DeinitCamera();
		DeinitUI();
		log = false;
		splitScreenEnabled = false;
	}
	void DeinitCamera(){
		Logger.log(LOG_TYPE.AirPlay, "deinitializing cameras");
		ConsoleManager.Instance.OutputToConsole("deinitializing cameras", EW_OUTPUT_TYPE.NETWORK);
		if(cameraReady){
			foreach(Camera cam1 in _deviceCams){
				Logger.log(LOG_TYPE.AirPlay, "device cam name: " + cam1.gameObject.name);
				ConsoleManager.Instance.OutputToConsole("device cam name: ", EW_OUTPUT_TYPE.NETWORK);
				if(curLvl != (int)SCENETYPE.WORLDMAP){
					cam1.enabled = false;
				}
			}
		}
		if(_inEditor){
			foreach(Camera cam2 in _tvCams){
				cam2.rect = new Rect(0f,0f,1f,1f);
			}

			foreach(Camera cam3 in _deviceCams){
				cam3.rect = new Rect(0f,0f,1f,1f);
			}
		}else if(_inIOS && cameraReady){
			foreach(Camera cam in _tvCams){
				Logger.log(LOG_TYPE.AirPlay, "device cam name: " + cam.gameObject.name);
				ConsoleManager.Instance.OutputToConsole("device cam name: ", EW_OUTPUT_TYPE.NETWORK);
				cam.SetTargetBuffers(Display.main.colorBuffer, Display.main.depthBuffer);
				cam.ResetAspect();
			}
		}
		DisableExternalDisplays();
	}
	void DeinitUI(){
		Logger.log(LOG_TYPE.AirPlay, "deinitializing ui");
		ConsoleManager.Instance.OutputToConsole("deinitializing ui", EW_OUTPUT_TYPE.NETWORK);
		if(UIManager.instance){
			if(CameraController.Inst() != null)
			{
				UIManager.instance.uiCameras[0].mask = 1073807360;	//bit of interface camera and terrianlayer
				UIManager.instance.ReplaceCamera(0, CameraController.Inst().uiCam);
				UIManager.instance.rayCamera = UIManager.instance.uiCameras[0].camera;
				
			}else{
				Logger.log(LOG_TYPE.AirPlay, "cameracontroller is null!");
				ConsoleManager.Instance.OutputToConsole("cameracontroller is null!", EW_OUTPUT_TYPE.NETWORK);
			}
		}
		if(CombatController.Instance){
			CombatController.Instance._buttonInput.SetUIToDefault();
			CombatController.Instance._joyStick.SetUIToDefault();
			CombatController.Instance._buttonInput.SetBtnInvokeToDefault();
			if(uiCtrlShowInDeviceWhenAP){
				CombatController.Instance._joyStick.MoveOut();
				CombatController.Instance._buttonInput.MoveOut();
			}
		}
		if(bg_ap){
			bg_ap.Hide(true);
		}
	}

	void DisableExternalDisplays()
	{
	}
	void EnableExternalDisplays()
	{
	}
	#endregion

	#region Public method
	public void EnableSplitScreen(){
		if(!AirPlayModuleOn){
			return;
		}
		if(!splitScreenEnabled && AirPlayModuleOn){
			splitScreenOn = true;
		}else{
			Logger.log(LOG_TYPE.AirPlay, "splitscreen feature already on!");
		}
	}
	public void DisableSplitScreen(){
		if(!AirPlayModuleOn){
			return;
		}
		if(splitScreenEnabled){
			splitScreenOn = false;
		}else{
			Logger.log(LOG_TYPE.AirPlay, "splitscreen feature already off!");
		}
	}
	#endregion
	
	#region MonoBehaviour method
	void Awake(){
		_instance = this;
		_inEditor = false;
		_inIOS = false;
		AirPlayModuleOn = false;
	}
	void OnDestroy(){
		_instance = null;
	}
	void DisolaysUpdatedDelegate(){
		if(Display.displays.Length>1&& _tvCams!=null){
			foreach(Camera cam in _tvCams){
				cam.SetTargetBuffers(Display.displays[1].colorBuffer, Display.displays[1].depthBuffer);
				cam.aspect = (float)w_ext/(float)h_ext;
			}
		}
	}
	void Start () {
	}
	
	void OnGUI(){
		//in ios4, it always returns false
		if(UnityEngine.GUI.Button(new Rect(5000,5000,1,1),string.Empty)){
		}
		if(!AppManager._isStageBuild || !_isDebugEnabled){
			return;
		}
		
		GUI.Label(new Rect(10,10,250,20),"connected displays"+ Display.displays.Length);

		if(cameraReady){
			GUI.Label(new Rect(10,40,250,20),"ui camera:"+_deviceCams[0].name);
			GUI.Label(new Rect(10,70,250,20),"scene camera:"+_tvCams[0].name);
		}else{
			GUI.Label(new Rect(10,40,250,20),"ui camera:null");
			GUI.Label(new Rect(10,70,250,20),"scene camera:null");
		}
		if (GUI.Button(new Rect(10, 100, 120, 30), "Toggle SplitScreen"))
		{
			if(splitScreenEnabled){
				DisableSplitScreen();
			}else{
				EnableSplitScreen();
			}
		}
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.RightArrow)){
			if(splitScreenOn){
				DisableSplitScreen();
			}else{
				EnableSplitScreen();
			}
		}
		if(splitScreenReady){
			if(!splitScreenEnabled){
				Enable();
			}
		}else{
			if(splitScreenEnabled){
				Disable();
			}
		}
	}
	#endregion
	
	
	public void ActivateBtnAnim(UIButton btn){
	}
	void SetCamDisplayMapping(int level){
		if(_tvCams == null){
			_tvCams = new List<Camera>();
		}else{
			_tvCams.Clear();
		}
		if(_deviceCams == null){
			_deviceCams = new List<Camera>();
		}else{
			_deviceCams.Clear();
		}
		uiCtrlShowInDeviceWhenAP = false;
		
		switch(level){
		case (int)SCENETYPE.BOOTSTRAP:
			break;
		case (int)SCENETYPE.ENTERPOINT:
			break;
		case (int)SCENETYPE.COMBAT:
			if(CameraController.Inst()){
				_deviceCams.Add(CameraController.Inst().apCam);
				_tvCams.Add(CameraController.Inst().MainCamera);
				_tvCams.Add(CameraController.Inst().uiCam);	//subtitle icons are move to AP UI camera
			}else{
				Logger.log(LOG_TYPE.AirPlay, "No CameraController in combat!");
			}
			if(_inIOS || (_inEditor && autoSwitchInEditor)){
				EnableSplitScreen();
			}
			break;
		case (int)SCENETYPE.WORLDMAP:
			GameObject ui = UnityEngine.GameObject.Find("UICamera");
			GameObject comp = UnityEngine.GameObject.Find("camera_comp");
			GameObject bgrast = UnityEngine.GameObject.Find("BG_ap");
			if(ui){
				_deviceCams.Add(ui.camera);
			}else{
				Logger.log(LOG_TYPE.AirPlay, "uicam null");
			}
			if(comp){
				_tvCams.Add(comp.camera);
			}else{
				Logger.log(LOG_TYPE.AirPlay, "compcam null");
			}
			if(bgrast){
				bg_ap = bgrast.GetComponent<PackedSprite>();
			}else{
				Logger.log(LOG_TYPE.AirPlay, "BG_ap null");
			}
			if(_inIOS || (_inEditor && autoSwitchInEditor)){
				EnableSplitScreen();
			}
			break;
		case (int)SCENETYPE.EMPTY:
			DisableSplitScreen();

			break;
		default:
			StartCoroutine(WaitForCombatSceneLoaded());
			break;
		}
		
	}
	[SerializeField]float waitTime = 0.1f;
	IEnumerator WaitForCombatSceneLoaded(){
		yield return new WaitForSeconds(waitTime);
		if(SceneManager._instance.LoadStatus != null){
			AsyncOperation[] aos = SceneManager._instance.LoadStatus;
			if(aos.Length>1){
				bool isDone = true;
				foreach(AsyncOperation ao in aos){
					if(ao != null){
						isDone&=ao.isDone;
					}else{
						Logger.log(LOG_TYPE.AirPlay, "ao is null");
					}
				}
				if(isDone){
					SetCamDisplayMapping((int)SCENETYPE.COMBAT);
				}else{
					StartCoroutine(WaitForCombatSceneLoaded());
				}
			}else{
				Logger.log(LOG_TYPE.AirPlay, "No combat scene found in additive scene array!");
			}
		}else{
			Logger.log(LOG_TYPE.AirPlay, "loadstatus is null!");
		}
	}
	private int curLvl = -2;
	public int CurLvl{
		get{return curLvl;}
	}
	void OnLevelWasLoaded(int level){
		//bootstrap = 0
		//enterpoint = 1
		//combat = 2
		//empty = 3
		//worldmap = 4
		string scenename = SceneManager._instance.mainScene;
		Logger.log(LOG_TYPE.AirPlay, "scene: "+scenename+" loaded");
		curLvl = LevelNameToIndex(scenename);
		
		if(AirPlayModuleOn){
			SetCamDisplayMapping(curLvl);
		}
		
	}
	int LevelNameToIndex(string name){
		int result = (int)SCENETYPE.NONE;

		switch(name){
		case "bootstrap":
			result = (int)SCENETYPE.BOOTSTRAP;
			break;
		case "enterPointScene":
			result = (int)SCENETYPE.ENTERPOINT;
			break;
		case "combatScene":
			result = (int)SCENETYPE.COMBAT;
			break;
		case "emptyScene":
			result = (int)SCENETYPE.EMPTY;
			break;
		case "WorldMap_first_playable":
			result = (int)SCENETYPE.WORLDMAP;
			break;
		default:
			break;
		}
		return result;
	}
}
