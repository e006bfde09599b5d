/*
 * Runs the dragon title screen: it shows the player's current points, wires the back and
 * leaderboard buttons, and fills a paging scroll list with one card per title. Init copies every
 * row of the game's title table into a list; CreateTitleList sizes the scroll list to it and
 * registers callbacks that hand each row index to that card's DragonTitleItemController. The
 * static instance points at the most recently awakened screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragonTitleUIController : MonoBehaviour
{
    public SpriteText _titleText;
    public UIButton _backButton;
    public UIPageScrollList _scrollList;
    public GameObject _itemPrefab;
	List<DragonTitleData> _dragonTitleItemList;
    public UIButton _leadboardButton;
    public SpriteText _dragonPointText;
    public HandControl handCtrl;

    public static DragonTitleUIController instance;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        int point = GameManager.Instance.PlayerProfile.DragonPoint;
        _dragonPointText.Text = LanguageTextManager.GetString("IDS_RENOWN_CURRENT") + " " + point.ToString();

        // The leaderboard button is wired only when Game Center reports it is available; otherwise
        // it is hidden.
        if (_leadboardButton != null)
        {
            if (GameCenterBinding.isGameCenterAvailable())
            {
                _leadboardButton.scriptWithMethodToInvoke = this;
                _leadboardButton.methodToInvoke = "OnLeadboardButtonTapped";
            }
            else 
            {
                _leadboardButton.Hide(true);
            }
        }
        _backButton.scriptWithMethodToInvoke = this;
        _backButton.methodToInvoke = "OnBackButtonTapped";
		
		
        // Init must run before CreateTitleList because the list count passed to the scroll list
        // comes from the copied table.
        Init();
        CreateTitleList();

        // When the hand control has a second button link, navigation is trimmed to the first link
        // only, with the Y binding and its right neighbour cleared.
        if (handCtrl && handCtrl._allBtns[1])
        {
            handCtrl._allBtns = new ButtonLink[] { handCtrl._allBtns[0] };
            handCtrl._Gamepad_Y = null;

            handCtrl._allBtns[0]._right = null;
        }
    }

    void Init()
    {
		_titleText.Text = LanguageTextManager.GetString("IDS_DRAGON_POINT_TITLE");
		_dragonTitleItemList = new List<DragonTitleData>();
        
        _dragonTitleItemList.Clear();
		
		foreach (DragonTitleData titleData in GameManager.Instance._dragonTitleDataBase._dataTable)
		{
			_dragonTitleItemList.Add(titleData);
		}
    }

    // Update is called once per frame
    void Update()
    {

    }

    void CreateTitleList()
    {
        _scrollList.Init(_dragonTitleItemList.Count, _itemPrefab);
        _scrollList.EventFillData = FillCardData;
        _scrollList.EventFreeData = FreeCardData;
      
        if (_scrollList.slider != null)
            _scrollList.slider.knobColliderSizeFactor = Vector2.zero;
    }
	
	/// <summary>
	/// Called by the scroll list for each visible slot; itemIndex matches the order of the title
	/// table.
	/// </summary>
	private void FillCardData(IUIListObject itemObject, int itemIndex)
    {
        DragonTitleItemController itemController = itemObject.gameObject.GetComponent<DragonTitleItemController>();
        if (itemController != null)
        {
            itemController.FillData(_dragonTitleItemList[itemIndex]);
        }
    }

    private void FreeCardData(IUIListObject itemObject, int itemIndex)
    {
        DragonTitleItemController itemController = itemObject.gameObject.GetComponent<DragonTitleItemController>();
        if (itemController != null)
        {
            itemController.FreeData();
        }
    }
	
	/// <summary>
	/// Clears the renown flag before returning home, then asks the main menu to recheck its dragon
	/// title tip.
	/// </summary>
	public void OnBackButtonTapped()
    {
        HomeUIController.Instance.isRenownPointsShown = false;
        HomeUIController.Instance.GoToHome();
		MainMenuController.Instance.CheckDragonTitleTip();
    }

    public void OnLeadboardButtonTapped()
    {
        GameManager.Instance.ShowGCLeaderboard();
    }
}
