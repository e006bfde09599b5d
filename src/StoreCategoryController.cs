/*
 * Builds a grid of category filter buttons inside a panel and links them for pad navigation
 * through the shared HandControl. A separate button shows or hides the panel. CreateFilters must
 * run before the panel is used: it spawns one prefab per category, stores the category on each
 * button, then hides the panel. A tap on a filter reads that stored category and reports its id
 * through _eventFilterSelected.
 */
using UnityEngine;
using System;

public class StoreCategoryController : MonoBehaviour
{
	public UIPanelBase _filterPanel;
	public UIButton _filterButton;				
	public HandControl handCtrl;
	public Action< string > _eventFilterSelected;
	
	private bool _isFilterShowing = false;
	public bool IsFilterShowing{
		get{return _isFilterShowing;}
	}
	
	public Transform _filterBaseAnchor;
	public GameObject _filterPrefab;
	
	
	void Start()
	{
		// Routes taps on the toggle button to OnFilterButtonTapped by method name, so renaming
		// that method breaks the link.
		_filterButton.scriptWithMethodToInvoke = this;
		_filterButton.methodToInvoke = "OnFilterButtonTapped";
	}
	
	public void CreateFilters(StoreCategoryData[] categoryDateList)
	{
		int listCount = categoryDateList.Length;
		handCtrl._allBtns = new ButtonLink[listCount];
		for(int i = 0 ; i < listCount ; i++)
		{
			GameObject obj = Instantiate(_filterPrefab) as GameObject;
			StoreFilterHandler filterHandler = obj.GetComponent< StoreFilterHandler >();
			filterHandler.SetInfo(categoryDateList[i]);
			
			ButtonLink btnLink = obj.GetComponent< ButtonLink >();
			handCtrl._allBtns[i] = btnLink;
            
			float h = filterHandler._filterButton.height;
            float w = filterHandler._filterButton.width;
			obj.transform.parent = _filterBaseAnchor;
            
            // Six buttons per column: index 7 gives column 1, row 1, so x = w and y = -h.
            int pos = i / 6;
            int pos2 = i % 6;
			obj.transform.localPosition = new Vector3(0 + (pos * w) , (-h) * pos2 , -1);
			
			filterHandler._filterButton.AddInputDelegate(OnFilterButtonInput);
			
			filterHandler._filterButton.Data = categoryDateList[i];
		}
		
		handCtrl.DefaultBtn = handCtrl._allBtns[0];
		handCtrl.SetBtnLinksOwner();
		
		// Up/down links follow list order, not the grid, so the last button of one column moves
		// down to the top of the next. Indexing [1] and [Length-2] needs at least two categories.
		handCtrl._allBtns[0]._down = handCtrl._allBtns[1];
		handCtrl._allBtns[handCtrl._allBtns.Length -1]._up = handCtrl._allBtns[handCtrl._allBtns.Length -2];
		for(int r = 1 ; r < handCtrl._allBtns.Length -1 ; r++)
		{
			handCtrl._allBtns[r]._up = handCtrl._allBtns[r-1];
			handCtrl._allBtns[r]._down = handCtrl._allBtns[r+1];
		}
		
		HideFilter();
	}
	
	public void OnFilterButtonInput (ref POINTER_INFO ptr)
	{
		if (PluginManager.Instance.IsTapJoyOpen())
			return;
		
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Instance.PlaySoundEffect("ui_button_normal03");
			HideFilter();
			
			string categoryId = ((StoreCategoryData)ptr.targetObj.Data).CategoryId;
			_eventFilterSelected(categoryId);
			
			PluginManager.Instance.trackStoreFilter(categoryId);
		}
	}
	
	public void OnFilterButtonTapped()
	{
		if (PluginManager.Instance.IsTapJoyOpen())
			return;
		if (TutorialManager.Instance.IsTutorialUI)
			return;
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal03");
		if(_isFilterShowing)
		{			
			HideFilter();
		}
		else
		{
		 	ShowFilter();
		}
	}
	
	public void HideFilter()
	{
		_isFilterShowing = false;
		// Hands pad control back to the store's own HandControl only if this filter list currently
		// owns it.
		if(IGMPadCtrlManager.Instance.CurPadCtrl == handCtrl)
			IGMPadCtrlManager.Instance.CurPadCtrl = StoreUIController.Instance.handCtrl;
		_filterPanel.Dismiss();
	}
	public void ShowFilter()
	{
		_isFilterShowing = true;
		_filterPanel.BringIn();
	}
	
	void OnDestroy()
	{
		_eventFilterSelected = null;
	}
}
