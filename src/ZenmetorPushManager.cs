using UnityEngine;
using System.Collections;

public class ZenmetorPushManager : MonoBehaviour {
	
	
	private static ZenmetorPushManager _instance = null;
	public static ZenmetorPushManager Instance
	{
		get
		{
			if(_instance == null)
				_instance = FindObjectOfType(typeof(ZenmetorPushManager)) as ZenmetorPushManager;
			
			return _instance;
		}
	}
	
	
	[ContextMenu("testPushData")]
	void testPushData()
	{
		RegisterDeviceInfoToPushServer();
	}
	
	// Use this for initialization
	public void Start () {

		RegisterDeviceInfoToPushServer();
	}
	
	
	public void RegisterDeviceInfoToPushServer()
	{		
		StartCoroutine(DoRequestPushRegister());
		
	}
	
	IEnumerator DoRequestPushRegister(){
		
		while (PushNotifications.GetInstance() == null || PushNotifications.GetInstance().GetDeviceToken() == null )
		{
			yield return new WaitForSeconds(1f);
		}
		
			
		WWWForm form = new WWWForm();
		string strUrl_Stage = GameManager.Instance.LateGameConst.registerPush_Url_Stage;
		string strUrl_Live = GameManager.Instance.LateGameConst.registerPush_Url_Live;
		string strUrl = string.Empty;
		
		if (AppManager._isStageBuild)
		{
			strUrl = strUrl_Stage;
		}
		else
		{
			strUrl = strUrl_Live;
		}
		
		PushData pushData = new PushData();
		string data = pushData.GenPushData();
		#if Release
#else
		Debug.Log("register push : " + strUrl +", post data = "+ data );
#endif
		Logger.log(LOG_TYPE.PushData, "[gen push data] : " + data);
		form.AddField("data" , data);
		
		using (WWW www = new WWW(strUrl,form))
		{
			#if Release
#else
			Debug.Log("[register push] : SEND REQUEST");
#endif
			
			yield return www;
			
			if (!string.IsNullOrEmpty(www.error))
			{
				Logger.logError(LOG_TYPE.PushData, "[register push error] "+ www.error);
#if Release
#else
				Debug.Log("[register push error] "+ www.error);
#endif
			}
			else{
				
				Logger.log(LOG_TYPE.PushData, "[register push , get response :] " + www.responseHeaders.ToStringFull());
				Logger.log(LOG_TYPE.PushData, "[register push , get response :] " + www.text);
#if Release
#else
				Debug.Log("[register push , get response Header:] " + www.responseHeaders.ToStringFull());
				Debug.Log("[register push , get response :] " + www.text);
#endif
			}
		}
		
		
	}
	
	
	
}
