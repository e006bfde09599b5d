/*
 * Loads and saves one file in cloud storage through FileManager. StartLoadFileInCloud resets the
 * shared state and starts an asynchronous lookup, followed by a load; callers poll
 * IsQueryCompleted and then read FilePathInCloud and CloudFile. Loading and saving both require
 * network reachability and the availability check. SaveFileToCloud returns true once the data has
 * been handed to FileManager.SaveFile.
 */
using UnityEngine;
using System;
using System.IO;

[System.Serializable]
public class PluginICloud
{
	private static bool _isSystemSupport = false;
	public static bool _isQueryCompleted;
	private static string _filePathInCloud = string.Empty;
	private static byte[] _cloudFile;
	
	public static void Init()
	{
		string temp = SystemInfo.operatingSystem;
		string[] separator = {"."};
		// Takes the text after the last space and uses the part before the first dot as the major
		// version. For example, "iPhone OS 6.1.3" gives 6, which counts as supported. A failed
		// TryParse sets the out value to 0, so the initial 4 does not survive a failure.
		string[] splits = temp.Substring(temp.LastIndexOf(' ') + 1).Split(separator, StringSplitOptions.None);
		int iOSVersion = 4;
		int.TryParse(splits[0], out iOSVersion);
		_isSystemSupport = iOSVersion >= 5 ? true:false;
	}
	
	public static bool IsSystemSupport
	{
		get { return VALMELORNetworkManager.UsingVALMELOR && Zenmetor.Plugins.ASocial.PlayGameServices.IsPlayServicesSupportedOnDevice(); }
	}
	
	public static bool CheckICloudAvailable()
	{
		return VALMELORNetworkManager.UsingVALMELOR && Zenmetor.Plugins.ASocial.PlayGameServices.IsPlayServicesSupportedOnDevice();
		
	}
	
	public static void StartLoadFileInCloud(string localFileName)
	{
		// Reset before any early return so that results from an earlier query are never read as
		// this one's.
		_isQueryCompleted = false;
		_filePathInCloud = string.Empty;
		_cloudFile = null;
		// When offline or unavailable, the query completes at once with an empty path and a null
		// file.
		if(Application.internetReachability == NetworkReachability.NotReachable || !CheckICloudAvailable())
		{
			_isQueryCompleted = true;
			return;
		}			
		
		FileManager.FindFilePathInCloud(localFileName, (FileData fileData) => 
		{
				Debug.Log("FileManager.FindFilePathInCloud returned." + (fileData.Exists ? "file found" : "file lost."));
			
				// When the file exists, completion is signalled only inside the load callback,
				// after CloudFile is set. When it does not exist, the query completes with
				// CloudFile still null.
				if(fileData.Exists) 
				{
					_filePathInCloud = fileData.Path;
					Debug.Log("cloud file path:" + _filePathInCloud);
					FileManager.LoadFile(_filePathInCloud,  (FileData result) => 
					{
						_cloudFile = result.Data;
						_isQueryCompleted = true;
						Debug.Log("cloud file size:" + _cloudFile.Length);
					});
				}
				else
				{
					_isQueryCompleted = true;
				}
		});
		
	}
	
	public static bool IsQueryCompleted { get { return _isQueryCompleted; } }
	public static string FilePathInCloud { get { return _filePathInCloud; } }
	public static byte[] CloudFile { get { return _cloudFile; } }
	
	public static bool SaveFileToCloud(string localFileName, byte[] data)
	{
		// Null or empty data, no network or no cloud availability all return false without saving.
		if(data == null || data.Length <= 0 || Application.internetReachability == NetworkReachability.NotReachable || !CheckICloudAvailable())
		        return false;

		string localFilePath = Path.Combine(Application.persistentDataPath, localFileName);
		Debug.Log("save:local file is " + localFilePath);
		string iCloudFilePath = FileManager.ConvertLocalPathToCloudPath(localFilePath);
		// If FileManager gives no cloud path, nothing is saved and the method returns false.
		if(iCloudFilePath != null)
		{
			Debug.Log("save:cloud save path is " + iCloudFilePath);
			FileManager.SaveFile(iCloudFilePath, data);
			return true;
		}
		
		return false;
	}
}
