/*
 * Holds tunable game settings as a ScriptableObject asset, so the live values come from the
 * serialized asset and the initializers here only seed newly created instances. Fields with no
 * initializer start at 0, false or null until the asset sets them. The settings group into
 * scoring, player stats, screen effects, purchase and analytics endpoints, networking servers,
 * bundle download templates, buffs, dragon and crystal modes, upgrades, sales and PvP scoring.
 * DragonLevelData is a serializable per-level block held in the DragonData array.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DragonLevelData
{
	/// <summary>
	/// The lengths 9 and 4 on these arrays only seed new instances; deserialized arrays replace
	/// them with whatever length the asset holds.
	/// </summary>
	public float[] DragonDamagePercent = new float[9];
	public string[] dragonTips = new string[9];
	public float DelaySpawnCrystalTime = 2.0f;
	public int NeedSpawnMoreCrystal_1 = 8;
	public int NeedSpawnMoreCrystal_2 = 8;
	public int[] WaveEnemys = new int[4];
}

public class GameConst : ScriptableObject
{
	//Hard MOde
	public float HARD_MODE_REWARD_TIMES = 1.25f;
	/// <summary>
	/// All hard-mode multipliers default to 1.25, which is a 25 percent raise when applied as a
	/// factor.
	/// </summary>
	public float HARD_MODE_BOSS_RUSH_SC_TIMES = 1.25f;
	public float HARD_MODE_XP_TIMES = 1.25f;

	//Coin Buff
	public float HARD_MODE_HC_TIMES = 1.25f;
	public float HARD_MODE_REWAN_TIMES = 1.25f;
		
	#region GameScore Setting
	/// <summary>
	/// The score settings have no initializers and read 0 until the asset sets them; the five
	/// thresholds are named SSS down to B, while the six rank labels below run S to E.
	/// </summary>
	public int GSPerHitReduce;
	public int GSPerComboIncrease;
	public int GSPerSecond;
	public float GSFullTimeScore;
	public int GSMaxComboCount;
	public int GS_SSS_STANDARD;
	public int GS_SS_STANDARD;
	public int GS_S_STANDARD;
	public int GS_A_STANDARD;
	public int GS_B_STANDARD;
	/// <summary>
	/// Rank labels are plain strings, so the asset can change the letters shown without touching
	/// code.
	/// </summary>
	public string GS_RANK_1 = "S";
	public string GS_RANK_2 = "A";
	public string GS_RANK_3 = "B";
	public string GS_RANK_4 = "C";
	public string GS_RANK_5 = "D";
	public string GS_RANK_6 = "E";

	/// <summary>
	/// Money awards step down 100, 70, 50, 25, 15 from rank S to rank D.
	/// </summary>
	public int SUMMARY_AWARD_MONEY_RANK_S = 100;
	public int SUMMARY_AWARD_MONEY_RANK_A = 70;
	public int SUMMARY_AWARD_MONEY_RANK_B = 50;
	public int SUMMARY_AWARD_MONEY_RANK_C = 25;
	public int SUMMARY_AWARD_MONEY_RANK_D = 15;
	
	#endregion

	#region Player Setting
	/// <summary>
	/// None of the player settings has a default, so a zero maximum, cost or recovery rate is what
	/// readers get if the asset leaves one out.
	/// </summary>
	public int ConsoleMaxShowLine;
	public float MPGetWhenHurt;
	public float MPGetWhenAttack;
	public float MPMaxForPlayer;
	public float StMaxForPlayer;
	public float StCost;
	public float StRecoverPerSec;
	#endregion

	#region FOV Factors
	/// <summary>
	/// Two FOV scale factors; the low-res default is 0.9 against 1.0 for high res.
	/// </summary>
	public float FovFactorForHightRes = 1.0f;
	public float FovFactorForLowRes = 0.9f;
	#endregion
	
	
	#region Screen Effects Setting
	//Pause
	public float InWebTime = 0.2f;
	public float InWebSpeed = 0.3f;
	
	//Hurt
	public float HurtFlashTime = 0.1f;
	/// <summary>
	/// Unity Color components run 0 to 1 in RGBA order; these defaults are 80 percent grey and
	/// fully opaque.
	/// </summary>
	public Color HurtFlashColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
	public Color HurtDotColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
	public Color HurtDotBloodColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
	public Color HurtDotFreezeColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
	public Color HurtDotFireColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
	public Color HurtDotPoisonColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
	/// <summary>
	/// Differs from the other hurt colors only in red, which is 0, giving a cyan tint by default.
	/// </summary>
	public Color HurtCriticalFlashColor = new Color(0.0f, 0.8f, 0.8f, 1);
	#endregion
	
	#region Skill Slide Sensitive Setting
	public float DualDumpingSUp = 30;
	public float DualDumpingSDown = 30;
	/// <summary>
	/// 2 * 0.01f evaluates to 0.02; the heavy variant below uses the same value.
	/// </summary>
	public float DualDumpingSMin = 2 * 0.01f;
	public float DualDumpingSMinTime = 0.05f;

	public float HeavyDumpingSUp = 30;
	public float HeavyDumpingSDown = 30;
	public float HeavyDumpingSMin = 2 * 0.01f;
	public float HeavyDumpingSMinTime = 0.05f;
	#endregion

	#region IAP Setting
	//Verify Receipt
	public bool EnableIAPVerifyReceipt = true;
    //Enable own verify server
    public bool EnableZenmetorVerifyServer = true;
	/// <summary>
	/// Verification endpoints and certificate info default to empty strings and must come from the
	/// asset.
	/// </summary>
	public string IAPVerifyCaInfo = string.Empty;
	public string IAPVerifyUrl_V = string.Empty;
	public string IAPVerifyUrl_GT = string.Empty;
    
    //Charge
	public float ChargeThreshold = 0.5f;
	#endregion	
	
	#region Analytics setting
	/// <summary>
	/// Credential and mapping strings all default to empty; the asset supplies the real values.
	/// </summary>
	public bool EnableStatistics = true;
	public string StatisticsServerUrl = string.Empty;
	public string APP_ID = string.Empty;
	public string SECRET_KEY = string.Empty;
	public string MappingTable_Key = string.Empty;
	public string MappingTable_Value = string.Empty;
	#endregion	
	
	#region PVP_SERVER_ADDR
	public string PVPServerAddrStage = "http://pvp-stage.example:8282/v1/private/pvp";
	public string PVPServerAddrLive = "http://pvp-live.example/v1/private/pvp";
	#endregion
	
	public float HpTipValue = 0.2f;
	public float RageTipValue = 0.2f;
	
	public float FlashValue = 0.2f;
	public float FlashValue2 = 0.2f;
	
	public float BlockUnlockLevel = 3.0f;
	public float ChargeUnlockLevel = 7.0f;
	
	//powerful mode
	public int LowerDeviceLodLevel = 2;
	/// <summary>
	/// Limits for the lower-device profile: at most 8 enemies and 3 sound clips by default,
	/// alongside LOD level 2.
	/// </summary>
	public int LowerDeviceMaxEnemy = 8;
	public int LowerDeviceMaxSoundClip = 3;
	
	
	public bool IsMaxRoomListLimited = false;

	/// <summary>
	/// No initializer, so 0 unless the asset sets it.
	/// </summary>
	public int MAX_ROOM_LIST;
	
	public int BladeSlideEnableLevel;

	#region Encounter&IAP
    //Json Url
    public string GiftDataUrl = string.Empty;
    /// <summary>
    /// Endpoints come as _Stage and _Live pairs, all empty by default.
    /// </summary>
    public string GiftDataClearUrl_Stage = string.Empty;
    public string GiftDataClearUrl_Live = string.Empty;
    public string IAPPurchasedDataUrl = string.Empty;

    //Json timestamp
    public string registerPush_Url_Stage = string.Empty;
    public string registerPush_Url_Live = string.Empty;

	public float HpPotionPercent = 0.5f;
	public float RagePotionPercent = 1.0f;
    //Recommend IAP Package Id
    public string RecommendIAPHcId = "com.zenmetor.ewarriors2.HC_10";
    /// <summary>
    /// Store product ids, two per currency; the misspelled Recommned field names are their
    /// serialized names, and renaming a field in Unity drops the value saved under the old name.
    /// </summary>
    public string RecommendIAPHcId_2= "com.zenmetor.ewarriors2.HC_20";
    public string RecommnedIAPScId = "com.zenmetor.ewarriors2.SC_10";
    public string RecommnedIAPScId_2 = "com.zenmetor.ewarriors2.SC_20";
	#endregion

	#region Inventory
	/// <summary>
	/// Defaults order 40 &lt; 45 &lt; 50, so the yellow line is reached before the alert line and
	/// both sit below the inventory size.
	/// </summary>
	public int InventorySize = 50;
	public int InventoryYellowLine = 40;
	public int InventoryALertLine = 45;
	#endregion

	#region Ads Settings
	public int AdmarvelLevel = 8;
	public int PlayHavenLevel = 4;
	#endregion

	public int DefenseCost; 
	
	public float FancyHatHpRecoverPercent = 0.1f;

	#region Additional WaveModes
	public int BossRushAddTimeCost = 5;
	public int BossRushTimerHeightLimit = 20;
	#endregion
	
	//Loot Box
	public int MBoxOpenCost = 5;
	/// <summary>
	/// Opening all costs 10 by default, twice the single-open cost of 5.
	/// </summary>
	public int MBoxOpenAllCost = 10;
	public int MBoxHalfMaxTime = 4;
	
	public bool StartDefenseFromRelease = false;
	
	#region Networking
	public int PVPMessageShowTime = 5;
	
	public int PVPPowerScoreMatchCountInTour = 5;
	public int PVPPowerScoreVerify = 20000;
	
	public int HcLimited = 999999;
	
	public bool IsTcpProtocolEnabled = true;
	
	/// <summary>
	/// Localization keys rather than display text; twelve by default, one of them with an _ANDROID
	/// suffix.
	/// </summary>
	public string[] LoadingTips = new string[] {	"IDS_LOADING_REMIND_1",
												"IDS_LOADING_REMIND_2",
												"IDS_LOADING_REMIND_3",
												"IDS_LOADING_REMIND_4",
												"IDS_LOADING_REMIND_5",
												"IDS_LOADING_REMIND_6_ANDROID",
												"IDS_LOADING_REMIND_7",
												"IDS_LOADING_REMIND_8",
												"IDS_LOADING_REMIND_9",
												"IDS_LOADING_REMIND_10",
												"IDS_LOADING_REMIND_11",
												"IDS_LOADING_REMIND_12"
												};

	public int MAX_GUEST_NAME_COUNT = 99999;
	
	//ip
	public string[] PHOTON_SERVER_ADDRESS = new string[] {	"photon-us.example",
															"photon-asia.example",
															"photon-eu.example"
															};
	
  	/// <summary>
  	/// Defaults match the list above: the same three hosts, in the same region order as
  	/// PHOTON_SERVER_NAME_IDS below.
  	/// </summary>
  	public string[] PHOTON_SERVER_ADDRESS_PVP = new string[] {	"photon-us.example",
														   		"photon-asia.example",
							                               		"photon-eu.example"
															};
															
	//region
	public string[] PHOTON_SERVER_NAME_IDS = new string[] {	"IDS_US", 
															"IDS_ASIA",
															"IDS_EU"
															};
	
	
	public int LOBBY_REFEASH_INTERVAL = 5;
	public int GET_RANDOM_ROOMS_COUNT = 10;
	public bool IsTransferDataInLoading = true;
	#endregion

	
	#region PositionIAPPoints setting
	public int MAX_HP_POTION_COUNT = 10;
	#endregion
	public bool ShowTapjoyVideo = true;
	
	#region Bundle Building
	//hard code domain name
	public string _versionUrl = "http://bundles.example/ew2/{0}/{1}/generic/{2}/version";
	/// <summary>
	/// These take one {0} placeholder each, while _versionUrl above takes three, {0} to {2}, filled
	/// in by composite string formatting.
	/// </summary>
	public string _bundleS3Url = "http://bundles.example/ew2/{0}";
	public string _bundleCDNUrl = "http://cdn.example/ew2/{0}";

	//------1--------Bundle version management ---------------
	public bool _useVersionUrl = false;//false: do not check bundle version will reload

	/// <summary>
	/// No initializer, so false unless the asset enables it.
	/// </summary>
	public bool _useS3WhenCdnFail;

	
	#endregion
	
	#region Buff Value
	//Gang Nam Style
	public float GangnamCDTime;
	public int GangnamAniLoopCount;
	
	/// <summary>
	/// Each buff pairs an effect of 60 with a price of 5 by default.
	/// </summary>
	public int AttackBuffEffect = 60;
	public int AttackBuffPrice = 5;
	public int DefendBuffEffect = 60;
	public int DefendBuffPrice = 5;
	
	//Coin Buff Setting
	public bool isCoinBuffOn;
	/// <summary>
	/// Defaults to 200; the start and end times are kept as text, six comma-separated integers
	/// each.
	/// </summary>
	public int coinBuffEffect = 200;
	public string coinBuffStartTime = "2012,10,10,0,0,0";
	public string coinBuffEndTime = "2012,10,12,0,0,0";
	
	//Gang Nam Style Popup area for launch game when game is still at early stage
	public bool isGangnamPopupOn = true;
	#endregion
	
	#region Dragon Game
	
	/// <summary>
	/// No initializer, so null until the asset supplies it; each entry is one DragonLevelData
	/// block.
	/// </summary>
	public DragonLevelData[] DragonData;
	#endregion

	#region Crystal Game
	public float ReviveDamage = 10.0f;//crystal mode revive damage precent
	/// <summary>
	/// The dragon and auto-revive variants default to 1.0, against 10.0 for the plain crystal
	/// revive above.
	/// </summary>
	public float ReviveDamageForDragon = 1.0f;
	public float ReviveDamageForAutoRevive = 1.0f;
	#endregion

	#region upgrade item
	//for PVP
	public int[] weaponUpgradeAttValues;
	/// <summary>
	/// Upgrade value tables have no defaults; their lengths come entirely from the asset.
	/// </summary>
	public int[] armorUpgradeAttValues;
	//for Dragon revive
	public int[] dragonWeaponUpgradeAttValues;
	public int[] dragonArmorUpgradeAttValues;

	public float _upgradeAllHcCostPercent = 0.8f;

	public int hpPotionRecommendLine;
	public int ragePotionRecommendLine;
	public string hpRecommendStoreId;
	public string rageRecommendStoreId;
	#endregion

	#region ItemSale
	/// <summary>
	/// Each currency has its own sale switch, start and end time strings and a percent of 0.8 by
	/// default; the time strings are null until set.
	/// </summary>
	public bool _upgradeItemOnSale_Sc = false;
    public string _upgradeItemOnSaleStartTime_Sc;
    public string _upgradeItemOnSaleEndTime_Sc;
	public float _upgradeItemSalePercent_Sc = 0.8f;

	public bool _upgradeItemOnSale_Hc = false;
    public string _upgradeItemOnSaleStartTime_Hc;
    public string _upgradeItemOnSaleEndTime_Hc;
	public float _upgradeItemSalePercent_Hc = 0.8f;
	#endregion

	#region icloudSave
	//下一次自动save，在MenuScreen设置，调用AutoCloudSave
	public bool _iCloudAutoSaveWhenGameSave = false;
	public bool _iCloudLoadLimited = true;
	public int _iCloudLoadCDTimeSeconds = 32400;//9小时
	#endregion

	#region pvp scoring
	public float pvpScoreScale1 = 1.5f;
	public float pvpScoreScale2 = 3f;
	/// <summary>
	/// The clamp matches the 500 maximums below by default.
	/// </summary>
	public float pvpScoreClamp = 500f;	

	public float pvpScoreThrshMin = 100f;	//greater or equal to
	public float pvpScoreThrshMaxWin = 500f;	//less or equal to
	public float pvpScoreThrshMaxLose = 500f;
	#endregion

	#region pvp
	/// <summary>
	/// Practice bonuses rank win 15, draw 10, lose 5.
	/// </summary>
	public int pvpPracticeScBonusWin = 15;
	public int pvpPracticeScBonusLose = 5;
	public int pvpPracticeScBonusDraw = 10;
	#endregion

	#region purchase option constraints
	/// <summary>
	/// Defaults match MAX_HP_POTION_COUNT above, at 10.
	/// </summary>
	public int hpPotionCountMax = 10;
	public int ragePotionCountMax = 10;
	#endregion
	public int pvpLvlMin = 15;
}
