/*
 * Drives the download-and-load screen. It subscribes to AppManager events in Start and
 * unsubscribes in OnDestroy, turning each event into title, size text, progress bar or
 * cancel-button updates, or into an analytics call through FlurryManager. When AppManager reports
 * an app update, the screen asks AppManager to wait for confirmation and shows a one-button popup
 * whose press calls OnOK, which confirms. The progress bar first shows downloaded bytes over the
 * total from DownloadStart, then loaded bundles over the database's bundle count from LoadStart.
 */
using UnityEngine;
using System.Collections.Generic;

public class DownloadController : MonoBehaviour
{
	public UIProgressBar _progress;
	public SpriteText _text;
	public SpriteText _title;
	public UIButton _cancelButton;
	
	int _totalDownloadSize;
	int _totalBundlesToLoad;
	
	public string checkingVersionText;
	public string popupAppUpdateRequiredTitle;
	public string popupAppUpdateRequiredText;
	public string popupAppUpdateRequiredButtonOne;
	public string downloadingText;
	public string loadingText;

    public void Awake()
    {
		// A culling mask of 0 hides every layer, so the UI camera draws nothing until Start
		// restores the mask.
		UIManager.mainCamera.cullingMask = 0; 
		_cancelButton.Hide(true);
    }

    #region Flurry event

    public void SendEvent_DownloadingStart()
    {
        FlurryManager.Instance.trackDebug("DCP_BUNDLES_START");
        FlurryManager.Instance.trackDebug("DCP_CONFIGS_START");
        FlurryManager.Instance.trackDebug("DCP_UPDATE_START");
        FlurryManager.Instance.SendEvent_DownloadingStart();
    }

    public void SendEvent_DownloadingFinish()
    {
        FlurryManager.Instance.trackDebug("DCP_BUNDLES_END");
        FlurryManager.Instance.trackDebug("DCP_CONFIGS_END");
        FlurryManager.Instance.trackDebug("DCP_UPDATE_END");
        FlurryManager.Instance.SendEvent_DownloadingFinish();
    }

    public void SendEvent_LoadingStart()
    {
        FlurryManager.Instance.SendEvent_LoadingStart();
    }

    public void SendEvent_LoadingFinish()
    {
        FlurryManager.Instance.SendEvent_LoadingFinish();
    }

    public void SendEvent_DownloadingVersionStart()
    {
        FlurryManager.Instance.SendEvent_DownloadingVersionStart();
    }

    public void SendEvent_DownloadingVersionEnd(string result)
    {
        FlurryManager.Instance.SendEvent_DownloadingVersionEnd(result);
    }

    public void SendEvent_DownloadingBundleStart()
    {
        FlurryManager.Instance.SendEvent_DownloadingBundleStart();
    }

    public void SendEvent_DownloadingBundleEnd(string result, string url)
    {
        FlurryManager.Instance.SendEvent_DownloadingBundleEnd(result, url);
    }
    #endregion

	public void Start()
    {
        PopupManager.Instance.Close();
        AppManager.Instance.DownloadingStart += SendEvent_DownloadingStart;
        AppManager.Instance.DownloadingFinish += SendEvent_DownloadingFinish;
        AppManager.Instance.LoadingStart += SendEvent_LoadingStart;
        AppManager.Instance.LoadingFinish += SendEvent_LoadingFinish;
        AppManager.Instance.DownloadingVersionStart += SendEvent_DownloadingVersionStart;
        AppManager.Instance.DownloadingVersionEnd += SendEvent_DownloadingVersionEnd;
        AppManager.Instance.DownloadingBundleStart += SendEvent_DownloadingBundleStart;
        AppManager.Instance.DownloadingBundleEnd += SendEvent_DownloadingBundleEnd;
        
		AppManager.Instance.CheckingVersion += CheckingVersion;
		AppManager.Instance.AppUpdate += AppUpdate;
		AppManager.Instance.DownloadingDatabase += DownloadingDatabase;
		AppManager.Instance.DownloadStart += DownloadStart;
		AppManager.Instance.DownloadProgress += DownloadProgress;
		AppManager.Instance.LoadStart += LoadStart;
		AppManager.Instance.LoadProgress += LoadProgress;
		
		// Limits the UI camera to its own layer, the single bit at that layer's index; layer 5
		// gives mask 32.
		UIManager.mainCamera.cullingMask = 1 << UIManager.mainCamera.gameObject.layer;
	}

	public void OnDestroy()
	{
		// Each handler added in Start is removed here so AppManager holds no delegate into this
		// destroyed component; nothing is removed when Instance is null.
		if(AppManager.Instance != null)
		{
			AppManager.Instance.DownloadingStart -= SendEvent_DownloadingStart;
        	AppManager.Instance.DownloadingFinish -= SendEvent_DownloadingFinish;
        	AppManager.Instance.LoadingStart -= SendEvent_LoadingStart;
       		AppManager.Instance.LoadingFinish -= SendEvent_LoadingFinish;
        	AppManager.Instance.DownloadingVersionStart -= SendEvent_DownloadingVersionStart;
        	AppManager.Instance.DownloadingVersionEnd -= SendEvent_DownloadingVersionEnd;
        	AppManager.Instance.DownloadingBundleStart -= SendEvent_DownloadingBundleStart;
        	AppManager.Instance.DownloadingBundleEnd -= SendEvent_DownloadingBundleEnd;
        
			AppManager.Instance.CheckingVersion -= CheckingVersion;
			AppManager.Instance.AppUpdate -= AppUpdate;
			AppManager.Instance.DownloadingDatabase -= DownloadingDatabase;
			AppManager.Instance.DownloadStart -= DownloadStart;
			AppManager.Instance.DownloadProgress -= DownloadProgress;
			AppManager.Instance.LoadStart -= LoadStart;
			AppManager.Instance.LoadProgress -= LoadProgress;
		}
	}
	
	/// <summary>
	/// Only the first button is built; its _method holds the name of a method on this script, which
	/// is how the string "OnOK" reaches OnOK.
	/// </summary>
	void ShowPopup(string title, string message, string buttonOneLabel, string buttonOneAction, string buttonTwoLabel, string buttonTwoAction)
	{
        PopupManager.Instance.Close();
        ButtonConfig _button = new ButtonConfig();
        _button._text = buttonOneLabel;
        _button.script = this;
        _button._method = buttonOneAction;
        PopupManager.Instance.ShowPopup(title, message, string.Empty, string.Empty, null, null, _button, null, null);
	}
	
	void ClosePopup()
	{
        PopupManager.Instance.Close();
	}
	
	void OnOK()
	{
		ClosePopup();
		
		// Confirm is called only while AppManager waits for an answer, so a press after the wait
		// ended just closes the popup.
		if(AppManager.Instance.IsWaitingUserConfirmation)
		{
			AppManager.Instance.Confirm(AppManager.UserConfirmation.OK);
		}
	}
	
	void OnCancel()
	{
		ClosePopup();
		
		if(AppManager.Instance.IsWaitingUserConfirmation)
		{
			AppManager.Instance.Confirm(AppManager.UserConfirmation.CANCEL);
		}
	}
	
	void OnDownloadCancelConfirm()
	{
		ClosePopup();
		
		AppManager.Instance.CancelDownload();
	}
	
	void OnDownloadCancelReject()
	{
		ClosePopup();
	}
	
	void CheckingVersion()
	{
		_title.Text = LanguageTextManager.GetString(checkingVersionText);
		_text.Text = string.Empty;
		
		// The cancel button stays hidden from Awake until a phase that allows cancelling, and
		// LoadStart hides it again.
		if(AppManager.Instance.CanCancelDownload)
		{
			_cancelButton.Hide(false);
		}
	}
	
	void AppUpdate(string newVersion, bool required)
	{
		// Confirmation is requested before the popup opens, so OnOK finds
		// IsWaitingUserConfirmation set when pressed.
		AppManager.Instance.RequestConfirmation();
		
		// show popup with "ok" button, OnOK confirms when it is pressed
		ShowPopup(LanguageTextManager.GetString(popupAppUpdateRequiredTitle), LanguageTextManager.GetString(popupAppUpdateRequiredText),
			LanguageTextManager.GetString(popupAppUpdateRequiredButtonOne), "OnOK", null, null);

        // Trường hợp 1: update đang bị buộc
        PlayerPrefs.SetInt("IsForceUpdate", 1);
        // Saved at once so the flag persists; DownloadStart reads it to log the matching
        // forced-update end event.
        PlayerPrefs.Save();
        FlurryManager.Instance.trackDebug("DCP_FORCED_UPDATE_START");
	}
	
	void DownloadingDatabase(string databaseId)
	{
		_title.Text = LanguageTextManager.GetString(downloadingText);
		
		if(AppManager.Instance.CanCancelDownload)
		{
			_cancelButton.Hide(false);
		}
	}
	
	void DownloadStart(AssetBundlesDatabase database, List<AssetBundlesDatabase.BundleData> bundlesToDownload, int totalDownloadSize)
	{
		// The total size is shown once; later progress moves only the bar.
		_text.Text = FormatBytes(totalDownloadSize);
		_totalDownloadSize = totalDownloadSize;

        // Trường hợp 1: update đang bị buộc - kết thúc
        bool isUpdate = PlayerPrefs.HasKey("IsForceUpdate") && PlayerPrefs.GetInt("IsForceUpdate") == 1;
        if (isUpdate)
        {
            FlurryManager.Instance.trackDebug("DCP_FORCED_UPDATE_END");
        }
	}
	
	void DownloadProgress(int bundleCounter, int totalDownloadedBytes)
	{
		// Guards the division against a zero total; for example 3,000,000 of 12,000,000 bytes sets
		// the bar to 0.25.
		if(_totalDownloadSize > 0)
		{
			_progress.Value = (float) totalDownloadedBytes / _totalDownloadSize;
		}
	}
	
	void LoadStart(AssetBundlesDatabase database)
	{
		_title.Text = LanguageTextManager.GetString(loadingText);
		_text.Text = string.Empty;
		
		// Progress during loading is counted in bundles, not bytes, so the denominator switches
		// here.
		_totalBundlesToLoad = database.Bundles.Count;
		
		_cancelButton.Hide(true);
	}
	
	void LoadProgress(int bundleCounter)
	{
		// With 12 bundles, a counter of 3 sets the bar to 0.25; an empty database leaves the bar
		// unchanged.
		if(_totalBundlesToLoad > 0)
		{
			_progress.Value = (float) bundleCounter / _totalBundlesToLoad;
		}
	}
	
	/// <summary>
	/// Picks the unit with a 512 threshold at each step, so values show as at least 0.5 of a unit:
	/// 300 gives 300 B, 600 gives 0.6 KB. Larger sizes divide b by 1024 in integer steps before the
	/// final division, so 1,572,864 bytes becomes 1536 and then 1.5 MB. Negative input yields an
	/// empty string.
	/// </summary>
	string FormatBytes(int b)
	{
		if(b < 0)
		{
			return string.Empty;
		}
		else if(b < 512)
		{
			return string.Format("{0} B", b);
		}
		else if(b < 512 * 1024)
		{
			return string.Format("{0:0.0} KB", b / 1024.0);
		}
		else
		{
			b /= 1024;
			
			if(b < 512 * 1024)
			{
				return string.Format("{0:0.0} MB", b / 1024.0);
			}
			else
			{
				b /= 1024;
				return string.Format("{0:0.00} GB", b / 1024.0);
			}
		}
	}
}
