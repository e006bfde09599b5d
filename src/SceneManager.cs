/*
 * Runs scene transitions behind a loading overlay. GotoScene chooses a tip group, builds the
 * overlay, stores the target scenes and calls FadeStateChanged, which shows the matching overlay
 * and then either loads the targets at once or first loads _loadingSceneName. In that second case
 * OnLevelWasLoaded sees _isLoadingScene and starts the target loads. LoadScene fills _loadStatus
 * and sets _checkSceneLoaded, and Update polls that array each frame to move the progress bar.
 * Once every load is done, and in multiplayer mode once _isMultiplayerLoaded is true, HideAll
 * turns the loading camera off and then destroys the overlay.
 */
using UnityEngine;
using System.Collections;

public class SceneManager : MonoBehaviour {

	/// <summary>
	/// FULL_LOAD uses the second prefab and its loadingFull child. Every other value, NONE
	/// included, builds the quick prefab, but FadeStateChanged shows nothing for NONE.
	/// </summary>
	public enum LoadingIndication {
		NONE,
		QUICK_LOAD,
		FULL_LOAD,
		MENU_LOAD
	};

	/// <summary>
	/// DONT_UNLOAD_CURRENT starts the target loads at once. UNLOAD_CURRENT first loads
	/// _loadingSceneName, and the target loads begin from OnLevelWasLoaded.
	/// </summary>
	public enum LoadingMode {
		DONT_UNLOAD_CURRENT,
		UNLOAD_CURRENT
	};

	/// <summary>
	/// Values for tipGroupIndex. Dodge and Text put their tip in _quickLoadingText, while Buff puts
	/// a buff description in _pvpText and adds an icon.
	/// </summary>
	private const int tipGroup_Dodge = 0;
	private const int tipGroup_Buff = 1;
	private const int tipGroup_Text = 2;
	/// <summary>
	/// Set in Awake, so it refers to whichever instance awoke last.
	/// </summary>
	public static SceneManager _instance;
	private string _mainScene;
	private string[] _adictiveScene;
	/// <summary>
	/// Index 0 holds the main scene load and the additive loads follow in order, so the length is
	/// the additive count plus one.
	/// </summary>
	private AsyncOperation[] _loadStatus;
	private LoadingIndication _loadingIndication;
	private LoadingMode _loadingMode;
	
	// Private flag
	private	bool _checkSceneLoaded;
	/// <summary>
	/// True from the request for _loadingSceneName until LoadNextScene clears it, so only the first
	/// OnLevelWasLoaded after that request starts the target loads.
	/// </summary>
	private bool _isLoadingScene;
	/// <summary>
	/// GotoScene resets this to false, and Update will not hide a multiplayer load until something
	/// sets it true.
	/// </summary>
	public	bool _isMultiplayerLoaded;
	public  string _loadingSceneName = "emptyScene";
	public  Material _loadingMaterial;
	
	// Fully custom game objects
	// Fade transition object
	private GameObject _fullLoadingObject;
	// Quick load game object
	private GameObject _quickLoadingObject;
	private SpriteText _quickLoadingText;
	private GameObject _quickLoadingPictureObject;
	private GameObject _pvpBuffIcon;
	private SpriteText _pvpText;
	private UIProgressBar _quickLoadingBar;
	
	// Loading Pages
	private GameObject _loadingObjects;
	private GameObject _loadingObjects2;
	// Loading Prefab
	[Late]
	public GameObject _loadingPrefab;
#pragma warning disable 109, 114
	[HideInInspector] public string _loadingPrefabId;
#pragma warning restore 109, 114
	[Late]
	public GameObject _loadingPrefab2;
#pragma warning disable 109, 114
	[HideInInspector] public string _loadingPrefab2Id;
#pragma warning restore 109, 114
	
	// Loading Tip stuff
	int tipGroupIndex = 0;
	int tipItemIndex = 0;

	string[] txtTipIds;

	// Test LoadingTip
	private int _testTipIndex = 0;
	
	// Temp LoadingTime
	private float _beginTime;
	/// <summary>
	/// Seconds CheatLoadingBar takes to fill the bar: after 2.5 s it shows 2.5 / 10 = 0.25.
	/// </summary>
	private float TOTAL_TIME = 10.0f;

	/// <summary>
	/// FadeStateChanged increments this after SetTipIndex has read it. With counts 0, 5, 10 the
	/// group is picked at random between Dodge and Text, and with counts 1 to 4 it is Buff.
	/// </summary>
	int pvpLoadCount;

	public string mainScene {
		get {
			return _mainScene;
		}
	}
	
	public AsyncOperation[] LoadStatus {
		get {
			return _loadStatus;
		}
	}
	
	/// <summary>
	/// When the field is null, the prefab is resolved from _loadingPrefabId. DestroyLoadingObject
	/// clears the field when bundles are enabled, so the next read resolves it again.
	/// </summary>
	public GameObject LoadingPrefab {
		get {
			if( _loadingPrefab != null ) {
				return _loadingPrefab;
			}

			_loadingPrefab = AssetId.Resolve<GameObject>( _loadingPrefab, _loadingPrefabId );
			return _loadingPrefab;
		}
	}
	
	public GameObject LoadingPrefab2 {
		get {
			if( _loadingPrefab2 != null ) {
				return _loadingPrefab2;
			}

			_loadingPrefab2 = AssetId.Resolve<GameObject>( _loadingPrefab2, _loadingPrefab2Id );
			return _loadingPrefab2;
		}
	}
	
	void SetTipIndex() {
		ResetTipIndex();

		if ( TutorialManager.Instance.IsTutorialPvPFinished ) {
			if ( pvpLoadCount % 5 == 0 ) {
				// The integer Random.Range excludes its upper bound, so this yields 0 or 1 with
				// equal chance.
				int loadingRandom = Random.Range( 0, 2 );
				if ( loadingRandom == 0 ) {
					tipGroupIndex = tipGroup_Dodge;
					tipItemIndex = 0;
				} else {
		        	tipGroupIndex = tipGroup_Text;
					tipItemIndex = 0;
				}
			}
			else {
				tipGroupIndex = tipGroup_Buff;
				tipItemIndex = 0;
			}
		}
		else {
			// The first time, the dodge tutorial is always shown. The flag is then set and saved on
			// a PvP load, so later loads use the rotation above.
			tipGroupIndex = tipGroup_Dodge;
			tipItemIndex = 0;
			if ( NetworkManager.Instance.IsPVPEnabled ) {
				TutorialManager.Instance.IsTutorialPvPFinished = true;
				GameManager.Instance.Save();
			}
		}
	}

	void ResetTipIndex() {
		tipGroupIndex = 0;
		tipItemIndex = 0;
	}
	
	void Awake() {
		_instance = this;
		txtTipIds = new string[] {
			"IDS_LOADING_POWER_RATING"
		};
	}
	
	/// <summary>
	/// Clears the child references first so later code sees null rather than destroyed objects.
	/// Clearing the material texture leaves the loaded picture unreferenced before
	/// UnloadUnusedAssets runs.
	/// </summary>
	void DestroyLoadingObject() {
		_fullLoadingObject = null;
		
		_quickLoadingObject = null;
		_quickLoadingText = null;
		_pvpText = null;
		_pvpBuffIcon = null;
		_quickLoadingPictureObject = null;
		_quickLoadingBar = null;
		_loadingMaterial.mainTexture = null;
		
		if( AppManager.Instance != null && AppManager.Instance.BundlesEnabled ) {
			_loadingPrefab = null;
			_loadingPrefab2 = null;
		}

		if( _loadingObjects != null ) {
			Object.Destroy( _loadingObjects );
			_loadingObjects = null;
		}
		
		if( _loadingObjects2 != null ) {
			Object.Destroy( _loadingObjects2 );
			_loadingObjects2 = null;
			// This clear happens even without bundles, so the LoadingPrefab2 getter calls
			// AssetId.Resolve again the next time it is read.
			_loadingPrefab2 = null;
		}
		
		// Try to free resource
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Needs CreateLoadingObject to have found both text components first. Each branch empties the
	/// other text, so only one tip is visible at a time.
	/// </summary>
	public void RandomLoadingTip() {
		// for test
		if( CheatManager._isTestLoadingTip ) {
			// 固定
			_testTipIndex = 0;
			if( NetworkManager.Instance.IsPVPEnabled ) {
				_pvpText.Text = LanguageTextManager.GetString( GameManager.Instance._buffDataBase._buffList[_testTipIndex]._des );
				_quickLoadingText.Text = string.Empty;
			}
			else {
				_quickLoadingText.Text = LanguageTextManager.GetString( GameManager.Instance.LateGameConst.LoadingTips[_testTipIndex] );
				_pvpText.Text = string.Empty;
			}
			return;
		}
		
		// Tip choice depends on the tipGroupIndex that SetTipIndex set earlier in GotoScene.
		if( NetworkManager.Instance.IsPVPEnabled ) {
			if ( tipGroupIndex == tipGroup_Dodge ) {
				_pvpText.Text = string.Empty;
				_quickLoadingText.Text = LanguageTextManager.GetString( "IDS_PVPLOADTUTORIAL" );
			}
			else if ( tipGroupIndex == tipGroup_Buff ) {
				PlayerBuffData buff = GameManager.Instance._buffDataBase.randomBuffForLoading();
				_quickLoadingText.Text = string.Empty;
				_pvpText.Text = LanguageTextManager.GetString( buff._des );
				// The icon becomes a child of the overlay, so destroying _loadingObjects destroys
				// it too.
				GameObject prefab = MonoBehaviour.Instantiate( buff.PicPrefab ) as GameObject;
				prefab.layer = LayerMask.NameToLayer( "Loading" );
				prefab.transform.parent = _pvpBuffIcon.transform;
				prefab.transform.localPosition = Vector3.zero;
				prefab.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
			}
			else if ( tipGroupIndex == tipGroup_Text ) {
				_pvpText.Text = string.Empty;
				_quickLoadingText.Text = LanguageTextManager.GetString( txtTipIds[tipItemIndex] );
			}
		} else {
			int numberOfTipsAvailable = GameManager.Instance.LateGameConst.LoadingTips.Length;
			// Any entry can be picked, because the integer Random.Range excludes
			// numberOfTipsAvailable.
			int tipToShow = Random.Range(0, numberOfTipsAvailable);
			string tipTokenToShow = GameManager.Instance.LateGameConst.LoadingTips[tipToShow];
			string tip = LanguageTextManager.GetString(tipTokenToShow);
			
			_quickLoadingText.Text = tip;
			_pvpText.Text = string.Empty;
		}
	}

	/// <summary>
	/// Builds an overlay only when none exists. A second GotoScene made before the overlay is
	/// destroyed keeps the old instance and its old tip. The FindChild paths must match the prefab
	/// hierarchy, because a missing child makes the .gameObject access throw.
	/// </summary>
	public void CreateLoadingObject() {
		switch( _loadingIndication ) {
			case LoadingIndication.FULL_LOAD :
				if( _loadingObjects2 == null ) {
					_loadingObjects2 = Instantiate( LoadingPrefab2 ) as GameObject;
					_fullLoadingObject = _loadingObjects2.transform.FindChild( "loadingFull" ).gameObject;
				}
				
				break;
				
			default :
				if( _loadingObjects == null ) {
					_loadingObjects = Instantiate( LoadingPrefab ) as GameObject;
					_quickLoadingObject = _loadingObjects.transform.FindChild( "loadingQuick" ).gameObject;
					_quickLoadingText = _loadingObjects.transform.FindChild( "loadingQuick/LoadingText" ).gameObject.GetComponent< SpriteText >();
					_pvpText = _loadingObjects.transform.FindChild( "loadingQuick/pvpText" ).gameObject.GetComponent< SpriteText >();
					_quickLoadingPictureObject = _loadingObjects.transform.FindChild( "loadingQuick/LoadingPicture" ).gameObject;
					_pvpBuffIcon = _loadingObjects.transform.FindChild( "loadingQuick/buffIcon" ).gameObject;
					_quickLoadingBar = _loadingObjects.transform.FindChild( "loadingQuick/ProgressBarBg/ProgressBar" ).gameObject.GetComponent< UIProgressBar >();
					
					_quickLoadingBar.Value = 0.0f;
					
					RandomLoadingTip();
				}
				break;
		}
	}
	
	void Start() {
	}

	/// <summary>
	/// Order matters here. SetTipIndex must run before CreateLoadingObject because RandomLoadingTip
	/// reads the tip group. CreateLoadingObject must come before FadeStateChanged, which uses the
	/// overlay children. The flags are reset first because FadeStateChanged may set _isLoadingScene
	/// or call LoadScene.
	/// </summary>
	public void GotoScene( LoadingIndication loadingIndication, LoadingMode loadingMode, string mainScene, params string[] adictiveScene ) {
		// Set tip index for buff or dodge or other
		SetTipIndex();

		_loadingIndication = loadingIndication;
		CreateLoadingObject();
		
		_loadingMode = loadingMode;
		
		_checkSceneLoaded = false;
		_isLoadingScene = false;
		_isMultiplayerLoaded = false;
		
		_mainScene = mainScene;
		// Copies the array so that later changes by the caller do not alter the pending loads.
		_adictiveScene = ( string[] )adictiveScene.Clone();
		
		_loadStatus = new AsyncOperation[ _adictiveScene.Length + 1 ];
		
		FadeStateChanged();
		
		GameObject loadingCamera = GameObject.FindGameObjectWithTag( "LoadingCamera" );
		if( loadingCamera != null ) {
			Camera camera = loadingCamera.GetComponent< Camera >();
			camera.clearFlags = CameraClearFlags.SolidColor;
			// Until HandleLoadingCamera switches it off, the loading camera clears to a solid
			// colour and draws only layer 18.
			camera.cullingMask = ( 1 << 18 );
		}
	}
	
	/// <summary>
	/// Progress is the mean of all operations: a finished main scene (1.0) and one additive scene
	/// at 0.5 give 0.75. The bar is only ever raised, never lowered.
	/// </summary>
	public void Update() {
		if( _checkSceneLoaded ) {
			bool isDone = true;
			float loadPercent = 0.0f;
			int count = 0;
			foreach( AsyncOperation operation in _loadStatus ) {
				isDone &= operation.isDone;
				loadPercent += operation.progress;
				count++;
			}
			
			if( _loadStatus.Length > 0 ) {
				loadPercent = loadPercent / _loadStatus.Length;
			}
			
			if( _loadingIndication != LoadingIndication.FULL_LOAD && _quickLoadingBar != null && loadPercent >= _quickLoadingBar.Value ) {
				_quickLoadingBar.Value = loadPercent;
			}
			
			if( isDone ) {
				if( _loadingIndication != LoadingIndication.FULL_LOAD && _quickLoadingBar != null ) {
					_quickLoadingBar.Value = 1.0f;
				}

				// In tip-test mode the bar is held at 0 and the overlay stays up. A touch ending
				// on the right half of the screen steps to the next tip and one on the left half
				// steps back, wrapping at either end.
				if( CheatManager._isTestLoadingTip && _quickLoadingBar != null ) {
					// Tip表示のテスト
					_quickLoadingBar.Value = 0.0f;
					if( Input.touchCount > 0 ) {
						if( Input.GetTouch( 0 ).phase == TouchPhase.Ended ) {
							Vector2 pos = Input.GetTouch( 0 ).position;
							if( pos.x > Screen.width / 2 ) {
								_testTipIndex++;
								if( NetworkManager.Instance.IsPVPEnabled ) {
									if( _testTipIndex >= GameManager.Instance._buffDataBase._buffList.Length ) {
										_testTipIndex = 0;
									}
								}
								else {						
									if( _testTipIndex >= GameManager.Instance.LateGameConst.LoadingTips.Length ) {
										_testTipIndex = 0;
									}
								}
							}
							else {
								_testTipIndex--;
								if( _testTipIndex < 0 ) {
									if( NetworkManager.Instance.IsPVPEnabled ) {
										_testTipIndex = GameManager.Instance._buffDataBase._buffList.Length - 1;
									}
									else {
										_testTipIndex = GameManager.Instance.LateGameConst.LoadingTips.Length - 1;
									}
								}
							}
							if( NetworkManager.Instance.IsPVPEnabled ) {
								_pvpText.Text = LanguageTextManager.GetString( GameManager.Instance._buffDataBase._buffList[_testTipIndex]._des );
							}
							else {
								_quickLoadingText.Text = LanguageTextManager.GetString( GameManager.Instance.LateGameConst.LoadingTips[_testTipIndex] );
							}
						}
					}
				}
				else {

					// When VALMELOR is in use, this branch decides and returns, so the NetworkManager
					// check below is never reached.
					if( VALMELORNetworkManager.UsingVALMELOR ) {
						// Returning here leaves _checkSceneLoaded true, so Update checks again
						// every frame until _isMultiplayerLoaded becomes true.
						if( GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay && VALMELORNetworkManager.Instance.IsMultiplayerMode ) {
							if( _isMultiplayerLoaded ) {
								HideAll();
							}
							else {
								return;
							}
						}
						else {
							HideAll();
						}
						_checkSceneLoaded = false;
						_isLoadingScene = false;
						return;
					}

					if( GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay && NetworkManager.Instance.IsMultiplayerEnabled ) {
						if( _isMultiplayerLoaded ) {
							HideAll();
						}
						else {
							return;
						}
					}
					else {
						HideAll();
					}
					_checkSceneLoaded = false;
					_isLoadingScene = false;
				}
			}
		}
	}

	public bool IsLoadingScene() {
		return _isLoadingScene;
	}
	
	/// <summary>
	/// Runs after every level load, covering both _loadingSceneName and the target scenes.
	/// </summary>
	void OnLevelWasLoaded( int level ) {
		if( IsLoadingScene() ) {
			StartCoroutine( "LoadNextScene" );
		}
		
		// Try to free resource
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	/// <summary>
	/// StartCoroutine runs this body up to the yield before returning, so _isLoadingScene is
	/// cleared before any later level load event arrives.
	/// </summary>
	IEnumerator LoadNextScene() {
		_isLoadingScene = false;
		LoadScene();
		yield return null;
	}
	
	/// <summary>
	/// Fills the bar by real time, checking every 0.1 s. It stops once the bar reaches 1 or its
	/// reference is cleared by DestroyLoadingObject.
	/// </summary>
	IEnumerator CheatLoadingBar() {
		_beginTime = Time.realtimeSinceStartup;
		_quickLoadingBar.Value = 0.0f;
		while( _quickLoadingBar.Value < 1.0f && _quickLoadingBar != null ) {
			yield return new WaitForSeconds( 0.1f );
			if( _quickLoadingBar == null ) {
				yield break;
			}
			float percent = ( Time.realtimeSinceStartup - _beginTime ) / TOTAL_TIME;
			if( percent > 1.0f ) {
				percent = 1.0f;
			}
			
			if( percent > _quickLoadingBar.Value ) {
				_quickLoadingBar.Value = percent;
			}
		}
	}
	
	/// <summary>
	/// MENU_LOAD and QUICK_LOAD need the quick overlay children, and FULL_LOAD needs
	/// _fullLoadingObject. For QUICK_LOAD the picture is chosen in this order: dragon level, then
	/// PvP, then arena, then the default.
	/// </summary>
	void FadeStateChanged() {
		Texture2D texture = null;
		
		switch( _loadingIndication ) {
			case LoadingIndication.MENU_LOAD :
				texture = Resources.Load( "levelLoading" ) as Texture2D;
				_loadingMaterial.mainTexture = texture;
				_quickLoadingObject.SetActive( true );
				_quickLoadingBar.Value = 0.0f;
				_quickLoadingPictureObject.SetActive( false );
				break;
				
			case LoadingIndication.QUICK_LOAD :
				_quickLoadingObject.SetActive( true );
				_quickLoadingBar.Value = 0.0f;
			
				if( GameManager.Instance.IsDragonLevel() ) {
					texture = Resources.Load( "dragonLoading" ) as Texture2D;
					_loadingMaterial.mainTexture = texture;
					_quickLoadingPictureObject.SetActive( true );
				}
				else if ( NetworkManager.Instance.IsPVPEnabled ) {
					if ( tipGroupIndex == tipGroup_Dodge ) {
						// Dodge
						texture = Resources.Load( "pvpTutorialLoading" ) as Texture2D;
					}
					else if ( tipGroupIndex == tipGroup_Buff ) {
						// Buff
						texture = Resources.Load( "pvpLoading" ) as Texture2D;
					}
					else if ( tipGroupIndex == tipGroup_Text ) {
						// Text tips
						texture = Resources.Load( "pvpLoading" ) as Texture2D;
					}
					
					pvpLoadCount++;
					_loadingMaterial.mainTexture = texture;
					_quickLoadingPictureObject.SetActive( true );
				}
				else if( GameManager.Instance.IsArenaLevel() ) {
					texture = Resources.Load( "arenaLoading" ) as Texture2D;
					_loadingMaterial.mainTexture = texture;
					_quickLoadingPictureObject.SetActive( true );
				}
				else {
					texture = Resources.Load( "levelLoading" ) as Texture2D;
					_loadingMaterial.mainTexture = texture;
					_quickLoadingPictureObject.SetActive( true );
				}
				break;
				
			case LoadingIndication.FULL_LOAD :
				_fullLoadingObject.SetActive( true );
				break;
		}

		switch( _loadingMode ) {
			case LoadingMode.DONT_UNLOAD_CURRENT :
				LoadScene();
				break;
				
			case LoadingMode.UNLOAD_CURRENT :
				_isLoadingScene = true;
				// The loading scene replaces the current one. The target scenes start loading from
				// OnLevelWasLoaded.
				Application.LoadLevelAsync( _loadingSceneName );
				break;
		}
	}
	
	/// <summary>
	/// Fills _loadStatus in the order that GotoScene sized it. Additive loads are requested only
	/// when the main load returned an operation.
	/// </summary>
	void LoadScene() {
		int index = 0;
		AsyncOperation operation = Application.LoadLevelAsync( _mainScene );
		if( operation != null ) {
			_loadStatus[ index++ ] = operation;
			foreach( string scene in _adictiveScene ) {
				_loadStatus[ index++ ] = Application.LoadLevelAdditiveAsync( scene );
			}
		}
		_checkSceneLoaded = true;
	}

	/// <summary>
	/// With the 0.1 s passed by DoHide, the camera is switched off after about 0.1 s and the
	/// overlay is destroyed after about 0.2 s.
	/// </summary>
	IEnumerator HandleLoadingCamera( float time )
	{
		// ちょっとのVsync分迷惑な真っ黒が消えるのを回避するために。
		yield return new WaitForSeconds( time );
		GameObject loadingCamera = GameObject.FindGameObjectWithTag( "LoadingCamera" );
		if( loadingCamera != null ) {
			Camera camera = loadingCamera.GetComponent< Camera >();
			camera.clearFlags = CameraClearFlags.Nothing;
			camera.cullingMask = 0;
		}

		// loadingの廃棄タイミング
		// ここで破棄しないとinitMultiplayerの時に残っててプレイヤーの座標が変になるバグが。
		yield return new WaitForSeconds( time );
		DestroyLoadingObject();
	}

	public void HideAll() {
		DoHide();
	}
	
	public void DoHide() {
		StartCoroutine( HandleLoadingCamera( 0.1f ) );
	}
}
