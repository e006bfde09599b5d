/*
 * Builds the JSON body for registering a device for push notifications: the app ID tagged sandbox
 * or production, the device MAC address and token, the product, a language tag and the current
 * Unix time. GenPushData fills the fields and then serializes them.
 */
using System;
using System.Collections;
using UnityEngine;

class PushData
{
	public PushData()
	{
	}
	
	private string app_id;
	private string Mac_id;
	private string token;
	private string game;
	private string[] tags;
	private long time;
	
	public string GenPushData()
	{
		
		if (AppManager._isStageBuild)
		{
			// The stage build registers under the sandbox prefix and any other build under
			// production.
			app_id = "sandbox:"+ EW_CONST.PRODUCT_ID;
		}
		else
		{
			app_id = "production:" + EW_CONST.PRODUCT_ID;
		}
		
		Mac_id = GetUserInfo.GetMacaddress();
		token = PushNotifications.GetInstance().GetDeviceToken();
		
		game = EW_CONST.PRODUCT_ID;
		tags = new string[1];
		tags[0] = LanguageTextManager.CurSystemLang;
		
		
		DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0);
		// One tick is 100 ns, so dividing by 10,000,000 gives whole seconds since the Unix epoch,
		// as measured against UtcNow.
		time = (DateTime.UtcNow - startTime).Ticks / 10000000L;
		
		
		return toJsonString();
		
	}
	
	/// <summary>
	/// Reads fields that only GenPushData sets, so it must run after it; tags is null before then.
	/// </summary>
	private string toJsonString()
	{
		Hashtable hash = new Hashtable();
		hash.Add("app_id" , app_id);
		hash.Add("mac_id" , Mac_id);
		hash.Add("token" , token);
		hash.Add("game" , game);
		
		ArrayList tlist = new ArrayList();
		foreach(string tstring in tags )
		{
			tlist.Add(tstring);
		}
		hash.Add("tags" , tlist);
		hash.Add("time" , time);
		
		return MiniJSON.jsonEncode(hash);
	}
}
