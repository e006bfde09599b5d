/*
 * Drives the quest panel, which is a paged scroll list of mission cards. sortMission builds the
 * ordered list: daily missions first, then each database's current mission if finished but
 * unclaimed, then unfinished, then claimed. Rows are filled lazily through the list's fill and
 * free callbacks, which index into that ordered list. OpenMissionPanel re-sorts and raises
 * _isRepaint, so Update refills every card once. CloseMissionPanel returns home and clears new
 * flags.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MissionUIController : MonoBehaviour
{
	public GameObject _itemPrefab;
	public UIButton _btnBack;
	public SpriteText _countText;
	public SpriteText _titleText;
	public UIPageScrollList _list;
	public UIPanel _panel;
	public HandControl handCtrl;

	
	private static MissionUIController _instance = null;
	private bool _showing = false;
	public bool Showing
	{
		get
		{
			return _showing;
		}
	}
	private List<MissionData> _missionItemList;
	/// <summary>
	/// Awake normally sets the instance, and this scene lookup is only the fallback when Instance
	/// is read before that.
	/// </summary>
	public static MissionUIController Instance
	{
		get {
			if(_instance == null) {
				_instance = FindObjectOfType( typeof(MissionUIController) ) as MissionUIController;
			}
			return _instance;
		}
	}
	
	void Awake() {
		_instance = this;
		
		if (_btnBack != null)
		{
			// Binds the back button to call CloseMissionPanel by name, so renaming that method
			// breaks the button.
			_btnBack.scriptWithMethodToInvoke = this;
			_btnBack.methodToInvoke = "CloseMissionPanel";
		}
	}
	
	void OnDestroy()
	{
		_instance = null;
		// Unhooks the callbacks so a surviving list cannot call into this destroyed controller.
		_list.EventFillData -= new Action<IUIListObject, int>(FillCardData);
		_list.EventFreeData -= new Action<IUIListObject, int>(FreeCardData);
		_list.EventFillData = null;
		_list.EventFreeData = null;
	}

	// Use this for initialization
	void Start ()
	{
		_titleText.Text = LanguageTextManager.GetString("IDS_QUEST");
		_missionItemList = new List<MissionData>();
		// sortMission must run before CreateMissionList because the list is sized from
		// _missionItemList.Count. Later re-sorts reuse that size.
		sortMission();
		CreateMissionList();

	}
	
	void Init()
	{
	}
	
	void sortMission()
	{
		_missionItemList.Clear();
		
		List<MissionData> unFinishedMissionList = new List<MissionData>();
		List<MissionData> finishedMissionList = new List<MissionData>();
		List<MissionData> dailyMissionList = MissionManager.Instance.getDailyMissionList();
		foreach (MissionData data in dailyMissionList)
		{
			_missionItemList.Add(data);
		}

		foreach (MissionDataBase idataBase in MissionManager.Instance.Databases)
		{
			idataBase.setCurrentMission();

			MissionData currentMission = idataBase.getCurrentMission();
			if (GameManager.Instance.PlayerProfile.MissionIsFinished(currentMission.Id))
			{
				if (GameManager.Instance.PlayerProfile.MissionHasGetReward(currentMission.Id))
				{
					finishedMissionList.Add(currentMission); //已经完成的任务
				}
				else
				{
					_missionItemList.Add(currentMission);
				}
			}
			else
			{
				unFinishedMissionList.Add(currentMission); //未完成的任务
			}
		}

		foreach (MissionData data in unFinishedMissionList)
		{
			_missionItemList.Add(data); //未完成的任务
		}
		foreach (MissionData data in finishedMissionList)
		{
			_missionItemList.Add(data); //已经完成的任务
		}
	}

	void CreateMissionList()
	{
		// Rows are filled lazily, so the fill and free callbacks receive a row index into
		// _missionItemList.
		_list.Init(_missionItemList.Count , _itemPrefab);

		_list.EventFillData = new Action<IUIListObject , int>(FillCardData);
		_list.EventFreeData = new Action<IUIListObject , int>(FreeCardData);

		if(_list.slider != null)
		{
			_list.slider.knobColliderSizeFactor = Vector2.zero;
		}
	}

	private void FillCardData(IUIListObject itemObject , int itemIndex)
	{
		ItemMissionCardController cardCtrl = itemObject.gameObject.GetComponent<ItemMissionCardController>();
		if(cardCtrl != null)
		{
			cardCtrl.FillData(_missionItemList[itemIndex]);
		}
	}

	private void FreeCardData(IUIListObject itemObject , int itemIndex)
	{
		ItemMissionCardController cardCtrl = itemObject.gameObject.GetComponent<ItemMissionCardController>();
		if(cardCtrl != null)
		{
			cardCtrl.FreeData();
		}
	}

	public void OpenMissionPanel()
	{

		_showing = true;
		sortMission();
		// Scrolls back to the top and marks the list as at its head. Update waits until
		// IsReachHead turns false before refilling the cards.
		_list.ScrollToItemIndex(0, 0.0f);
		_list.IsReachHead = true;
		_isRepaint = true;
		_isUpdateTimer = true;
		
		HomeStatesBarController.Instance.Show(true);
		SetBtnLinks();
	}
	
	void Update()
	{
		// _isRepaint is cleared before the refill, so cards are refilled only once per opening.
		if(_showing && !_list.IsReachHead && _isRepaint)
		{
			_isRepaint = false;
			UpdateMissionCard(true);
		}
	}

	public MissionData updateCardAfterGetReward(MissionData data)
	{
		for(int i = 0 , count = _missionItemList.Count ; i < count ; i++)
		{
			// Matches by reference, not by value. It swaps in the manager's next mission for that
			// slot and returns it, or returns null when the data is not listed.
			if((object)data == (object)_missionItemList[i])
			{
				_missionItemList[i] = MissionManager.Instance.changeCurrentMissiont(data);
				return _missionItemList[i];
			}
		}
		return null;
	}

	public void CloseMissionPanel()
	{
		HomeUIController.Instance.isShowingQuest = false;

		// Amazon builds also hide the Amazon ad on close.
		if( AJavaTools.Properties.GetBuildType() == "amazon" ) {		
			AAds.Amazon.Hide();
		}
		
		_showing = false;	
		HomeUIController.Instance.GoToHome();
		MissionManager.Instance.SetAllMissionIsNotNew();
		MainMenuController.Instance.CheckQuestTipState();
		HomeStatesBarController.Instance.Show(false);
	}
	
	public void UpdateMissionCard()
	{
		UpdateMissionCard(false);
	}

	public void UpdateMissionCard(bool isFillData)
	{
		// This walks every row and fetches the card component without a null check. The count
		// label is updated either way, for example 3 finished of 10 shows "(3/10)".
		for(int i = 0 ; i < _list.Count ; i++)
		{
			GameObject itemObject = _list.GetItem(i).gameObject;
			ItemMissionCardController cardCtrl = itemObject.GetComponent<ItemMissionCardController>();
			if(isFillData)
			{
				cardCtrl.FillData(_missionItemList[i]);
			}

		}
		int finishedCount = MissionManager.Instance.GetFinishedMissionCount();
		int missionCount = MissionManager.Instance.getMissionCount();
		_countText.Text = "("+ finishedCount.ToString() + "/" + missionCount.ToString() + ")";
	}

	private bool _isRepaint = false;
	/// <summary>
	/// Set back to true by OpenMissionPanel and exposed for other code; this class never reads it.
	/// </summary>
	private bool _isUpdateTimer= true;
	public bool IsUpdateTimer
	{
		get
		{
			return _isUpdateTimer;
		}
		set
		{
			_isUpdateTimer = value;
		}
	}

	public void SetBtnLinks()
	{
		ButtonLink btnLink = _btnBack.GetComponent<ButtonLink>();
		// Flags the back button's ButtonLink with _rightToItem each time the panel opens.
		btnLink._rightToItem = true;
	}
}
