/*
 * Runs a mystery-box screen: a scrolling list of possible rewards, buttons to open one box, open
 * three, or open a free one, then an animated roll that ends in a claim or give-up choice. show()
 * resets the screen to idle. onOpen/onOpenAll charge the player, switch to rolling with
 * startRoll(true), lengthen the list and pick reward indexes from MBoxManager. They then chain
 * coroutines: scroll, shine, flash, fly cards. The run ends either in an automatic getReward or in
 * get/give-up buttons, which lead through onAgain back to idle. The shared fields _rewardIndexs,
 * _rewardCount, _scrollPointer, _cost, _isFree and _isBlock carry a roll across these steps, and
 * SetBtnLinks remaps gamepad buttons after each change of visible controls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MBoxUIController : MonoBehaviour
{
    /// <summary>
    /// Sizes _rewardIndexs and multiplies the list extension in onOpenAll.
    /// </summary>
    private const int MAX_REWARD = 3;
    /// <summary>
    /// Values for From; back() uses them to pick the screen to return to.
    /// </summary>
    public const int FROM_MAIN_MENU = 0;
    public const int FROM_STORE = 1;
    public const int FROM_INVEN = 2;

    /// <summary>
    /// Seconds onOpen waits for the single-open scroll; the scroll itself is given one second less
    /// so it has settled before the shine starts.
    /// </summary>
    public float _openScrollTime = 5f;
    /// <summary>
    /// Per-pass wait in startOpenAllAnim; as with _openScrollTime, the scroll is given one second
    /// less.
    /// </summary>
    public float _openAllScrollTime = 3f;
    /// <summary>
    /// Duration of startShine, and the divisor for _shineSpeed, so the shine crosses its track in
    /// this time.
    /// </summary>
    public float _shineTime = 1f;
    public float _flyTime = 2f;
    public float _flashTime = 0.5f;
    public float _finishTime = 2f;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    private static MBoxUIController _instance;

    public UIPageScrollList _rewardList;
    public UIPanel _panel;
    public SpriteText _title;
    public SpriteText _des;
    public SpriteText _lowerDes;
    public Transform[] _rewardSlot;
    public SpriteBase _closeBox;
    public SpriteBase _openBox;

    public UIButton _openBtn;
    public UIButton _openAllBtn;
    public SpriteText _openText;
    public SpriteText _openAllText;
    public SpriteText _costText;
    public SpriteText _costAllText;
    public Transform _shine;
    public ParticleSystem _flash;
    public Transform _shineStop;
    public SpriteText _waitingText;
    public Transform _rewardAnchor;
    public UIButton _back;

    public UIButton _againBtn;
    public UIButton _freeBtn;

    public SpriteText _againText;

    public GameObject _flyItemCardPrefab;

    public GameObject _listItemPrefab;

    public UIButton _giveupBtn;
    public UIButton _getRewardBtn;

    public SpriteText _giveupText;
    public SpriteText _getRewardText;

    public SpriteText _openOffText;
    public SpriteText _open5OffText;

    public SpriteBase _openOffBg;
    public SpriteBase _open5OffBg;

    public Promotion _mboxPromotion;

    public HandControl handCtrl;

    private bool _isShow;

    private List<StoreData> _dataList;
    private List<StoreData> _randomList;

    /// <summary>
    /// Local x units per second, computed in Awake from the shine's start and stop positions.
    /// </summary>
    private float _shineSpeed;

    /// <summary>
    /// Update moves _shine only while this is true; startShine sets it and stopShine clears it.
    /// </summary>
    private bool _isShining;

    /// <summary>
    /// Starting x of _shine, restored by startShine before each sweep.
    /// </summary>
    private float _oldShineX;

    /// <summary>
    /// 1 for a single open and 3 for open-all; getReward, onGiveUp, startFly and the tracking loops
    /// branch or loop on it.
    /// </summary>
    private int _rewardCount;

    /// <summary>
    /// Indexes into _randomList for the current roll. onOpen writes slot 0; onOpenAll replaces the
    /// whole array with MBoxManager's result.
    /// </summary>
    private int[] _rewardIndexs = new int[MAX_REWARD];

    /// <summary>
    /// Cards created by startFly; startRoll(false) destroys them and nulls the list.
    /// </summary>
    private List<MBoxFlyCardController> _flyCardList;

    /// <summary>
    /// Count of reward scrolls started; startShine reads _rewardIndexs[_scrollPointer - 1] as the
    /// reward being highlighted, so onOpen sets it to 1 and startOpenAllAnim increments it before
    /// each shine.
    /// </summary>
    private int _scrollPointer;

    /// <summary>
    /// Base single-open cost, scaled by the promotion ratio while the promotion is in time, then
    /// truncated by the int cast: 75 with ratio 0.5 gives 37.5, which becomes 37.
    /// </summary>
    private int _mboxOpenCost
    {
        get
        {
            int newValue = GameManager.Instance.LateGameConst.MBoxOpenCost;
            if (_mboxPromotion.Data.isInTime())
            {
                return (int)(newValue * _mboxPromotion.Data._ratio);
            }
            return newValue;
        }
    }

    /// <summary>
    /// Same as _mboxOpenCost, but for the three-box price.
    /// </summary>
    private int _mboxOpenAllCost
    {
        get
        {
            int newValue = GameManager.Instance.LateGameConst.MBoxOpenAllCost;
            if (_mboxPromotion.Data.isInTime())
            {
                return (int)(newValue * _mboxPromotion.Data._ratio);
            }
            return newValue;
        }
    }

    public SpriteBase[] _yellowLines;
    public SpriteBase[] _shines;

    public SpriteBase _arrowYellow;
    public SpriteBase _arrowBlue;

    public SpriteText _freeBtnText;
    public UIMove _itemsUI;

    public static MBoxUIController Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// While true, onOpen and onOpenAll return at once; startRoll sets it, and only startReset or
    /// show clear it.
    /// </summary>
    private bool _isBlock = false;

    /// <summary>
    /// Real time of the last list click sound, used with _minPlayStep to throttle playListSound.
    /// </summary>
    private float _lastPlayTime = 0;
    public float _minPlayStep = 0.2f;

    /// <summary>
    /// Screen that opened this one; back() routes by it and then resets it to FROM_MAIN_MENU.
    /// </summary>
    private int _from = FROM_MAIN_MENU;

    public MBoxFlyCardController[] _tipItems;

    public int From
    {
        get
        {
            return _from;
        }

        set
        {
            _from = value;
        }
    }

    /// <summary>
    /// Amount charged for the current roll (0 when free), reported with every trackMBox call for
    /// that roll.
    /// </summary>
    private int _cost;
    /// <summary>
    /// Set by onFree, read by onOpen and startOpenAnim, and cleared at the end of getReward.
    /// </summary>
    private bool _isFree = false;

    void Awake()
    {
        _instance = this;

        // Cached before _shine moves so later sweeps can restart from here.
        _oldShineX = _shine.localPosition.x;

        // The 0.1 margin stops the sweep just short of the stop point; with stop x 2.1, start x 0
        // and _shineTime 1 the speed is 2, so after one second the shine sits at 2.0 and stopShine
        // snaps it to 2.1.
        _shineSpeed = (_shineStop.localPosition.x - _shine.localPosition.x - 0.1f) / _shineTime;

        // Fills each tip slot from MBoxManager.getTipItems() by position, so that list must have
        // at least _tipItems.Length entries; each slot shows the first item of its entry.
        for (int i = 0; i < _tipItems.Length; i++)
        {
            StoreData itemSd = MBoxManager.Instance.getTipItems()[i];
            GameObject prefab = null;
            GameObject icon = (GameObject)Instantiate(itemSd.StoreIcon);
            Color maskColor = Color.white;
            _tipItems[i].setAmount(itemSd.Items[0].Count, false);

            ItemData itemData = GameManager.Instance.ItemDatabase[itemSd.Items[0].ItemID];
            // Items with no mask prefab get a null mask and a white mask color.
            if (itemData.MaskPrefab != null)
            {
                prefab = (GameObject)Instantiate(itemData.MaskPrefab);
                maskColor = itemData._maskColor;
            }

            _tipItems[i].setIcon(icon, prefab, maskColor);
            _tipItems[i].Data = itemSd;
        }
    }

    void Start()
    {
        _dataList = MBoxManager.Instance.StoreList;

        _randomList = MBoxManager.Instance.RandomList;

        // The UI buttons call the method named in methodToInvoke on scriptWithMethodToInvoke,
        // which is why private handlers such as onOpen are reachable.
        _back.scriptWithMethodToInvoke = this;
        _back.methodToInvoke = "back";

        createList();

        _title.Text = LanguageTextManager.GetString("IDS_MBOX_NAME");

        _openText.Text = LanguageTextManager.GetString("IDS_MBOX_OPEN1");

        _openAllText.Text = LanguageTextManager.GetString("IDS_MBOX_OPEN5");

        _des.Text = LanguageTextManager.GetString("IDS_MBOX_DESCRIPTION");

        _openAllBtn.scriptWithMethodToInvoke = this;
        _openBtn.scriptWithMethodToInvoke = this;

        _openAllBtn.methodToInvoke = "onOpenAll";
        _openBtn.methodToInvoke = "onOpen";

        _againBtn.methodToInvoke = "onAgain";
        _againBtn.scriptWithMethodToInvoke = this;

        _againBtn.Hide(true);

        _againText.Hide(true);

        _againText.Text = LanguageTextManager.GetString("IDS_BUTTON_CONTINUE");

        _waitingText.Text = LanguageTextManager.GetString("IDS_MBOX_WAITING");

        // Promotion slot 0 holds the single-open price and slot 1 the open-all price; onOpen and
        // onOpenAll read them back with getCurrentInt(0) and getCurrentInt(1).
        _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenCost, 0);
        _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenAllCost, 1); 

        _getRewardBtn.scriptWithMethodToInvoke = this;

        _getRewardBtn.methodToInvoke = "onGetReward";

        _giveupBtn.scriptWithMethodToInvoke = this;

        _giveupBtn.methodToInvoke = "onGiveUp";


        _getRewardText.Text = LanguageTextManager.GetString("IDS_MBOX_GET_REWARD");

        _openOffText.Text = LanguageTextManager.GetString("IDS_MBOX_OFF");
        _open5OffText.Text = LanguageTextManager.GetString("IDS_MBOX_OFF");

        _freeBtn.methodToInvoke = "onFree";
        _freeBtn.scriptWithMethodToInvoke = this;

    }

    void OnDestroy()
    {

        _dataList.Clear();
        _dataList = null;

        _randomList.Clear();
        _randomList = null;

        _instance = null;

        // Handlers are detached before the list is cleared and released, so clearing it cannot
        // call back into this destroyed controller.
        _rewardList.EventFillData -= fillData;
        _rewardList.EventFreeData -= freeData;
        _rewardList.EventPlaySound -= playListSound;

        _rewardList.EventFillData = null;
        _rewardList.EventFreeData = null;
        _rewardList.EventPlaySound = null;

        _rewardList.ClearList(true);
        _rewardList = null;
        // Drops the buttons' references to this script after destruction.
        _back.scriptWithMethodToInvoke = null;
        _openBtn.scriptWithMethodToInvoke = null;
        _openAllBtn.scriptWithMethodToInvoke = null;
        _againBtn.scriptWithMethodToInvoke = null;
    }

    /// <summary>
    /// Looks up the tip entry's first item and has MBoxManager derive its store type, attribute
    /// list and score, then opens the item detail view in mbox mode.
    /// </summary>
    public void onClickTipItem(StoreData data)
    {
        ItemData itemData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];

        EW_STORE_ITEM_TYPE storeItemType = MBoxManager.Instance.GetStoreItemType(data, itemData);
        EquipAttList equipAttList = MBoxManager.Instance.GetAttList(itemData, storeItemType);
        ItemDetailController.Instance.ShowDetail(data, itemData, equipAttList, MBoxManager.Instance.GetStoreItemScore(equipAttList, itemData), ItemDetailController.ItemDetailMode.MODE_MBOX, false);
    }
    void Update()
    {
        if (_isShining)
        {
            // Scaled by deltaTime so the distance covered in _shineTime is the same at any frame
            // rate.
            float moveDelt = _shineSpeed * Time.deltaTime;

            _shine.localPosition = new Vector3(_shine.localPosition.x + moveDelt, _shine.localPosition.y, _shine.localPosition.z);
        }
    }

    /// <summary>
    /// Throttles the list's click sound by real time, which timeScale does not affect; with the 0.2
    /// default, ticks at 0.0, 0.1 and 0.25 s play sounds only at 0.0 and 0.25.
    /// </summary>
    private void playListSound()
    {
        float currentRealTime = Time.realtimeSinceStartup;

        if (currentRealTime - _lastPlayTime >= _minPlayStep)
        {
            _lastPlayTime = currentRealTime;
            SoundManager.Instance.PlaySoundEffect("ui_inventory_click");
        }
    }

    /// <summary>
    /// Rejecting the reward grants nothing. It makes the next open of the same kind half price and
    /// raises the give-up counter; once that counter reaches MBoxHalfMaxTime, the open animations
    /// claim automatically instead of offering this choice.
    /// </summary>
    private void onGiveUp()
    {
        string result = string.Empty;
        if (_rewardCount == 1)
        {
            GameManager.Instance.PlayerProfile.IsMBoxHalf = true;
            GameManager.Instance.PlayerProfile.MBoxHalfTime++;

            result = "Mbox_Give_Up_1";
        }
        else
        {
            GameManager.Instance.PlayerProfile.IsMBox5Half = true;
            GameManager.Instance.PlayerProfile.MBox5HalfTime++;

            result = "Mbox_Give_Up_3";
        }

        _getRewardBtn.Hide(true);
        _getRewardText.Hide(true);

        _giveupBtn.Hide(true);
        _giveupText.Hide(true);


        // onAgain does not touch _rewardIndexs or _rewardCount, so the tracking loop below still
        // reads this roll's rewards.
        onAgain();

        GameManager.Instance.Save();

        string[] items = new string[_rewardCount];
        for (int i = 0; i < _rewardCount; i++)
        {
            items[i] = MBoxManager.Instance.RandomList[_rewardIndexs[i]].Id;
        }

        PluginManager.Instance.trackMBox(result, _cost, items);
    }

    /// <summary>
    /// Claims before onAgain returns the screen to idle; the tracked item ids come from the reward
    /// indexes, which onAgain leaves intact.
    /// </summary>
    private void onGetReward()
    {

        getReward();

        _getRewardBtn.Hide(true);
        _getRewardText.Hide(true);

        _giveupBtn.Hide(true);
        _giveupText.Hide(true);

        onAgain();

        string[] items = new string[_rewardCount];
        for (int i = 0; i < _rewardCount; i++)
        {
            items[i] = MBoxManager.Instance.RandomList[_rewardIndexs[i]].Id;
        }

        PluginManager.Instance.trackMBox("Mbox_Claim", _cost, items);
    }

    /// <summary>
    /// A single open grants one reward. A free open spends one free count and leaves the half-price
    /// state as it was; a paid open clears the single-open half counter and flag. A triple open
    /// grants all indexes and clears the five-box half state. The profile is saved before _isFree
    /// is cleared.
    /// </summary>
    private void getReward()
    {
        if (_rewardCount == 1)
        {
            MBoxManager.Instance.receiveReward(_rewardIndexs[0]);

            if (_isFree)
            {
                GameManager.Instance.PlayerProfile.FreeMboxTime--;
            }
            else
            {
                GameManager.Instance.PlayerProfile.MBoxHalfTime = 0;
                GameManager.Instance.PlayerProfile.IsMBoxHalf = false;
            }
        }
        else
        {
            MBoxManager.Instance.receiveReward(_rewardIndexs);

            GameManager.Instance.PlayerProfile.MBox5HalfTime = 0;
            GameManager.Instance.PlayerProfile.IsMBox5Half = false;
        }

        GameManager.Instance.Save();

        _isFree = false;
    }


    private void createList()
    {
        // The list starts with one entry per store item; onOpen and onOpenAll later lengthen it
        // with ResetListCount, and fillData maps the extra entries into _randomList.
        _rewardList.Init(_dataList.Count, _listItemPrefab);

        _rewardList.EventFillData += fillData;
        _rewardList.EventFreeData += freeData;
        _rewardList.EventPlaySound += playListSound;

        if (_rewardList.slider != null)
        {
            _rewardList.slider.knobColliderSizeFactor = Vector2.zero;
        }

    }

    public bool isShow()
    {
        return _isShow;
    }

    /// <summary>
    /// Returns every control to idle, shrinks the list back to the store entries at the top, and
    /// re-seeds the promotion prices from the half-price flags.
    /// </summary>
    public void show()
    {
        _isShow = true;
        HomeStatesBarController.Instance.IsLockRefresh = false;

        _panel.BringIn();

        _rewardList.ResetListCount(_dataList.Count);
        _rewardList._isAutoScrollOffset = false;
        _rewardList.ScrollToItemIndex(0);

        _rewardList.IsReachHead = true;

        _rewardList.IsUseSound = false;

        _openBox.Hide(true);
        _closeBox.Hide(false);

        // The free button works only while free opens remain; its label shows the remaining count.
        _freeBtn.controlIsEnabled = GameManager.Instance.PlayerProfile.FreeMboxTime > 0;
        _freeBtnText.Text = string.Format(LanguageTextManager.GetString("IDS_MBOX_FREE_BUTTON_LEFT"), GameManager.Instance.PlayerProfile.FreeMboxTime);

        _againBtn.Hide(true);
        _againText.Hide(true);
        _isBlock = false;
        _arrowBlue.Hide(false);
        _arrowYellow.Hide(true);

        _rewardList.collider.enabled = true;

        _waitingText.Hide(true);

        _getRewardBtn.Hide(true);
        _getRewardText.Hide(true);

        _giveupBtn.Hide(true);
        _giveupText.Hide(true);

        _itemsUI.play(0, false, true);
        _des.Hide(false);
        _lowerDes.Hide(true);

        // Half price uses integer division, so a base cost of 75 becomes 37 before any promotion
        // ratio applies.
        if (GameManager.Instance.PlayerProfile.IsMBoxHalf)
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenCost / 2, 0);
            _openOffBg.Hide(false);
            _openOffText.Hide(false);
        }
        else
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenCost, 0);
            _openOffBg.Hide(true);
            _openOffText.Hide(true);
        }

        if (GameManager.Instance.PlayerProfile.IsMBox5Half)
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenAllCost / 2, 1);
            _open5OffText.Hide(false);
            _open5OffBg.Hide(false);
        }
        else
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenAllCost, 1);
            _open5OffText.Hide(true);
            _open5OffBg.Hide(true);
        }

        foreach (SpriteBase sb in _yellowLines)
        {
            sb.Hide(true);
        }
        foreach (SpriteBase sb in _shines)
        {
            sb.Hide(true);
        }

        SetBtnLinks();
    }

    public void back()
    {
        HomeUIController.Instance.isShowingMysteryBox = false;
        SoundManager.Instance.PlaySoundEffect("ui_button_back");
        HomeStatesBarController.Instance.Show(false);
        // hide() runs before navigation, so the idle controls and back-key handling are restored
        // first.
        hide();

        if (_from == FROM_INVEN)
        {
            HomeUIController.Instance.GoToInventory();
        }
        else if (_from == FROM_STORE)
        {
            HomeUIController.Instance.GoToStore();
        }
        else
        {
            HomeUIController.Instance.GoToHome();
        }

        _from = FROM_MAIN_MENU;

    }

    public void hide()
    {

        SoundManager.Instance.PlaySoundEffect("ui_button_back");
        // startRoll(false) restores the buttons, back key, state-bar buy button and free button
        // before the panel is dismissed.
        startRoll(false);
        _isShow = false;

        _panel.Dismiss();

        HomeStatesBarController.Instance.IsLockRefresh = false;

    }

    /// <summary>
    /// Indexes below _dataList.Count show store entries. Higher indexes skip the store entries and
    /// wrap around _randomList: with 10 store and 4 random entries, index 17 becomes 7, then 3, and
    /// shows _randomList[3]. This tail is what onOpen and onOpenAll add for the roll to scroll
    /// through.
    /// </summary>
    private void fillData(IUIListObject itemObject, int itemIndex)
    {
        MBoxItemController item = ((IUIObject)itemObject).gameObject.GetComponent<MBoxItemController>();
        if (item != null)
        {
            int i = itemIndex;
            if (i >= _dataList.Count)
            {
                i -= _dataList.Count;

                while (i >= _randomList.Count)
                {
                    i -= _randomList.Count;
                }

                item.fillData(_randomList[i]);
            }
            else
            {
                item.fillData(_dataList[i]);
            }
        }

    }

    private void freeData(IUIListObject itemObject, int itemIndex)
    {
        MBoxItemController item = ((IUIObject)itemObject).gameObject.GetComponent<MBoxItemController>();
        if (item != null)
        {
            item.freeData();
        }
    }

    /// <summary>
    /// Switches the screen between rolling (isStart true) and idle, hiding the open controls, the
    /// back button and the back key during a roll.
    /// </summary>
    private void startRoll(bool isStart)
    {
        HomeUIController.Instance.ignoreBackKey = isStart;
        _back.Hide(isStart);
        _openBtn.Hide(isStart);
        _openAllBtn.Hide(isStart);

        _openAllText.Hide(isStart);
        _openText.Hide(isStart);
        _costText.Hide(isStart);
        _costAllText.Hide(isStart);

        _openBox.Hide(true);
        _closeBox.Hide(false);

        // Done in both directions, so leaving a roll still leaves the list locked; startReset or
        // show clears these two after the list has scrolled back.
        _rewardList.collider.enabled = false;

        _isBlock = true;

        _rewardList._isAutoScrollOffset = isStart;

        _arrowBlue.Hide(isStart);
        _arrowYellow.Hide(!isStart);

        _waitingText.Hide(!isStart);

        _rewardList.IsUseSound = isStart;

        // The discount badges are hidden first and shown again below only when idle and the
        // matching half-price flag is set.
        _openOffBg.Hide(true);
        _openOffText.Hide(true);

        _itemsUI.play(isStart ? 1 : 0, false);
        _des.Hide(isStart);
        _lowerDes.Hide(true);

        if (GameManager.Instance.PlayerProfile.IsMBoxHalf)
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenCost / 2, 0);
            if (!isStart)
            {
                _openOffBg.Hide(false);
                _openOffText.Hide(false);
            }
        }
        else
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenCost, 0);
        }

        _open5OffText.Hide(true);
        _open5OffBg.Hide(true);

        if (GameManager.Instance.PlayerProfile.IsMBox5Half)
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenAllCost / 2, 1);
            if (!isStart)
            {
                _open5OffText.Hide(false);
                _open5OffBg.Hide(false);
            }
        }
        else
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenAllCost, 1);
        }


        if (isStart)
        {
            HomeStatesBarController.Instance.DisableBuyButton();
            HomeStatesBarController.Instance.IsLockRefresh = true;

            _freeBtn.gameObject.SetActive(false);
        }
        else
        {
            HomeStatesBarController.Instance.EnableBuyButton();

            _freeBtn.gameObject.SetActive(true);

          
            _freeBtn.controlIsEnabled = GameManager.Instance.PlayerProfile.FreeMboxTime > 0;
            _freeBtnText.Text = string.Format(LanguageTextManager.GetString("IDS_MBOX_FREE_BUTTON_LEFT"), GameManager.Instance.PlayerProfile.FreeMboxTime);
        }



        foreach (SpriteBase sb in _yellowLines)
        {
            sb.Hide(!isStart);
        }
        foreach (SpriteBase sb in _shines)
        {
            sb.Hide(true);
        }

        // On return to idle, the flown cards are removed and the list shrinks back to the store
        // entries.
        if (!isStart)
        {
            if (_flyCardList != null)
            {
                foreach (MBoxFlyCardController card in _flyCardList)
                {
                    // Unparenting takes the card out of _openBox's hierarchy at once, since
                    // Destroy only takes effect at the end of the frame.
                    card.transform.parent = null;
                    Destroy(card.gameObject);
                }

                _flyCardList = null;
            }

            _rewardList.ResetListCount(_dataList.Count);
            _rewardList.ScrollToItemIndex(0);
        }

        // Clears any highlight on each list item, and disables the items' buttons only while
        // rolling.
        for (int i = 0; i < _rewardList.Count; i++)
        {
            _rewardList.GetItem(i).gameObject.GetComponent<MBoxItemController>().setNotSelect();

            _rewardList.GetItem(i).gameObject.GetComponent<MBoxItemController>().disableButton(isStart);
        }

        SetBtnLinks();
    }

    /// <summary>
    /// A free open takes the normal open path with _isFree set, so onOpen charges 0.
    /// </summary>
    private void onFree()
    {
        _isFree = true;

        onOpen();
    }

    private void onOpen()
    {
        // Ignores clicks during a roll or reset and while _itemsUI is still animating.
        if(_isBlock || _itemsUI.IsPlaying)
        {
            return;
        }

        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");

        if(_isFree)
        {
            _cost = 0;
        }
        else
        {
            _cost = _mboxPromotion.getCurrentInt(0);
        }
        
        // The charge goes ahead only if the player has enough hard currency; otherwise the
        // not-enough popup is shown and nothing changes.
        if(GameManager.Instance.PlayerProfile.CurrentHardCurrency >=_cost)
        {
            GWalletHelper.SubtractCurrency(_cost, "DEBIT_IN_APP_PURCHASE", "MBox Open Cost");

            startRoll(true);

            _mboxPromotion.IsHide = true;

            // Adds 1.5 times the random pool to the list; with 4 random entries that is 6 extra
            // rows.
            int randomBaseCount = (int)(_randomList.Count * 1.5);

            _rewardList.ResetListCount(_dataList.Count + randomBaseCount);

            _rewardIndexs[0] = MBoxManager.Instance.getOpenReward();

            _scrollPointer = 1;

            // With 10 store entries and reward 5, the reward's row is 15 (filled by fillData with
            // _randomList[5]), and the scroll target is 13, two rows before it.
            _rewardList.ScrollToItemIndex(_dataList.Count * 1 + _rewardIndexs[0] - 2, _openScrollTime - 1f);

            _rewardCount = 1;

            StartCoroutine(startOpenAnim());

            PluginManager.Instance.trackMBox("Mbox_Open_1", _cost, null);
        }
        else
        {
            PopupManager.Instance.ShowHcNotEnough();
        }

    }

    /// <summary>
    /// Returns to idle, shows the promotion again only while it is in time, and starts startReset,
    /// which unblocks opening after the list scrolls home.
    /// </summary>
    private void onAgain()
    {
        SoundManager.Instance.PlaySoundEffect("ui_inventory_open");

        _againBtn.Hide(true);
        _againText.Hide(true);

        startRoll(false);

        if(_mboxPromotion.IsInTime)
        {
            _mboxPromotion.IsHide = false;
        }

        StartCoroutine(startReset());

    }

    /// <summary>
    /// The three-box path has no free option, and it reads the promotion's slot 1 price.
    /// </summary>
    private void onOpenAll()
    {
        if (_isBlock || _itemsUI.IsPlaying)
        {
            return;
        }

        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");

        _cost = _mboxPromotion.getCurrentInt(1);

        if (GameManager.Instance.PlayerProfile.CurrentHardCurrency >= _cost)
        {
            GWalletHelper.SubtractCurrency(_cost, "DEBIT_IN_APP_PURCHASE", "MBox Open Cost");

            startRoll(true);

            _mboxPromotion.IsHide = true;

            // Adds three and a half times the random pool; with 4 random entries that is 12 + 2 =
            // 14 extra rows.
            int randomBaseCount = (int)(_randomList.Count * 1 * MAX_REWARD + _randomList.Count * 0.5);
            _rewardList.ResetListCount(_dataList.Count + randomBaseCount);

            _rewardIndexs = MBoxManager.Instance.getOpenAllRewards(3);
            _rewardCount = 3;

            // Starts at 0; startOpenAllAnim increments it once per reward pass.
            _scrollPointer = 0;
            StartCoroutine(startOpenAllAnim());

            PluginManager.Instance.trackMBox("Mbox_Open_3", _cost, null);
        }
        else
        {
            PopupManager.Instance.ShowHcNotEnough();
        }
    }

    /// <summary>
    /// Scrolls back to the top over half a second and re-enables input only after that same wait.
    /// </summary>
    private IEnumerator startReset()
    {
        _rewardList.ScrollToItemIndex(0, 0.5f);

        yield return new WaitForSeconds(0.5f);

        _rewardList.collider.enabled = true;

        _isBlock = false;
    }

    /// <summary>
    /// Runs the single-open sequence in order: wait for the scroll, sweep the shine, flash, fly the
    /// card, then pause _finishTime.
    /// </summary>
    private IEnumerator startOpenAnim()
    {
        yield return new WaitForSeconds(_openScrollTime);

        yield return StartCoroutine(startShine());

        yield return StartCoroutine(startFlash());

        yield return StartCoroutine(startFly());

        HomeStatesBarController.Instance.IsLockRefresh = false;

        yield return new WaitForSeconds(_finishTime);

        // Claims automatically when the give-up counter has reached its maximum or the open was
        // free; a free claim is not tracked.
        if (GameManager.Instance.PlayerProfile.MBoxHalfTime >= GameManager.Instance.LateGameConst.MBoxHalfMaxTime || _isFree)
        {
            _againBtn.Hide(false);

            if(!_isFree)
            {
                GameManager.Instance.PlayerProfile.IsMBoxHalf = false;
            }

            getReward();

            _lowerDes.Text = LanguageTextManager.GetString("IDS_MBOX_GET_REWARD_INFO");
            _lowerDes.Hide(false);
            _againText.Hide(false);

            string[] items = new string[_rewardCount];
            for (int i = 0; i < _rewardCount; i++)
            {
                items[i] = MBoxManager.Instance.RandomList[_rewardIndexs[i]].Id;
            }

            if(!_isFree)
            {
                PluginManager.Instance.trackMBox("Mbox_Continue", _cost, items);
            }
        }
        else
        {
            _giveupBtn.Hide(false);
            _getRewardBtn.Hide(false);
            _giveupText.Hide(false);
            _getRewardText.Hide(false);

            // Offers give-up at half the current single price, rounded: a price of 90 shows 45.
            _lowerDes.Text = string.Format(LanguageTextManager.GetString("IDS_MBOX_GIVE_UP_INFO_ANDROID"), Mathf.RoundToInt(_mboxOpenCost * 0.5f));
            _lowerDes.Hide(false);
            _giveupText.Text = string.Format(LanguageTextManager.GetString("IDS_MBOX_GIVE_UP_ANDROID"), Mathf.RoundToInt(_mboxOpenCost * 0.5f));
        }

        _waitingText.Hide(true);

        SetBtnLinks();
    }

    /// <summary>
    /// Makes three passes. Each clears the shines and highlights, scrolls to the next reward,
    /// waits, sweeps and stops the shine, and pauses half a second; a single flash and fly for all
    /// three cards follow the last pass.
    /// </summary>
    private IEnumerator startOpenAllAnim()
    {
        while (_scrollPointer < 3)
        {
            foreach (SpriteBase sb in _shines)
            {
                sb.Hide(true);
            }

            for (int i = 0; i < _rewardList.Count; i++)
            {
                _rewardList.GetItem(i).gameObject.GetComponent<MBoxItemController>().setNotSelect();
            }
            // Pass k targets _dataList.Count × (k + 1) + reward − 2; with 10 store entries and
            // reward 2, the first pass targets row 10.
            _rewardList.ScrollToItemIndex(_dataList.Count * 1 * (_scrollPointer + 1) + _rewardIndexs[_scrollPointer] - 2, _openAllScrollTime - 1f);
            _scrollPointer++;
            yield return new WaitForSeconds(_openAllScrollTime);

            yield return StartCoroutine(startShine());
            stopShine();

            yield return new WaitForSeconds(0.5f);
        }
        yield return StartCoroutine(startFlash());

        yield return StartCoroutine(startFly());

        HomeStatesBarController.Instance.IsLockRefresh = false;

        yield return new WaitForSeconds(_finishTime);

        // Unlike the single open, only the five-box give-up counter decides the automatic claim.
        if (GameManager.Instance.PlayerProfile.MBox5HalfTime >= GameManager.Instance.LateGameConst.MBoxHalfMaxTime)
        {
            _againBtn.Hide(false);
            _againText.Hide(false);

            GameManager.Instance.PlayerProfile.IsMBox5Half = false;

            getReward();

            _lowerDes.Text = LanguageTextManager.GetString("IDS_MBOX_GET_REWARD_INFO");
            _lowerDes.Hide(false);

            string[] items = new string[_rewardCount];
            for (int i = 0; i < _rewardCount; i++)
            {
                items[i] = MBoxManager.Instance.RandomList[_rewardIndexs[i]].Id;
            }

            PluginManager.Instance.trackMBox("Mbox_Continue", _cost, items);
        }
        else
        {
            _giveupBtn.Hide(false);
            _getRewardBtn.Hide(false);
            _giveupText.Hide(false);
            _getRewardText.Hide(false);

            _lowerDes.Text = string.Format(LanguageTextManager.GetString("IDS_MBOX_GIVE_UP_INFO_ANDROID"), Mathf.RoundToInt(_mboxOpenAllCost * 0.5f));
            _lowerDes.Hide(false);
            _giveupText.Text = string.Format(LanguageTextManager.GetString("IDS_MBOX_GIVE_UP_ANDROID"), Mathf.RoundToInt(_mboxOpenAllCost * 0.5f));
        }

        _waitingText.Hide(true);

        SetBtnLinks();
    }

    /// <summary>
    /// Stops the Update sweep and snaps the shine exactly onto the stop point, covering the 0.1
    /// margin left by _shineSpeed.
    /// </summary>
    private void stopShine()
    {
        _isShining = false;

        _shine.localPosition = new Vector3(_shineStop.localPosition.x,_shine.localPosition.y,_shine.localPosition.z);
    }

    /// <summary>
    /// Restarts the shine from its cached start and sets it moving. Every list item receives the
    /// same entry, picked by the current reward index offset by handCtrl._list.IndexOffset.
    /// </summary>
    private IEnumerator startShine()
    {
        SoundManager.Instance.PlaySoundEffect("ui_upgrade_s");

        foreach (SpriteBase sb in _shines)
        {
            sb.Hide(false);
        }

        _shine.localPosition = new Vector3(_oldShineX, _shine.localPosition.y, _shine.localPosition.z);
        _isShining = true;

        for (int i = 0; i < _rewardList.Count; i++)
        {
            _rewardList.GetItem(i).gameObject.GetComponent<MBoxItemController>().setSelect(_randomList[_rewardIndexs[_scrollPointer - 1] + handCtrl._list.IndexOffset]);
        }


        yield return new WaitForSeconds(_shineTime);


    }

    private IEnumerator startFlash()
    {
        SoundManager.Instance.PlaySoundEffect("ui_summary_bonus");

        // The shine is stopped here because the single-open sequence does not call stopShine
        // itself.
        stopShine();
        _flash.Play();
        yield return new WaitForSeconds(_flashTime);
    }

    /// <summary>
    /// Swaps in the open box, stops the flash, and launches one card per reward toward the matching
    /// _rewardSlot, which must hold at least _rewardCount transforms.
    /// </summary>
    private IEnumerator startFly()
    {
        SoundManager.Instance.PlaySoundEffect("item_loot");

        _openBox.Hide(false);
        _closeBox.Hide(true);

        _flash.Stop();
        _flyCardList = new List<MBoxFlyCardController>();

        for (int i = 0; i < _rewardCount; i++)
        {
            setCard(_randomList[_rewardIndexs[i]], _rewardSlot[i]);
        }

        yield return new WaitForSeconds(_flyTime);
    }

    /// <summary>
    /// Builds one fly card showing the entry's icon and amount. Armor and weapon entries get a
    /// detail view and the data behind it; other items only get their mask prefab and color when
    /// present.
    /// </summary>
    private void setCard(StoreData data, Transform target)
    {
        GameObject gameObject = (GameObject)Instantiate(_flyItemCardPrefab);
        MBoxFlyCardController card = gameObject.GetComponent<MBoxFlyCardController>();

        if (card != null)
        {
            GameObject prefab = null;
            GameObject icon = (GameObject)Instantiate(data.StoreIcon);
            Color maskColor = Color.white;

            card.setAmount(data.Items[0].Count, false);
            card.setDetialShow(false);

            if (!data._isIap)
            {
                ItemData itemData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];

                EW_STORE_ITEM_TYPE type = MBoxManager.Instance.GetStoreItemType(data, itemData);
                if (type == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR || type == EW_STORE_ITEM_TYPE.STORE_ITEM_WEAPON)
                {
                    card.setDetialShow(true);
                    card.Data = data;
                }

                if (itemData.MaskPrefab != null)
                {
                    prefab = (GameObject)Instantiate(itemData.MaskPrefab);
                    maskColor = itemData._maskColor;
                }
            }
            else
            {
                // For purchase entries the amount becomes the hard-currency count when positive,
                // otherwise the soft-currency count.
                card.setAmount(data.IapCost._hcCount > 0 ? data.IapCost._hcCount : data.IapCost._scCount, true);
            }


            card.setIcon(icon, prefab, maskColor);
            card.Target = target;
            card.fly(_flyTime);



            // The card starts at the open box's center, slightly in front of it at z −1, and is
            // recorded so startRoll(false) can destroy it.
            card.transform.parent = _openBox.transform;
            card.transform.localPosition = new Vector3(0f,0f,-1f);
            _flyCardList.Add(card);


        }
    }

    /// <summary>
    /// Clears every gamepad mapping, then maps buttons for the first matching state. Idle maps free
    /// to X, open to LT and open-all to RT. Continue maps A. The claim choice maps get-reward to LT
    /// and give-up to RT. Any other state maps nothing. Must run after each change of visible
    /// buttons.
    /// </summary>
    private void SetBtnLinks()
    {
        handCtrl._Gamepad_A = null;
        handCtrl._Gamepad_X = null;
        handCtrl._Gamepad_Y = null;
        handCtrl._Gamepad_LT = null;
        handCtrl._Gamepad_RT = null;
        handCtrl._Gamepad_PAUSE = null;

        if (_freeBtn.gameObject.activeSelf && !_openBtn.IsHidden() && !_openAllBtn.IsHidden())
        {
            handCtrl._Gamepad_X = _freeBtn.GetComponent<ButtonLink>();

            handCtrl._Gamepad_LT = _openBtn.GetComponent<ButtonLink>();

            handCtrl._Gamepad_RT = _openAllBtn.GetComponent<ButtonLink>();

            handCtrl._selectedBtn.Selected = true;
        }
        else if (!_againBtn.IsHidden())
        {
            handCtrl._Gamepad_A = _againBtn.GetComponent<ButtonLink>();

            handCtrl._selectedBtn.Selected = false;
        }
        else if (!_getRewardBtn.IsHidden() && !_giveupBtn.IsHidden())
        {
            handCtrl._Gamepad_LT = _getRewardBtn.GetComponent<ButtonLink>();

            handCtrl._Gamepad_RT = _giveupBtn.GetComponent<ButtonLink>();

            handCtrl._selectedBtn.Selected = false;
        }
        else
        {
            handCtrl._selectedBtn.Selected = false;
        }

        handCtrl.SetBtnIcon();
        handCtrl.SetIcon();
    }
}
