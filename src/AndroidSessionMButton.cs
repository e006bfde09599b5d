/*
 * Reports player progress as achievement actions through SessionMFacade and keeps a badge showing
 * how many achievements are unclaimed. Awake registers the instance, initializes the facade and
 * loads a stored baseline for each repeatable achievement. UpdateAchievements first logs threshold
 * achievements, then the repeatable ones (those whose kill or play count has grown by a quota
 * since the stored baseline), then re-logs finished-mission achievements, and then shows the
 * achievement UI. Update refreshes the badge about once per second while the object is active.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.Plugins.AAds;

public class AndroidSessionMButton : MonoBehaviour 
{
	private const float UNCLAIMED_TIME = 1f;
	private static bool _setCounters = true;
	private UIButton _ASessionMBtn;
	private UIButton _badge;
	private SpriteText _label;	
	private int _savePlayerPrefs;
	private bool _hasTriggeredAchievements;
	/// <summary>
	/// Each entry is also a PlayerPrefs key. It holds the counter value at the moment that
	/// achievement was last awarded. CheckForUnclaimedAchievements also uses this list to leave
	/// these keys out.
	/// </summary>
	private static string[] _repeatableAchievements = new string[]{	"EWARRIORS2_ACHIEVE_ZOMBIE_HUNTER",
																	"EWARRIORS2_ACHIEVE_ZOMBIE_BANE",
																	"EWARRIORS2_ACHIEVE_BONE_BREAKER",
																	"EWARRIORS2_ACHIEVE_SKULL_SMASHER",
																	"EWARRIORS2_ACHIEVE_DEMON_SLAYER",
																	"EWARRIORS2_ACHIEVE_EWW_SPIDERS",
																	"EWARRIORS2_ACHIEVE_GOATS",
																	"EWARRIORS2_ACHIEVE_GUARDENING",
																	"EWARRIORS2_ACHIEVE_BULL_FIGHTER",
																	"EWARRIORS2_ACHIEVE_SHADOW_HUNTER",
																	"EWARRIORS2_ACHIEVE_DRAGONKILL_GREEN",
																	"EWARRIORS2_ACHIEVE_DRAGONKILL_BLUE",
																	"EWARRIORS2_ACHIEVE_DRAGONKILL_RED",
																	"EWARRIORS2_ACHIEVE_DRAGONKILL_WHITE",
																	"EWARRIORS2_ACHIEVE_DRAGONKILL_BLACK",
																	"EWARRIORS2_ACHIEVE_SOCIAL_BUTTERFLY"};
	/// <summary>
	/// Holds the baselines loaded in Awake. A repeatable achievement whose key is missing from this
	/// map is never awarded.
	/// </summary>
	private Dictionary<string, int> _repeatableAchievementsCount = new Dictionary<string, int>();
	/// <summary>
	/// Starts at 0, so the first active Update refreshes the badge straight away.
	/// </summary>
	private float _unclaimedTimer;

	private static AndroidSessionMButton _instance = null;
	public static AndroidSessionMButton Instance
	{
		get
		{
			// Unity objects compare as null once destroyed, so a destroyed cached instance is
			// replaced by a scene search.
			if( _instance == null || !_instance.gameObject )
			{
				_instance = Object.FindObjectOfType( typeof( AndroidSessionMButton ) ) as AndroidSessionMButton;
			}
			
			return _instance;
		}
	}
	
	private void Awake()
	{
		// Each Awake overwrites the cached instance, so the last instance to wake wins.
		_instance = this;
		if (!SessionMFacade.Initialized)
		{
			SessionMFacade.Init();
		}
		for (int i = 0; i < _repeatableAchievements.Length; i++)
		{
			if (_repeatableAchievements[i] != string.Empty)
			{
				// A key with no stored value defaults to 0, so the first award needs the full
				// quota counted from zero.
				_repeatableAchievementsCount[_repeatableAchievements[i]] = PlayerPrefs.GetInt (_repeatableAchievements[i], 0);
			}
		}
	}

	private void Start ()
	{
		_ASessionMBtn = GetComponent<UIButton>();
		_ASessionMBtn.scriptWithMethodToInvoke = this;
		_ASessionMBtn.methodToInvoke = "SessionMButtonTapped";
		// The button stays hidden after wiring, and Update does not run until the object is
		// reactivated.
		gameObject.SetActive (false);
		// Expects this hierarchy: button, then the badge as child 0, then the label as the badge's
		// child 0. The label is looked up only if the badge has a UIButton.
		Transform child0 = transform.GetChild(0);
		if ((bool) child0 && (bool) child0.gameObject)
		{
			_badge = child0.gameObject.GetComponent<UIButton>();
			if ((bool) _badge)
			{
				_badge.gameObject.SetActive (false);
				Transform child00 = child0.GetChild(0);
				if ((bool) child00 && (bool) child00.gameObject)
				{
					_label = child00.gameObject.GetComponent<SpriteText>();
				}
			}
		}
		UpdateBadgeText();
	}
	
	/// <summary>
	/// Runs only under the VALMELOR network with a signed-in PlayGameServices user and a live
	/// MissionManager. It logs the achievement of every finished mission on each call, but skips
	/// empty or "0" IDs and repeatable keys, because those are metered by counters.
	/// </summary>
	public void CheckForUnclaimedAchievements()
	{
		if (VALMELORNetworkManager.UsingVALMELOR
			&& Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn
			&& MissionManager.Instance)
		{
			foreach (MissionDataBase mdb in MissionManager.Instance.Databases)
			{
				foreach (MissionData mzrd in mdb.Database.Values)
				{
					if (GameManager.Instance.PlayerProfile.MissionIsFinished(mzrd.Id)
						&& !string.IsNullOrEmpty(mzrd.AchievementId) && mzrd.AchievementId != "0")
					{
						bool isSingle = true;
						// The key is uppercased so it matches the uppercase repeatable keys.
						string achievementKey = mzrd.AchievementId.ToUpper();
						for (int i = 0; i < _repeatableAchievements.Length; i++)
						{
							if (_repeatableAchievements[i] == achievementKey)
							{
								isSingle = false;
								break;
							}
						}
						if (isSingle)
						{
							SessionMFacade.LogAction(achievementKey);
						}
						else
						{
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs the checks in this order: level, currency and upgrade thresholds, then counter-based
	/// repeatables, then mission achievements, and last the achievement display.
	/// </summary>
	public void UpdateAchievements()
	{
		uint sessionMAction = 0;
		
		sessionMAction = TriggerAchievemnt(sessionMAction);
		sessionMAction = TriggerRepeatableAchievement(sessionMAction);
		
		CheckForUnclaimedAchievements ();
		
		if (SessionMFacade.Initialized && SessionMFacade.Supported)
		{
			SessionMFacade.ShowAchievement();
		}
	}
	
	/// <summary>
	/// Each condition that holds logs its action on every call and sets its own bit. For example,
	/// level 30 with 12000 soft currency sets bits 0, 1 and 3, which makes 11. Level checks stack,
	/// so level 50 logs all three. Currency uses strict greater-than.
	/// </summary>
	private uint TriggerAchievemnt(uint sessionMAction)
	{
		if (SessionMFacade.Initialized && SessionMFacade.Supported)
		{
			if(GameManager.Instance.PlayerProfile.CurrentLevel >= 10)
			{
				// (n & 31) keeps the shift count within 0..31 for a 32-bit value. Here n is a
				// literal from 0 to 28.
				sessionMAction |= (1 << (0 & 31));
				SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_FIGHTER");
			}
			if(GameManager.Instance.PlayerProfile.CurrentLevel >= 25)
			{
				sessionMAction |= (1 << (1 & 31));
				SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_WARRIOR");
			}
			if(GameManager.Instance.PlayerProfile.CurrentLevel >= 50)
			{
				sessionMAction |= (1 << (2 & 31));
				SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_BATTLE_MASTER");
			}
			if (GameManager.Instance.PlayerProfile.CurrentSoftCurrency > 10000)
			{
				sessionMAction |= (1 << (3 & 31));
				SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_POCKET_CHANGE");
			}
			if (GameManager.Instance.PlayerProfile.CurrentSoftCurrency > 25000)
			{
				sessionMAction |= (1 << (4 & 31));
				SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_GREEDY");
			}
			if (GameManager.Instance.PlayerProfile.UpgradeWeaponTimes >= 100)
			{
				sessionMAction |= (1 << (5 & 31));
				SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_BLACKSMITH");
			}
			if (GameManager.Instance.PlayerProfile.UpgradeSkillTimes >= 36)
			{
				sessionMAction |= (1 << (6 & 31));
				SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_SKILLED");
			}
			if (GameManager.Instance.PlayerProfile.MaxCombo >= 200)
			{
				sessionMAction |= (1 << (7 & 31));
				SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_COMBOTASTIC");
			}
			TakeCareOfAchievements( sessionMAction );
		}
		return sessionMAction;
	}
	
	/// <summary>
	/// Scans every finished mission, but only five achievement IDs are logged here, on bits 8 to
	/// 12. Other IDs are ignored.
	/// </summary>
	private uint TakeCareOfAchievements( uint sessionMAction )
	{
		string achievement = string.Empty;
		if (MissionManager.Instance != null)
		{
			foreach (MissionDataBase mdb in MissionManager.Instance.Databases)
			{
				foreach (MissionData mzrd in mdb.Database.Values)
				{
					if (GameManager.Instance.PlayerProfile.MissionIsFinished(mzrd.Id)
						&& !string.IsNullOrEmpty(mzrd.AchievementId) && mzrd.AchievementId != "0")
					{
						achievement = mzrd.AchievementId.ToUpper();
						if (achievement == "EWARRIORS2_ACHIEVE_MOP_THE_FLOOR")
						{
							sessionMAction |= (1 << (8 & 31));
							SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_MOP_THE_FLOOR");
						}
						else if (achievement == "EWARRIORS2_ACHIEVE_TOP_OF_THE_SPIRE")
						{
							sessionMAction |= (1 << (9 & 31));
							SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_TOP_OF_THE_SPIRE");
						}
						else if (achievement == "EWARRIORS2_ACHIEVE_ICEBREAKER")
						{
							sessionMAction |= (1 << (10 & 31));
							SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_ICEBREAKER");
						}
						else if (achievement == "EWARRIORS2_ACHIEVE_KING_OF_SPIDERS")
						{
							sessionMAction |= (1 << (11 & 31));
							SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_KING_OF_SPIDERS");
						}
						else if (achievement == "EWARRIORS2_ACHIEVE_OUT_OF_THE_FIRE")
						{
							sessionMAction |= (1 << (12 & 31));
							SessionMFacade.LogAction("EWARRIORS2_ACHIEVE_OUT_OF_THE_FIRE");
						}
					}
				}
			}
		}
		
		return sessionMAction;
	}
	
	/// <summary>
	/// Awards when the kills since the stored baseline reach the quota, then stores the current
	/// total as the new baseline. For example, baseline 200, kills 310 and quota 100 give a
	/// difference of 110, so the achievement is logged and the baseline becomes 310. The next award
	/// then needs 410. Returns false if the enemy or achievement key is absent.
	/// </summary>
	private bool LogActionRepeatableEnemyKill(Dictionary<string, int> enemy, string enemyKey, string achievementKey, int quota, int index)
	{
		if (enemy.ContainsKey(enemyKey)
			&& _repeatableAchievementsCount.ContainsKey(achievementKey))
		{
			int val = enemy[enemyKey] - _repeatableAchievementsCount[achievementKey];
			if (val >= quota)
			{
				PlayerPrefs.SetInt (achievementKey, enemy[enemyKey]);
				// The value is re-read from PlayerPrefs so the cache matches exactly what was
				// stored.
				_repeatableAchievementsCount[achievementKey] = PlayerPrefs.GetInt (achievementKey, 0);
				// Marks that PlayerPrefs changed. Any nonzero bit triggers the single save at the
				// end of TriggerRepeatableAchievement.
				_savePlayerPrefs |= (1 << (index & 31));
				SessionMFacade.LogAction(achievementKey);
				return true;
			}
		}
		else
		{
		}
		return false;
	}
	
	/// <summary>
	/// Sets bits 13 to 28 for the awards logged on this call. The two zombie achievements, and the
	/// two skeleton ones, keep separate baselines, so their quotas are counted independently. Each
	/// dragon has a quota of 1, so every new kill since the last award logs again.
	/// </summary>
	private uint TriggerRepeatableAchievement (uint sessionMAction)
	{
		if (SessionMFacade.Initialized && SessionMFacade.Supported)
		{
			Dictionary<string, int> enemy = GameManager.Instance.PlayerProfile.KillEnemy;
			
			//Zombies
			if (LogActionRepeatableEnemyKill(enemy, "IDS_MONSTER_CLASS_ZOMBIE", "EWARRIORS2_ACHIEVE_ZOMBIE_HUNTER", 100, 0))
			{
				sessionMAction |= (1 << (13 & 31));
			}
			if (LogActionRepeatableEnemyKill(enemy, "IDS_MONSTER_CLASS_ZOMBIE", "EWARRIORS2_ACHIEVE_ZOMBIE_BANE", 1500, 1))
			{
				sessionMAction |= (1 << (14 & 31));
			}
			//Skeletons
			if (LogActionRepeatableEnemyKill(enemy, "IDS_MONSTER_CLASS_SKELETON", "EWARRIORS2_ACHIEVE_BONE_BREAKER", 500, 2))
			{
				sessionMAction |= (1 << (15 & 31));
			}
			if (LogActionRepeatableEnemyKill(enemy, "IDS_MONSTER_CLASS_SKELETON", "EWARRIORS2_ACHIEVE_SKULL_SMASHER", 1500, 3))
			{
				sessionMAction |= (1 << (16 & 31));
			}
			//Demons
			if (LogActionRepeatableEnemyKill(enemy, "IDS_MONSTER_CLASS_DEMON_WARRIOR", "EWARRIORS2_ACHIEVE_DEMON_SLAYER", 50, 4))
			{
				sessionMAction |= (1 << (17 & 31));
			}
			//Spiders
			if (LogActionRepeatableEnemyKill(enemy, "IDS_MONSTER_CLASS_SPIDER", "EWARRIORS2_ACHIEVE_EWW_SPIDERS", 1500, 5))
			{
				sessionMAction |= (1 << (18 & 31));
			}
			//Goats
			if (LogActionRepeatableEnemyKill(enemy, "IDS_MONSTER_CLASS_GOAT", "EWARRIORS2_ACHIEVE_GOATS", 1500, 6))
			{
				sessionMAction |= (1 << (19 & 31));
			}
			//Guards
			if (LogActionRepeatableEnemyKill(enemy, "IDS_MONSTER_CLASS_GUARD", "EWARRIORS2_ACHIEVE_GUARDENING", 50, 7))
			{
				sessionMAction |= (1 << (20 & 31));
			}
			//Bulls
			if (LogActionRepeatableEnemyKill(enemy, "IDS_MONSTER_CLASS_MINOTAUR", "EWARRIORS2_ACHIEVE_BULL_FIGHTER", 50, 8))
			{
				sessionMAction |= (1 << (21 & 31));
			}
			//Shadows
			if (LogActionRepeatableEnemyKill(enemy, "IDS_MONSTER_CLASS_SHADOW_WARRIOR", "EWARRIORS2_ACHIEVE_SHADOW_HUNTER", 50, 9))
			{
				sessionMAction |= (1 << (22 & 31));
			}
			//Dragons
			if (LogActionRepeatableEnemyKill(enemy, "IDS_NAME_BOSS_D4_DRAGON_LV1", "EWARRIORS2_ACHIEVE_DRAGONKILL_GREEN", 1, 10))
			{
				sessionMAction |= (1 << (23 & 31));
			}
			if (LogActionRepeatableEnemyKill(enemy, "IDS_NAME_BOSS_D4_DRAGON_LV2", "EWARRIORS2_ACHIEVE_DRAGONKILL_BLUE", 1, 11))
			{
				sessionMAction |= (1 << (24 & 31));
			}
			if (LogActionRepeatableEnemyKill(enemy, "IDS_NAME_BOSS_D4_DRAGON_LV3", "EWARRIORS2_ACHIEVE_DRAGONKILL_RED", 1, 12))
			{
				sessionMAction |= (1 << (25 & 31));
			}
			if (LogActionRepeatableEnemyKill(enemy, "IDS_NAME_BOSS_D4_DRAGON_LV4", "EWARRIORS2_ACHIEVE_DRAGONKILL_WHITE", 1, 13))
			{
				sessionMAction |= (1 << (26 & 31));
			}
			if (LogActionRepeatableEnemyKill(enemy, "IDS_NAME_BOSS_D4_DRAGON_LV5", "EWARRIORS2_ACHIEVE_DRAGONKILL_BLACK", 1, 14))
			{
				sessionMAction |= (1 << (27 & 31));
			}
			
			// Uses the same baseline scheme on the multiplayer play count, with a quota of 10
			// plays.
			string key = "EWARRIORS2_ACHIEVE_SOCIAL_BUTTERFLY";
			if (_repeatableAchievementsCount.ContainsKey(key))
			{
				int val = GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes - _repeatableAchievementsCount[key];
				Debug.Log ("XYZ - social butterfly: " + GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes
				           + " playerpref count: " + _repeatableAchievementsCount[key] + " diff: " + val);
				if (val >= 10)
				{
					PlayerPrefs.SetInt (key, GameManager.Instance.PlayerProfile.PlayMultiPlayerTimes);
					_repeatableAchievementsCount[key] = PlayerPrefs.GetInt (key, 0);
					SessionMFacade.LogAction(key);
					_savePlayerPrefs |= (1 << (15 & 31));
					sessionMAction |= (1 << (28 & 31));
				}
			}
			
			// Writes PlayerPrefs once after all checks instead of once per award.
			if (_savePlayerPrefs != 0)
			{
				PlayerPrefs.Save();
			}
		}
		return sessionMAction;
	}
	
	/// <summary>
	/// Adding 1 instead of resetting keeps a steady cadence. After a long frame, for example timer
	/// 0.2 and deltaTime 2.5 giving -2.3 then -1.3, it refreshes once per frame until it catches
	/// up.
	/// </summary>
	private void Update()
	{
		_unclaimedTimer -= Time.deltaTime;
		if (_unclaimedTimer < 0.0f)
		{
			UpdateBadgeText();
			_unclaimedTimer += 1.0f;
		}
	}
	
	/// <summary>
	/// Hides the badge when there is no user info or the count is 0 or less. Otherwise it shows the
	/// badge and writes the count. Counts above 999 leave the previous label text in place.
	/// </summary>
	public void UpdateBadgeText()
	{
		if (SessionMFacade.Supported && SessionMFacade.Initialized)
		{
			if (SessionMFacade.GetUserInfo() == null || SessionMFacade.GetUserInfo().UnclaimedAchievementCount <= 0)
			{
				if (_badge && _badge.gameObject && _badge.gameObject.activeSelf)
				{
					_badge.gameObject.SetActive (false);
				}
			}
			else
			{
				if (_badge && _badge.gameObject && !_badge.gameObject.activeSelf)
				{
					_badge.gameObject.SetActive (true);
				}
				if (_label)
				{
					int num = SessionMFacade.GetUserInfo().UnclaimedAchievementCount;
					
					if (num <= 999)
					{
						_label.Text = num.ToString();
					}
				}
			}
		}
		else
		{
			Debug.Log ("SessionM, sessionMButton == null");
		}
	}
	
	/// <summary>
	/// Opens the portal only when the facade reports support. It does not check Initialized.
	/// </summary>
	private void SessionMButtonTapped()
	{
		if (SessionMFacade.Supported)
		{
			SessionMFacade.LaunchPortal();
		}
	}
	
	void OnDestroy()
	{
	}
}
