/*
 * Writes messages to the Unity console, filtering ordinary messages by LOG_TYPE through one
 * private static flag per category. Errors skip the filter and always go out through
 * Debug.LogError. Only NormalFlag starts true, so ordinary messages print only for Normal and for
 * any type that has no check below. An instance built with a tag prefixes that tag to the errors
 * it logs through E.
 */
using UnityEngine;

/// <summary>
/// 输出Log信息
/// Device下可以通过condition的方式来进行信息的选择
/// </summary>
public class Logger:MonoBehaviour
{
	
	/**************************************************/
	//CombatController 
    private static bool CombatControllerFlag = false;
	//EnemyManager 
    private static bool EnemyManagerFlag = false;
	//EnemyDataManager 
    private static bool EnemyDataManagerFlag = false;
	//LevelManager 
    private static bool LevelManagerFlag = false;
	//MapManager 
    private static bool MapManagerFlag = false;
	//AllInput 
    private static bool AllInputFlag = false;
	//GameManager 
    private static bool GameManagerFlag = false;
	//NetworkDebug
	private static bool NetworkFlag = false;
	//Flurry
	private static bool FlurryFlag = false;
	//Tapjoy
	private static bool TapjoyFlag = false;
	//MobileAppTracking
	private static bool MobileAppTrackingFlag = false;
	//StoreData
	private static bool StoreDataFlg = false;
	//GiftData
	private static bool GiftDataFlg = false;
	//PushData
	private static bool PushDataFlg = false;
	//IAPPurchasedData
	private static bool IAPPurchasedDataFlg = false;
	//AirPlay
	private static bool AirPlayFlag = false;
	//AdColony
	private static bool AdColonyFlag = false;
	//PvPBattle
	private static bool PvPBattleFlag = false;
	//PvPLobby
	private static bool PvPLobbyFlag = false;
	//HandCtrl
	private static bool HandCtrlFlag = false;
	//Common
	private static bool NormalFlag = true;
	
	/// <summary>
	/// Prefix added by E to each message.
	/// </summary>
	private string _tag;
	
	public Logger(string tag) {
		_tag = tag;
	}
	
	/// <summary>
	/// Logs an error under this logger's tag.
	/// </summary>
	public void E(object message) {
		// Sent as an error, so it prints even when NormalFlag is false; for example, tag "Net" and
		// message "timeout" print as "<Normal>: Net: timeout".
		logError(LOG_TYPE.Normal, _tag + ": " + message);
	}
	
	public static void logError(LOG_TYPE type, object message) {
		log(type, message, true);
	}
	
	public static void log(LOG_TYPE type, object message)
    {	
		// Ordinary messages go through the flag checks in the three-argument overload.
		log(type, message, false);
    }
	
	public static void log(LOG_TYPE type, object message, bool isError)
    {	
		
		// The error path returns before any flag check, so errors are never filtered.
		if (isError) {
			Debug.LogError("<" + type + ">: " + message);
			return;
		}
		
		//CombatController
		if (type == LOG_TYPE.CombatController && CombatControllerFlag == false) {
			return;
		}
		//EnemyManager
		if (type == LOG_TYPE.EnemyManager && EnemyManagerFlag == false) {
			return;
		}
		//EnemyDataManager
		if (type == LOG_TYPE.EnemyDataManager && EnemyDataManagerFlag == false) {
			return;
		}
        //LevelManager
        if (type == LOG_TYPE.LevelManager && LevelManagerFlag == false) {
            return;
        }
        //MapManager
        if (type == LOG_TYPE.MapManager && MapManagerFlag == false) {
            return;
        }
        //AllInput
        if (type == LOG_TYPE.AllInput && AllInputFlag == false) {
			return;
		}
        //GameManager
        if (type == LOG_TYPE.GameManager && GameManagerFlag == false) {
            return;
        }
		//NetworkDebug
		if (type == LOG_TYPE.NetworkDebug && NetworkFlag == false) {
			return;
		}
		//Flurry
		if (type == LOG_TYPE.Flurry && FlurryFlag == false) {
			return;
		}
		//Tapjoy
		if (type == LOG_TYPE.Tapjoy && TapjoyFlag == false) {
			return;
		}
		//Common
		if (type == LOG_TYPE.Normal && NormalFlag == false) {
			return;
		}
		//MobileAppTracking
		if (type == LOG_TYPE.MobileAppTracking && MobileAppTrackingFlag == false) {
			return;
		}
		//StoreData
		if (type == LOG_TYPE.StoreData && StoreDataFlg == false) {
			return;
		}
		//GiftData
		if (type == LOG_TYPE.GiftData && GiftDataFlg == false) {
			return;
		}
		//PushData
		if (type == LOG_TYPE.PushData && PushDataFlg == false) {
			return;
		}
		//IAPPurchasedData
		if (type == LOG_TYPE.IAPPurchasedData && IAPPurchasedDataFlg == false) {
			return;
		}
		//AirPlay
		if (type == LOG_TYPE.AirPlay && AirPlayFlag == false) {
			return;
		}
		//AdColony
		if (type == LOG_TYPE.AdColony && AdColonyFlag == false) {
			return;
		}
		//PvPBattle
		if (type == LOG_TYPE.PvPBattle && PvPBattleFlag == false) {
			return;
		}
		//PvPLobby
		if (type == LOG_TYPE.PvPLobby && PvPLobbyFlag == false) {
			return;
		}
		//HandCtrl
		if (type == LOG_TYPE.HandCtrl && HandCtrlFlag == false) {
			return;
		}
		
		// Reached when no check above matched, either because the type's flag is true or because
		// the type has no check at all.
		Debug.Log ("<" + type + ">: " + message);
    }	
}
