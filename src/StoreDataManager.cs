/*
 * Keeps the store data config current by loading it from a downloaded asset bundle, falling back
 * to a cached or shipped copy, and answers lookups by language and id. Awake registers the
 * singleton and starts a polling coroutine. That coroutine loads on its first pass and afterwards
 * only during combat, at most once per check period. Each load runs WwwDone to watch for errors
 * and stalls, then reads the bundle's main asset. While a load is in progress the config is null,
 * so IsReady is false and lookups must wait.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

public class StoreDataManager : MonoBehaviour
{
    public StoreDataConfig _storeDataConfig;
    public StoreIconList _iconList;

    public int _updateCheckPeriod = 600;
    public int _developmentUpdateCheckPeriod = 30;
    private const string k_store_bundle_name = "056a68f";

    private const float k_connection_timeout = 10.0f;
    private bool _isFirstRun = true;
    /// <summary>
    /// The default value is far in the past, so the first elapsed-time check always passes.
    /// </summary>
    private DateTime _lastUpdateCheck = new DateTime();

    /// <summary>
    /// Set by WwwDone and read after each download to tell timeouts and HTTP errors apart from
    /// success.
    /// </summary>
    private AppManager.UpdateErrorType _updateError;

    private static StoreDataManager _instance = null;
    public static StoreDataManager Instance { get { return _instance; } }

    void OnDestroy()
    {
        _instance = null;
    }

    void Awake()
    {
        _instance = this;
		
		StartCoroutine(DoBackgroundLoad());
    }

    public bool IsReady
    {
		get{
        	return _storeDataConfig != null;
		}
    }
    void Start()
    {
    }

    public StoreDataList GetStoreDataListByLang()
    {
		string currentLang = LanguageTextManager.CurSystemLang;
		foreach( StoreDataPair pair in _storeDataConfig._StoreDataPairTable)
		{
			// Case-insensitive match on the current system language. The first matching pair wins,
			// and the global list is used when none matches.
			if(pair.key.ToUpper().Equals( currentLang.ToUpper()))
				return pair._storeDataList;
		}
		
		return _storeDataConfig._globalStoreDataList;
	}
	
	public StoreData GetStoreData(string storeId)
	{
		// Linear search in the language-specific list; returns null when no entry has the id.
		StoreDataList storeDataList = GetStoreDataListByLang();
		foreach( StoreData storeData in storeDataList._dataTable)
		{
			if(storeData.Id == storeId)
				return storeData;	
		}
		return null;
	}

    public IEnumerator DoBackgroundLoad()
    {
        while (true)
        {
            if (_isFirstRun || GameManager.Instance.CurrentState == GameManager.State.COMBAT)
            {
                DateTime now = DateTime.UtcNow;
                TimeSpan lastCheckPeriod = now - _lastUpdateCheck;

                // The period is 30 s in debug builds and 600 s otherwise. The yield return waits
                // for the whole load before the loop continues.
                if (lastCheckPeriod > TimeSpan.FromSeconds(Debug.isDebugBuild ? _developmentUpdateCheckPeriod : _updateCheckPeriod))
                {
                    _lastUpdateCheck = now;
                    yield return StartCoroutine(LoadStoreData());
                }

                // After the first pass, loads happen only while the game is in combat.
                _isFirstRun = false;
            }

            yield return new WaitForSeconds(Debug.isDebugBuild ? 5f : 60f);
        }
    }

    private IEnumerator LoadStoreData()
    {
        if (AppManager.Instance == null || !AppManager.Instance.BundlesEnabled)
        {
            yield break;
        }

		// Cleared up front so callers see the store as not ready until a load succeeds.
		_storeDataConfig = null;
        string bundleUrl = AppManager.Instance.UpdateUrl + "/" + AppManager.Instance.getGroupString() + BundleFileName;
        string cacheFileName = Path.Combine(Application.temporaryCachePath, BundleFileName);

        _updateError = AppManager.UpdateErrorType.NONE;
        using (WWW www = new WWW(bundleUrl))
        {
            yield return StartCoroutine(WwwDone(www));

            if (_updateError != AppManager.UpdateErrorType.NONE)
            {
                Logger.log(LOG_TYPE.StoreData, "==== online update failed. Error = " + _updateError.ToString() + "\turl = " + bundleUrl);
            }
            else if (!string.IsNullOrEmpty(www.error))
            {
                Logger.log(LOG_TYPE.StoreData, "==== online update failed. Error = " + www.error);
            }
            else if (www.assetBundle != null)
            {
                _storeDataConfig = www.assetBundle.mainAsset as StoreDataConfig;

                // Save data to cache.
                FileStream fs = new FileStream(cacheFileName, FileMode.Create);
                fs.Write(www.bytes, 0, www.bytes.Length);
                fs.Flush();
                fs.Close();

                // Unload(false) frees the bundle but keeps the already loaded config asset alive.
                www.assetBundle.Unload(false);

                Logger.log(LOG_TYPE.StoreData, "==== online update succeeded. File saved to " + cacheFileName);
                yield break;
            }
            else
            {
                Logger.log(LOG_TYPE.StoreData, "==== online update failed with no reason. url = " + bundleUrl);
            }
        }
        
        // Fallback order is the cached download if present, otherwise the copy shipped in
        // streaming assets. A scheme is prefixed only when the path has none.
        if (!File.Exists(cacheFileName))
        {
            bundleUrl = Path.Combine(Application.streamingAssetsPath , BundleFileName);
            if (!bundleUrl.Contains("://"))
            {
                bundleUrl = "file://" + bundleUrl;
            }
        }
        else
        {
            bundleUrl = "file://" + cacheFileName;
        }

        _updateError = AppManager.UpdateErrorType.NONE;
        using (WWW www = new WWW(bundleUrl))
        {
            yield return StartCoroutine(WwwDone(www));

            if (_updateError != AppManager.UpdateErrorType.NONE)
            {
                Logger.log(LOG_TYPE.StoreData, "==== local update failed. Error = " + _updateError.ToString());
            }
            else if (!string.IsNullOrEmpty(www.error))
            {
                Logger.log(LOG_TYPE.StoreData, "==== local update failed: Error = " + www.error);
            }
            else if (www.assetBundle != null)
            {
                _storeDataConfig = www.assetBundle.mainAsset as StoreDataConfig;

                www.assetBundle.Unload(false);

                Logger.log(LOG_TYPE.StoreData, "==== local update OK.");
            }
        }

        if (_storeDataConfig == null)
        {
            Logger.logError(LOG_TYPE.StoreData, "==== error: load from cache failed.");
        }
        yield break;
    }

    public IEnumerator WwwDone(WWW www)
    {
        Logger.log(LOG_TYPE.StoreData, "==== Loading Store data from: " + www.url);

        // The timer resets whenever progress moves, so the 10 s limit measures a stall, not the
        // total download time.
        AppManager.CountdownTimer timer = new AppManager.CountdownTimer(k_connection_timeout);
        float lastProgress = -1.0f;
        do
        {
            if (!String.IsNullOrEmpty(www.error))
            {
                _updateError = AppManager.UpdateErrorType.HTTP_ERROR;
                Logger.log(LOG_TYPE.StoreData, "==== download Store data error :  " + _updateError);
                yield break;
            }
            if (!Mathf.Approximately(www.progress, lastProgress))
            {
                timer.Reset();
                lastProgress = www.progress;
            }
            if (timer.Finished())
            {
                Logger.log(LOG_TYPE.StoreData, "==== update error: time out.");
                _updateError = AppManager.UpdateErrorType.TIME_OUT;
                yield break;
            }
            yield return null;
        }
        while (!www.isDone && www.progress != 1);
        yield return www;
    }

    private string BundleFileName
    {
        // Version dots are dropped: AppVersion 1.2.3 gives the base name plus _123. Without build
        // info the suffix is _none.
        get { return k_store_bundle_name + (AppManager.Instance.BuildInfo == null ? "_none" : '_' + AppManager.Instance.BuildInfo.AppVersion.Replace(".", String.Empty)); }
    }
}
