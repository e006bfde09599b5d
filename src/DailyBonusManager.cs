/*
 * Grants the daily login reward. checkDailyBonus reads the last bonus time and combo from the
 * player profile and decides whether a new day has been reached. It then writes both values back,
 * applies the matching DailyBonusData reward, saves, and asks DailyBonusUIControler to show the
 * calendar. The time it stores is today's boss rush refresh point rather than the current time, so
 * days roll over at that configured hour. A combo of -1 marks a player who has never claimed.
 */
using UnityEngine;
using System;

public class DailyBonusManager : MonoBehaviour
{
    public DailyBonusDataList _dataBase;

    /// <summary>
    /// Copies of the profile values, reloaded at the start of each check.
    /// </summary>
    private DateTime _lastDailyBonusTime;
    private int _dailyBonusCombo = -1;

    private static DailyBonusManager _instance = null;
    public static DailyBonusManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DailyBonusManager)) as DailyBonusManager;
            }
            return _instance;
        }
    }
	
	public DailyBonusDataList DataList {
		get {
			return _dataBase;
		}
	}
	
	public int DailyBonusCombo {
		get {return _dailyBonusCombo;}
	}
	
    void Awake()
    {
        _instance = this;
    }
	
	public void CheckDailyBonus ()
	{
		DateTime now = DateTime.Now;
		checkDailyBonus(now);
	}

    // return true if got new bonus
    bool checkDailyBonus(DateTime now)
    {
        if (GameManager.Instance == null)
        {
            return false;
        }
        _lastDailyBonusTime = GameManager.Instance.PlayerProfile.LastDailyBonusTime;
        _dailyBonusCombo = GameManager.Instance.PlayerProfile.DailyBonusCombo;

        // Today's refresh point from local time, because getRefreashTime() without arguments does
        // not use server time; this is the claim time that gets stored.
        DateTime serverTime = BossRushManager.Instance.getRefreashTime();

        // new player
        if (_dailyBonusCombo == -1)
        {
            // First claim: the combo becomes 1 and the day-one reward is granted only if the UI
            // controller exists. The profile records the claim and true is returned either way.
            _lastDailyBonusTime = serverTime;
            GameManager.Instance.PlayerProfile.LastDailyBonusTime = serverTime;
            GameManager.Instance.PlayerProfile.DailyBonusCombo = 1;
            _dailyBonusCombo = 1;

            if (DailyBonusUIControler.Instance != null)
            {
                DailyBonusData data = Instance._dataBase.Items[_dailyBonusCombo - 1];
                ApplyReward(data);
                GameManager.Instance.Save();
                DailyBonusUIControler.Instance.ShowDailyBonus(_dailyBonusCombo);
            }

            return true;
        }

        // check combo cancel by didn't okay to claim yesterday's reward
        TimeSpan delta = now - _lastDailyBonusTime;
        // Two or more days since the stored refresh point drops the combo to 0, and the next block
        // then raises it to 1. Example: stored Monday 05:00, now Wednesday 06:00 gives a delta of
        // 2 days 1 hour, so the combo goes to 0 and then to 1.
        if (delta >= TimeSpan.FromDays(2))
        {
            GameManager.Instance.PlayerProfile.DailyBonusCombo = 0;
            _dailyBonusCombo = 0;
        }

        // At least one full day since the stored refresh point counts as a new claim day. Tuesday
        // 04:00 after a Monday 05:00 claim is under a day and grants nothing.
        if (delta >= TimeSpan.FromDays(1))
        {
            _dailyBonusCombo++;
            GameManager.Instance.PlayerProfile.DailyBonusCombo = _dailyBonusCombo;

            _lastDailyBonusTime = serverTime;
            GameManager.Instance.PlayerProfile.LastDailyBonusTime = serverTime;

            // The reward is skipped (while the profile is still updated) when there is no UI or
            // the table is empty. The combo is clamped: at or beyond the table length the last
            // entry repeats, 1 to n-1 maps to index combo-1, and 0 falls back to the first entry.
            // With 7 entries, a combo of 9 gives entry 6.
            if (DailyBonusUIControler.Instance != null && Instance._dataBase.Items.Length > 0)
            {
                DailyBonusData data = null;
                if (_dailyBonusCombo >= Instance._dataBase.Items.Length)
                {
                    data = Instance._dataBase.Items[Instance._dataBase.Items.Length - 1];
                }
                else if (_dailyBonusCombo > 0)
                {
                    data = Instance._dataBase.Items[_dailyBonusCombo - 1];
                }
                else
                {
                    data = Instance._dataBase.Items[0];
                }

                ApplyReward(data);
                GameManager.Instance.Save();
                DailyBonusUIControler.Instance.ShowDailyBonus(_dailyBonusCombo);
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// GOLD adds to the profile and tracks the gain. HC is skipped entirely when GameManager
    /// reports the wallet would be full; otherwise it is credited through GWalletHelper. ITEM looks
    /// the id up in the item database and adds the amount as an inventory count, ignoring unknown
    /// ids. Other types do nothing.
    /// </summary>
    void ApplyReward(DailyBonusData data)
    {
        if (data == null)
        {
            return;
        }

        if (data._type == DailyBonusRewardType.GOLD)
        {
            GameManager.Instance.PlayerProfile.AddSoftCurrency(data._amount);
			PluginManager.Instance.trackGainSc("Daily_Bonus", data._amount);
        }
        else if (data._type == DailyBonusRewardType.HC)
        {
            if (GameManager.Instance.checkIsHCWillFull(data._amount))
            {
                return;
            }
			
            GWalletHelper.AddCurrency(data._amount, "CREDIT_IN_GAME_AWARD", "Daily Bonus");
			PluginManager.Instance.trackGainHc("HC_GAME", data._amount);
        }
        else if (data._type == DailyBonusRewardType.ITEM)
        {
            ItemData item = GameManager.Instance.ItemDatabase[data._itemId];
            if (item != null)
            {
                GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(item, data._amount);
            }
        }
    }
}
