/*
 * Fills one row of the PvP rank-reward table. setRewardData looks up the reward tier by index and
 * fetches two store packs keyed by the tier's low and high rank. It then calls setup, which writes
 * the rank range, the _hc and _sc amounts and the free-time line with their icons.
 */
using UnityEngine;

public class PvPRankRewardItem : MonoBehaviour 
{
	public SpriteText _rank;
	
	public SpriteText _hc;
	
	public SpriteText _sc;
	
	public SpriteText _freeTime;
	
	public SpriteBase _hcIcon;
	
	public SpriteBase _scIcon;
	
	public SpriteBase _mboxIcon;
	
	PvPRewardData _data;
	
	StoreData _lowStoreData;
	
	StoreData _hightStoreData;
	
	void Start ()
	{
	}
	
	void Update ()
	{
	}
	
	public void setRewardData(int index)
	{
		_data = PvPManager.Instance.getPvPRewardData(index);
		
		_lowStoreData = StoreDataManager.Instance.GetStoreData("rank_pack_hc_sc_" + _data._rankLow);
			
		_hightStoreData = StoreDataManager.Instance.GetStoreData("rank_pack_hc_sc_" + _data._rankHight);
		
		setup();
	}
	
	void setup()
	{
		// If either pack is missing, nothing below runs, so the row keeps whatever text and icon
		// state it already had.
		if(_lowStoreData == null || _hightStoreData == null)
		{
			return;
		}
		
		_hcIcon.Hide(false);
		_scIcon.Hide(false);
		
		if(_data._rankLow == _data._rankHight)
		{
			_rank.Text = "# " + _data._rankLow;
		}
		else 
		{
			_rank.Text = "# " + _data._rankLow + " - " + _data._rankHight;
		}
		
		
		// Equal amounts show as one number, or as nothing with the icon hidden when both are zero.
		// Differing amounts show as a range, for example low 10 and high 50 gives "10 - 50".
		if(_lowStoreData.IapCost._hcCount == _hightStoreData.IapCost._hcCount)
		{
			
			if (_lowStoreData.IapCost._hcCount == 0)
			{
				_hc.Text = string.Empty;
				_hcIcon.Hide(true);
			}
			else 
			{
				_hc.Text = _lowStoreData.IapCost._hcCount.ToString();
			}
		}
		else 
		{
			_hc.Text = _lowStoreData.IapCost._hcCount + " - " + _hightStoreData.IapCost._hcCount;
		}
		
		if(_lowStoreData.IapCost._scCount == _hightStoreData.IapCost._scCount)
		{
			if (_lowStoreData.IapCost._scCount == 0)
			{
				_sc.Text = string.Empty;
				_scIcon.Hide(true);
			}
			else 
			{
				_sc.Text = _lowStoreData.IapCost._scCount.ToString();
			}
			
		}
		else 
		{
			_sc.Text = _lowStoreData.IapCost._scCount + " - " + _hightStoreData.IapCost._scCount;
		}
		
		// A zero _freeMboxTime blanks the line and hides its icon; any other value is formatted
		// into the localized string and the icon is shown.
		if(_data._freeMboxTime == 0)
		{
			_freeTime.Text = string.Empty;
			_mboxIcon.Hide(true);
		}
		else 
		{
			_freeTime.Text = string.Format(LanguageTextManager.GetString("IDS_PVP_RANK_MBOX_FREE"), _data._freeMboxTime);
			_mboxIcon.Hide(false);
		}
	}
}
