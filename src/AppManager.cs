using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Boots the game: when bundles are enabled it checks the version file, offers the app update,
/// downloads the asset bundles that changed and loads them, telling the loading screen each step
/// through its events; then it loads the next scene, when one is set. It also holds the build
/// info, the stage-build flag and the A/B group, and checks the version again on request.
/// The bundle server's addresses come from the PlayerPrefs keys GameManager writes from GameConst
/// (_versionUrl, _useVersionUrl, _bundleCDNUrl, _bundleS3Url, _useS3WhenCdnFail).
/// </summary>
public class AppManager : MonoBehaviour
{
	public enum UpdateErrorType
	{
		NONE,
		HTTP_ERROR,
		TIME_OUT,
	}

	public enum UserConfirmation
	{
		OK,
		CANCEL,
	}

	/// <summary>
	/// A time limit on the real clock, started on creation and again by Reset.
	/// </summary>
	public class CountdownTimer
	{
		private float _duration;
		private float _start;

		public CountdownTimer(float duration)
		{
			_duration = duration;
			Reset();
		}

		public void Reset()
		{
			_start = Time.realtimeSinceStartup;
		}

		public bool Finished()
		{
			return Time.realtimeSinceStartup - _start >= _duration;
		}
	}

	[Serializable]
	public class AppBuildInfo
	{
		public string AppVersion = "1.0.0";
	}

	/// <summary>
	/// Set in stage (test) builds: cheats, test servers and the push sandbox.
	/// </summary>
	public static bool _isStageBuild = false;

	private const float k_connection_timeout = 10.0f;
	private const string k_database_name = "bundles";
	private const string k_platform = "android";

	private static AppManager _instance = null;
	public static AppManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public bool BundlesEnabled = false;
	public AppBuildInfo BuildInfo = new AppBuildInfo();
	public bool CanCancelDownload = true;
	/// <summary>
	/// Scene loaded when the boot is done; empty keeps the current one.
	/// </summary>
	public string _nextScene = string.Empty;

	public event Action DownloadingStart;
	public event Action DownloadingFinish;
	public event Action LoadingStart;
	public event Action LoadingFinish;
	public event Action DownloadingVersionStart;
	public event Action<string> DownloadingVersionEnd;
	public event Action DownloadingBundleStart;
	public event Action<string, string> DownloadingBundleEnd;
	public event Action CheckingVersion;
	public event Action<string, bool> AppUpdate;
	public event Action<string> DownloadingDatabase;
	public event Action<AssetBundlesDatabase, List<AssetBundlesDatabase.BundleData>, int> DownloadStart;
	public event Action<int, int> DownloadProgress;
	public event Action<AssetBundlesDatabase> LoadStart;
	public event Action<int> LoadProgress;

	private bool _downloadVersionInfoFinish;
	private bool _versionDownloadSuccess;
	private bool _restartNeeded;
	private bool _isWaitingUserConfirmation;
	private UserConfirmation _confirmation;
	private bool _cancelDownload;

	private string _latestAppVersion;
	private bool _appUpdateRequired;
	private string _appUpdatePage;
	private int _bundlesVersion = -1;
	private int _loadedBundlesVersion = -1;
	private string _updateUrl = string.Empty;
	private AssetBundlesDatabase _database;
	private Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// Base address of the bundles and the store catalogue: the CDN address, or the S3 one when
	/// the CDN failed and the fallback is on.
	/// </summary>
	public string UpdateUrl
	{
		get { return _updateUrl; }
	}

	public bool DownloadVersionInfoFinish
	{
		get { return _downloadVersionInfoFinish; }
	}

	/// <summary>
	/// True when the last version check found newer bundles than the loaded ones, or an app update
	/// that must be installed: the game has to restart to take them.
	/// </summary>
	public bool RestartNeeded
	{
		get { return _restartNeeded; }
	}

	public bool IsWaitingUserConfirmation
	{
		get { return _isWaitingUserConfirmation; }
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	void Start()
	{
		StartCoroutine(Boot());
	}

	private IEnumerator Boot()
	{
		// One frame first, so the loading screen has subscribed in its Start.
		yield return null;

		if (BundlesEnabled)
		{
			if (DownloadingStart != null)
			{
				DownloadingStart();
			}

			yield return StartCoroutine(DownloadVersionInfo());

			if (_versionDownloadSuccess && IsNewerVersion(_latestAppVersion, BuildInfo.AppVersion))
			{
				RequestConfirmation();
				if (AppUpdate != null)
				{
					AppUpdate(_latestAppVersion, _appUpdateRequired);
				}
				while (_isWaitingUserConfirmation)
				{
					yield return null;
				}
				if (_confirmation == UserConfirmation.OK && !string.IsNullOrEmpty(_appUpdatePage))
				{
					Application.OpenURL(_appUpdatePage);
				}
				if (_appUpdateRequired)
				{
					// An outdated app cannot go on; it stays here until it is updated.
					yield break;
				}
			}

			if (_versionDownloadSuccess)
			{
				yield return StartCoroutine(DownloadBundles());
			}

			if (DownloadingFinish != null)
			{
				DownloadingFinish();
			}

			yield return StartCoroutine(LoadBundles());
		}

		if (!string.IsNullOrEmpty(_nextScene))
		{
			Application.LoadLevelAsync(_nextScene);
		}
	}

	/// <summary>
	/// Fetches the version file again, e.g. before entering a lobby. DownloadVersionInfoFinish
	/// turns true when it is done, IsVersionDownloadSuccess tells whether it was read and
	/// RestartNeeded whether newer bundles or a required app update are out.
	/// </summary>
	public void ForceDownloadVersionInfo()
	{
		StartCoroutine(DownloadVersionInfo());
	}

	public bool IsVersionDownloadSuccess()
	{
		return _versionDownloadSuccess;
	}

	/// <summary>
	/// Holds the boot until Confirm answers.
	/// </summary>
	public void RequestConfirmation()
	{
		_isWaitingUserConfirmation = true;
	}

	public void Confirm(UserConfirmation confirmation)
	{
		_confirmation = confirmation;
		_isWaitingUserConfirmation = false;
	}

	/// <summary>
	/// Stops downloading bundles; the boot goes on with the copies already on the device.
	/// </summary>
	public void CancelDownload()
	{
		if (CanCancelDownload)
		{
			_cancelDownload = true;
		}
	}

	/// <summary>
	/// Relaunches the game, which boots again and takes the new bundles.
	/// </summary>
	public void Restart()
	{
		AJavaTools.Util.RelaunchGame();
	}

	/// <summary>
	/// The A/B test group: the letter the stored group id picks from the group table (ten "A"s
	/// when there is no table) followed by the id, e.g. "B2". Empty when no group is stored.
	/// </summary>
	public string getGroupString()
	{
		if (!PlayerPrefs.HasKey("groupID"))
		{
			return string.Empty;
		}

		string groupTable = "AAAAAAAAAA";
		if (PlayerPrefs.HasKey("groupTable"))
		{
			groupTable = PlayerPrefs.GetString("groupTable");
		}
		int groupId = PlayerPrefs.GetInt("groupID");
		return groupTable[groupId].ToString() + groupId;
	}

	/// <summary>
	/// The main asset of the loaded bundle called id, or null.
	/// </summary>
	internal UnityEngine.Object GetBundledAsset(string id)
	{
		AssetBundle bundle;
		if (_bundles.TryGetValue(id, out bundle) && bundle != null)
		{
			return bundle.mainAsset;
		}
		return null;
	}

	/// <summary>
	/// Reads the version file, a JSON object with "app_version" (the newest app), "app_required"
	/// (whether it must be installed), "app_url" (where to get it) and "bundles_version". Without
	/// _useVersionUrl there is no check: the bundles are always loaded again.
	/// </summary>
	private IEnumerator DownloadVersionInfo()
	{
		_downloadVersionInfoFinish = false;
		_versionDownloadSuccess = false;

		if (CheckingVersion != null)
		{
			CheckingVersion();
		}
		if (DownloadingVersionStart != null)
		{
			DownloadingVersionStart();
		}

		_updateUrl = string.Format(PlayerPrefs.GetString("_bundleCDNUrl"), BuildInfo.AppVersion);

		if (PlayerPrefs.GetInt("_useVersionUrl") == 0)
		{
			_latestAppVersion = BuildInfo.AppVersion;
			_appUpdateRequired = false;
			_bundlesVersion = -1;
			_versionDownloadSuccess = true;
			_restartNeeded = false;
			FinishVersionInfo("skipped");
			yield break;
		}

		string url = string.Format(PlayerPrefs.GetString("_versionUrl"), k_platform, BuildInfo.AppVersion, getGroupString());
		string text = null;
		string result;
		using (WWW www = new WWW(url))
		{
			yield return StartCoroutine(WaitFor(www));
			result = GetResult(www);
			if (result == "success")
			{
				text = www.text;
			}
		}

		Hashtable info = text != null ? MiniJSON.jsonDecode(text) as Hashtable : null;
		if (info == null)
		{
			FinishVersionInfo(result == "success" ? "invalid" : result);
			yield break;
		}

		_latestAppVersion = info.ContainsKey("app_version") ? info["app_version"].ToString() : BuildInfo.AppVersion;
		_appUpdateRequired = info.ContainsKey("app_required") && Convert.ToBoolean(info["app_required"]);
		_appUpdatePage = info.ContainsKey("app_url") ? info["app_url"].ToString() : null;
		_bundlesVersion = info.ContainsKey("bundles_version") ? Convert.ToInt32(info["bundles_version"]) : -1;

		_versionDownloadSuccess = true;
		_restartNeeded = (_loadedBundlesVersion >= 0 && _bundlesVersion != _loadedBundlesVersion) ||
			(_appUpdateRequired && IsNewerVersion(_latestAppVersion, BuildInfo.AppVersion));
		FinishVersionInfo(result);
	}

	private void FinishVersionInfo(string result)
	{
		_downloadVersionInfoFinish = true;
		if (DownloadingVersionEnd != null)
		{
			DownloadingVersionEnd(result);
		}
	}

	/// <summary>
	/// Reads the bundle list and downloads each bundle whose version differs from the copy on the
	/// device, into the cache folder. The CDN is tried first, then S3 when the fallback is on.
	/// </summary>
	private IEnumerator DownloadBundles()
	{
		if (DownloadingDatabase != null)
		{
			DownloadingDatabase(k_database_name);
		}

		string text = null;
		string[] baseUrls = new string[]
		{
			_updateUrl,
			PlayerPrefs.GetInt("_useS3WhenCdnFail") == 1 ? string.Format(PlayerPrefs.GetString("_bundleS3Url"), BuildInfo.AppVersion) : null,
		};
		foreach (string baseUrl in baseUrls)
		{
			if (string.IsNullOrEmpty(baseUrl))
			{
				continue;
			}
			using (WWW www = new WWW(baseUrl + "/" + getGroupString() + k_database_name))
			{
				yield return StartCoroutine(WaitFor(www));
				if (GetResult(www) == "success")
				{
					text = www.text;
				}
			}
			if (text != null)
			{
				_updateUrl = baseUrl;
				break;
			}
		}

		_database = ParseDatabase(text);
		if (_database == null)
		{
			Logger.log(LOG_TYPE.Normal, "AppManager: no bundle list, the cached bundles are used");
			_database = ReadCachedDatabase();
			yield break;
		}
		File.WriteAllText(CachePath(k_database_name), text);

		List<AssetBundlesDatabase.BundleData> toDownload = new List<AssetBundlesDatabase.BundleData>();
		int totalSize = 0;
		foreach (AssetBundlesDatabase.BundleData bundle in _database.Bundles)
		{
			if (PlayerPrefs.GetInt("bundle_" + bundle.Name, -1) != bundle.Version || !File.Exists(CachePath(bundle.Name)))
			{
				toDownload.Add(bundle);
				totalSize += bundle.Size;
			}
		}

		if (DownloadStart != null)
		{
			DownloadStart(_database, toDownload, totalSize);
		}

		_cancelDownload = false;
		int downloadedBytes = 0;
		for (int i = 0; i < toDownload.Count && !_cancelDownload; i++)
		{
			AssetBundlesDatabase.BundleData bundle = toDownload[i];
			string url = _updateUrl + "/" + bundle.Name;
			if (DownloadingBundleStart != null)
			{
				DownloadingBundleStart();
			}

			string result;
			using (WWW www = new WWW(url))
			{
				yield return StartCoroutine(WaitFor(www));
				result = GetResult(www);
				if (result == "success")
				{
					File.WriteAllBytes(CachePath(bundle.Name), www.bytes);
					PlayerPrefs.SetInt("bundle_" + bundle.Name, bundle.Version);
					downloadedBytes += bundle.Size;
				}
			}

			if (DownloadingBundleEnd != null)
			{
				DownloadingBundleEnd(result, url);
			}
			if (DownloadProgress != null)
			{
				DownloadProgress(i + 1, downloadedBytes);
			}
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Loads every listed bundle from the cache folder, keeping it for AssetId.
	/// </summary>
	private IEnumerator LoadBundles()
	{
		if (LoadingStart != null)
		{
			LoadingStart();
		}

		if (_database == null)
		{
			_database = ReadCachedDatabase();
		}
		if (LoadStart != null)
		{
			LoadStart(_database);
		}

		_bundles.Clear();
		for (int i = 0; i < _database.Bundles.Count; i++)
		{
			string name = _database.Bundles[i].Name;
			string path = CachePath(name);
			if (File.Exists(path))
			{
				using (WWW www = new WWW("file://" + path))
				{
					yield return StartCoroutine(WaitFor(www));
					if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
					{
						_bundles[name] = www.assetBundle;
					}
				}
			}
			if (LoadProgress != null)
			{
				LoadProgress(i + 1);
			}
		}
		_loadedBundlesVersion = _bundlesVersion;

		if (LoadingFinish != null)
		{
			LoadingFinish();
		}
	}

	/// <summary>
	/// Waits until the download is done or has stalled for k_connection_timeout seconds.
	/// </summary>
	private IEnumerator WaitFor(WWW www)
	{
		CountdownTimer timer = new CountdownTimer(k_connection_timeout);
		float lastProgress = -1.0f;
		while (!www.isDone && !timer.Finished())
		{
			if (!Mathf.Approximately(www.progress, lastProgress))
			{
				timer.Reset();
				lastProgress = www.progress;
			}
			yield return null;
		}
	}

	private string GetResult(WWW www)
	{
		if (!www.isDone)
		{
			return UpdateErrorType.TIME_OUT.ToString();
		}
		if (!string.IsNullOrEmpty(www.error))
		{
			return UpdateErrorType.HTTP_ERROR.ToString();
		}
		return "success";
	}

	/// <summary>
	/// The bundle list is a JSON object whose "Bundles" array holds objects with "Name",
	/// "Version" and "Size". Null when the text is missing or not such an object.
	/// </summary>
	private AssetBundlesDatabase ParseDatabase(string text)
	{
		Hashtable table = text != null ? MiniJSON.jsonDecode(text) as Hashtable : null;
		if (table == null || !table.ContainsKey("Bundles"))
		{
			return null;
		}

		AssetBundlesDatabase database = new AssetBundlesDatabase();
		foreach (object item in (IEnumerable)table["Bundles"])
		{
			Hashtable entry = (Hashtable)item;
			AssetBundlesDatabase.BundleData bundle = new AssetBundlesDatabase.BundleData();
			bundle.Name = entry["Name"].ToString();
			bundle.Version = Convert.ToInt32(entry["Version"]);
			bundle.Size = Convert.ToInt32(entry["Size"]);
			database.Bundles.Add(bundle);
		}
		return database;
	}

	private AssetBundlesDatabase ReadCachedDatabase()
	{
		string path = CachePath(k_database_name);
		AssetBundlesDatabase database = File.Exists(path) ? ParseDatabase(File.ReadAllText(path)) : null;
		return database != null ? database : new AssetBundlesDatabase();
	}

	private string CachePath(string name)
	{
		return Path.Combine(Application.temporaryCachePath, name);
	}

	/// <summary>
	/// Compares dotted versions number by number: "1.10" is newer than "1.9". A version that
	/// cannot be read counts as newer when it differs.
	/// </summary>
	private static bool IsNewerVersion(string latest, string current)
	{
		if (string.IsNullOrEmpty(latest) || latest == current)
		{
			return false;
		}
		Version latestVersion;
		Version currentVersion;
		if (Version.TryParse(latest, out latestVersion) && Version.TryParse(current, out currentVersion))
		{
			return latestVersion.CompareTo(currentVersion) > 0;
		}
		return true;
	}
}
