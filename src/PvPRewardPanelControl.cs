/*
 * Shows a popup of PvP tournament rewards. It is filled through the setters and then opened with
 * show, which raises a home-screen flag, hands pad input to this panel and brings it in. The OK
 * button or Escape calls hide, which returns pad input to the PvP screen and dismisses the panel.
 * The flag is cleared one frame after hide.
 */
using UnityEngine;

public class PvPRewardPanelControl : MonoBehaviour 
{
	public SpriteText _hc;
	
	public SpriteText _sc;
	
	public SpriteBase _hcIcon;
	
	public SpriteBase _scIcon;
	
	public UIButton _okButton;
	
	public Transform _icon;
	
	public UIPanel _panel;
	
	public SpriteText _des;
	
	public SpriteText _freeTime;
	
	public SpriteBase _mboxIcon;
	
	public HandControl handCtrl;
	
	private static PvPRewardPanelControl _instance = null;
	public static PvPRewardPanelControl Instance
	{
		get{
			return _instance;
		}
	}
	
	void Awake ()
	{
		_instance = this;
		// OK is wired by method name, so hide must keep that name.
		_okButton.scriptWithMethodToInvoke	= this;
		_okButton.methodToInvoke			= "hide";
	}
	
	
	void Start ()
	{
	}
	
	private bool waitAFrame = false;
	
	void Update ()
	{
		// Clearing the flag a frame after hide means code that reads it later in the same frame
		// still sees the popup as open.
		if(waitAFrame)
		{
			HomeUIController.Instance.isShowingTournamentReward = false;
			waitAFrame = false;
		}
		
		if (Input.GetKeyUp(KeyCode.Escape) && HomeUIController.Instance && HomeUIController.Instance.isShowingTournamentReward)
		{
			hide();
		}
	}
	
	public void show ()
	{
		HomeUIController.Instance.isShowingTournamentReward = true;
		IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
		_panel.BringIn();
	}
	
	public void hide ()
	{
		waitAFrame = true;
		IGMPadCtrlManager.Instance.CurPadCtrl = PvPUIController.Instance.handCtrl;
		_panel.Dismiss();
	}
	
	public void setRank (int rank) 
	{
		if(_des != null)
		{	
			_des.Text = string.Empty;
		}
	}
	
	/// <summary>
	/// Zero hides the amount and its icon; any other value, negative included, is shown with the
	/// icon.
	/// </summary>
	public void setHC(int hc)
	{
		if (hc == 0)
		{
			_hc.Text = string.Empty;
			_hcIcon.Hide(true);
		}
		else 
		{
			_hcIcon.Hide(false);
			_hc.Text = string.Empty + hc;
		}
	}
	
	public void setSC(int sc)
	{
		if(sc == 0)
		{
			_scIcon.Hide(true);
			_sc.Text = string.Empty;
		}
		else
		{
			_scIcon.Hide(false);
			_sc.Text = string.Empty + sc;
		}
	}
	
	public void setIcon(string id)
	{
		// The previous icon is found by its child name "icon" and destroyed. The new one takes
		// that same name so the next call can find it, and an empty id leaves the slot empty.
		Transform child = _icon.FindChild("icon");
		if( child != null)
		{	
			Destroy(child.gameObject);
		}
		
		if(id != string.Empty)
		{
			ItemData data = GameManager.Instance.ItemDatabase[id]; 
			GameObject item = Instantiate(data.PicPrefab) as GameObject;
			item.name = "icon";
			
			item.transform.parent = _icon;
			item.transform.localPosition = Vector3.zero;
		}
	}
	
	public void setFreeTime(int time)
	{
		// Zero or negative times blank the line and hide its icon.
		if(time <= 0)
		{
			_freeTime.Text = string.Empty;
			_mboxIcon.Hide(true);
		}
		else
		{
			_freeTime.Text = string.Format(LanguageTextManager.GetString("IDS_PVP_RANK_MBOX_FREE_POPUP"), time);
			_mboxIcon.Hide(false);
		}
	}
}
