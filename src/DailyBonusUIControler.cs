/*
 * Scene singleton panel that shows the daily bonus calendar as a scrolling list of
 * ItemDailyBonusCard entries. ShowDailyBonus stores the combo, sizes the list, hooks FillCardData
 * and FreeCardData as the list's callbacks, and scrolls to today's card. It then swaps the pad
 * control to this panel's HandControl and brings the panel in. CloseDailyBonus dismisses the panel
 * and restores the earlier pad control. The _showing flag limits card filling to the time between
 * those two calls, and reward data always comes from DailyBonusManager's table.
 */
using UnityEngine;

public class DailyBonusUIControler : MonoBehaviour
{
	public HandControl handCtrl;
	HandControl _storeControl;
    public GameObject _itemPrefab;
    public UIButton _btnOK;
    public UIPanel _panel;
    public UIPageScrollList _list;
    public SpriteText _titleText;
    public SpriteText _buttonText;

    /// <summary>
    /// Combo passed to ShowDailyBonus; day number combo marks today's card, at index combo-1.
    /// </summary>
    int _dailyBonusCombo;

    bool _showing;

    private static DailyBonusUIControler _instance = null;

    public static DailyBonusUIControler Instance
    {
        get
        {

            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DailyBonusUIControler)) as DailyBonusUIControler;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Wires the OK button to CloseDailyBonus by method name. The list's viewable width is scaled
    /// to the screen aspect at a fixed 640 height, so 1920x1080 gives about 1138. handCtrl is
    /// replaced by this object's HandControl component.
    /// </summary>
    void Awake()
    {
        _instance = this;
        _btnOK.scriptWithMethodToInvoke = this;
        _btnOK.methodToInvoke = "CloseDailyBonus";
        _list.viewableArea.x = Screen.width * 640f / Screen.height;
        _list.SetupCameraAndSizes();
		handCtrl = GetComponent<HandControl>();
    }

    void Start()
    {
        _titleText.Text = LanguageTextManager.GetString("IDS_DAILY_BONUS");
        _buttonText.Text = LanguageTextManager.GetString("IDS_BUTTON_OK");
    }
	
	void OnDestroy()
	{
		_instance = null;
	}

    /// <summary>
    /// Picks data for the card at itemIndex, clamped to the last table entry, then flags it. While
    /// the combo is inside the table, card combo-1 is today, earlier cards are combo-marked, the
    /// last table card is the last day and later cards are plain. Example: with 7 entries and combo
    /// 3, index 2 is today, 0 and 1 are marked, 6 is the last day and 3 to 5 are plain.
    /// </summary>
    void FillCardData(IUIListObject itemObject, int itemIndex)
    {
        if (!_showing)
        {
            return;
        }
        ItemDailyBonusCard card = itemObject.gameObject.GetComponent<ItemDailyBonusCard>();
        if (card != null)
        {
            DailyBonusData data = null;
            if (_dailyBonusCombo < DailyBonusManager.Instance._dataBase.Items.Length)
            {

                if (itemIndex >= DailyBonusManager.Instance._dataBase.Items.Length)
                {
                    data = DailyBonusManager.Instance._dataBase.Items[DailyBonusManager.Instance._dataBase.Items.Length - 1];
                }
                else
                {
                    data = DailyBonusManager.Instance._dataBase.Items[itemIndex];
                }
                if (itemIndex == (_dailyBonusCombo - 1))
                {
                    card.FillData(data, itemIndex + 1, true, false, false);
                }
                else if (itemIndex == (DailyBonusManager.Instance._dataBase.Items.Length - 1))
                {
                    card.FillData(data, itemIndex + 1, false, false, true);
                }
                else if (itemIndex < (_dailyBonusCombo - 1))
                {
                    card.FillData(data, itemIndex + 1, false, true, false);
                }
                else if (itemIndex > (_dailyBonusCombo - 1))
                {
                    card.FillData(data, itemIndex + 1, false, false, false);
                }
            }
            else
            {
                // Combo at or past the table length: the list has combo+1 cards, so the extra card
                // at index combo is the last day and reuses the last entry. With 7 entries and
                // combo 7, index 6 is today and index 7 is the last day.
                if (itemIndex >= DailyBonusManager.Instance._dataBase.Items.Length)
                {
                    data = DailyBonusManager.Instance._dataBase.Items[DailyBonusManager.Instance._dataBase.Items.Length - 1];
                }
                else
                {
                    data = DailyBonusManager.Instance._dataBase.Items[itemIndex];
                }
                if (itemIndex == (_dailyBonusCombo - 1))
                {
                    card.FillData(data, itemIndex + 1, true, false, false);
                }
                else if (itemIndex == (_dailyBonusCombo))
                {
                    card.FillData(data, itemIndex + 1, false, false, true);
                }
                else if (itemIndex < (_dailyBonusCombo - 1))
                {
                    card.FillData(data, itemIndex + 1, false, true, false);
                }
                else if (itemIndex > (_dailyBonusCombo - 1))
                {
                    card.FillData(data, itemIndex + 1, false, false, false);
                }
            }
        }

    }

    void FreeCardData(IUIListObject itemObject, int itemIndex)
    {
        ItemDailyBonusCard card = itemObject.gameObject.GetComponent<ItemDailyBonusCard>();
        if (card != null)
        {
            card.FreeData();
        }
    }

    /// <summary>
    /// The list has the table's length while the combo is below it, otherwise combo+1 cards; 7
    /// entries with combo 9 gives 10 cards. The callbacks and _showing are set before
    /// RefreshListItems, since FillCardData ignores calls while _showing is false. The current pad
    /// control is saved for CloseDailyBonus.
    /// </summary>
    public void ShowDailyBonus(int dailyBonusCombo)
    {
        HomeUIController.Instance.isShowingDailyBonus = true;
        _dailyBonusCombo = dailyBonusCombo;

        if (_dailyBonusCombo < DailyBonusManager.Instance._dataBase.Items.Length)
        {
            _list.Init(DailyBonusManager.Instance._dataBase.Items.Length, _itemPrefab);
        }
        else
        {
            _list.Init(_dailyBonusCombo+1, _itemPrefab);
        }

        _list.EventFillData = FillCardData;
        _list.EventFreeData = FreeCardData;
        _list.ScrollToItemIndex(dailyBonusCombo-1, 0);
        _showing = true;
        _list.RefreshListItems();
		_storeControl = IGMPadCtrlManager.Instance.CurPadCtrl;
		IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
        _panel.BringIn();
    }

    /// <summary>
    /// Restores the pad control saved by ShowDailyBonus and clears it so a second close does
    /// nothing more. Refreshes the store's owned counts if a store UI exists.
    /// </summary>
    public void CloseDailyBonus()
    {
        HomeUIController.Instance.isShowingDailyBonus = false;
        _panel.Dismiss();
        _showing = false;

        if (_storeControl != null)
        {
            IGMPadCtrlManager.Instance.CurPadCtrl = _storeControl;
            _storeControl = null;
        }
        if (StoreUIController.Instance != null)
        {
            StoreUIController.Instance.RefreshOwnCount();
        }
    }

	/// <summary>
	/// Editor context-menu entry that shows the panel with a random combo from 1 to 14 (integer
	/// Random.Range excludes the upper bound) without granting any reward.
	/// </summary>
	[ContextMenu("ShowDebugDailyBonusPanel")]
	public void ShowDebugDailyBonusPanel()
	{
		int combo = UnityEngine.Random.Range(1, 15);
		ShowDailyBonus(combo);
	}

}
