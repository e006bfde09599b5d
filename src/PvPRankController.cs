/*
 * Shows a PvP leaderboard with three tabs, kept in _tabIndex as this week (1), last week (0) and
 * all time (2). Awake builds a pool of ten row controllers stacked under the player's own row and
 * wires buttons by method name. show picks the starting tab by whether the week has ended,
 * requests names, fills rows and rebuilds pad navigation. Each request opens a text popup and sets
 * _isLoading, and Update closes the popup once _gcUI reports loading done. Update also turns a
 * vertical swipe started on _listBtn into this-week page changes, while SetRewardPanel picks the
 * reward panel for the current tab.
 */
using UnityEngine;

public class PvPRankController : MonoBehaviour, CountDownCallBack {

    /// <summary>
    /// Row pool size and page size; fillData's literal 10 and changePage's 10.0f assume the same
    /// value.
    /// </summary>
    private const int MAX_NUMBER = 10;
    public HandControl handCtrl;
    /// <summary>
    /// The predecessor of handCtrl as first seen by show, kept so later calls can restore the
    /// navigation chain after bypassing it.
    /// </summary>
    private HandControl _origPrevHandCtrl;
    //设置单例接口
    private static PvPRankController _instance;
    public static PvPRankController Instance
    {
        // Assigned in Awake and cleared in OnDestroy, so it is null outside that span.
        get{ return _instance;}
    }

    // 自身的面板
    public UIPanel _panel;
    // 奖励列表
    public UIPageScrollList _rewardList;
    public GameObject _listItemPrefab;
    // 返回按钮
    public UIButton _back;
    // 标题
    public SpriteText _title;
    // 列表头部
    public Transform _rankAnchor;
    public SpriteText _rankText;
    public SpriteText _nameText;
    public SpriteText _scoreText;
    public GameObject _itemPrefab;
    public Material[] _nameMats;
    public PvPRankItemController _selfController;

    // 三个排行切换选项卡
    public UIPanelTab _thisWeekTab;
    public UIPanelTab _lastWeekTab;
    public UIPanelTab _allTab;

    // 三个选项卡的文本标签
    public SpriteText _thisWeekText;
    public SpriteText _lastWeekText;
    public SpriteText _rewardText;

    // 第一名的图标等
    public Transform _iconAnchor;
    // 倒计时
    public TimerController _timer;
    public SpriteText _timerTitle;
    public SpriteText _endText;

    // 滚动条
    public SlideBar _slideBar;
    // 当前面板是否显示
    private bool _isShow;
    // 当前哪个选项卡
    private int _tabIndex;
    // 当前页数
    private int _page;

    /// <summary>
    /// Reused rows: fillData, fillLastWeekData and fillAllTimeData write into them and deactivate
    /// the unused ones.
    /// </summary>
    private PvPRankItemController[] _itemControllers;

    // 两方向的滑动条都要隐藏，但子类滑动条的点击事件不能屏蔽
    public UIButton _listBtn;
    public UIButton _detailBtn;

    public SpriteText _top1Hc;
    public SpriteText _top1Sc;
    public SpriteText _top1FreeMbox;
    public SpriteBase _top1ScIcon;
    public SpriteBase _top1FreeMboxIcon;
    

    // 滑动手势技术
    private Vector2 _startPos;
    /// <summary>
    /// Set by onMoveOnRank and consumed by Update on release; _startPos holds the press point, then
    /// Update overwrites it with the swipe delta.
    /// </summary>
    private bool _isPressed;

    public float _padding = 1f;
    
    void Awake()
    {
        _instance = this;
        _back.scriptWithMethodToInvoke = this;
        // Button callbacks resolve by name, so these strings must match the method names.
        _back.methodToInvoke = "hide";
        _title.Text = LanguageTextManager.GetString("IDS_PVP_PERSONAL_RANK");
        _btnGetRewardAllTime.scriptWithMethodToInvoke = this;
        _btnGetRewardAllTime.methodToInvoke = "OnBtnGetRewardAllTimeClicked";
        _rankText.Text = LanguageTextManager.GetString("IDS_PVP_RANKING");
        _nameText.Text = LanguageTextManager.GetString("IDS_PVP_NAME");
        _scoreText.Text = LanguageTextManager.GetString("IDS_PVP_PERSONAL_RANK_POINTS");
        _thisWeekText.Text = LanguageTextManager.GetString("IDS_PVP_THIS_WEEK");
        _lastWeekText.Text = LanguageTextManager.GetString("IDS_PVP_LAST_WEEK");
        _rewardText.Text = LanguageTextManager.GetString("IDS_PVP_TOP_REWARD");
        _timerTitle.Text = LanguageTextManager.GetString("IDS_PVP_RESET_TIME");
        _endText.Text = LanguageTextManager.GetString("IDS_PVP_TOURNAMENT_END");
        _txtCongrats.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_GC");
        _thisWeekTab.scriptWithMethodToInvoke = this;
        _lastWeekTab.scriptWithMethodToInvoke = this;
        _allTab.scriptWithMethodToInvoke = this;
        _thisWeekTab.methodToInvoke = "clickThisWeek";
        _lastWeekTab.methodToInvoke = "clickLastWeek";
        _allTab.methodToInvoke = "clickAll";

        _listBtn.scriptWithMethodToInvoke = this;
        _listBtn.methodToInvoke = "onMoveOnRank";

        _detailBtn.scriptWithMethodToInvoke = this;
        _detailBtn.methodToInvoke = "onDetail";

        // Rows stack downward from the self row. With the self row at y 0 and height 2 and padding
        // 1, row 0 sits at -3; with rows of height 2, row 1 sits at -6.
        _itemControllers = new PvPRankItemController[MAX_NUMBER];
        Vector3 pos = new Vector3(0, 0, 0);
        pos.y = _selfController.transform.localPosition.y - _selfController.getHeight() - _padding;
        pos.x = _selfController.transform.localPosition.x;
        for(int i=0;i<MAX_NUMBER;++i)
        {
            GameObject go = Instantiate(_itemPrefab) as GameObject;
			go.transform.parent = _rankAnchor;
			PvPRankItemController controller  = go.GetComponent<PvPRankItemController>();
            _itemControllers[i] = controller;
            controller.setPosition(pos);
            // Indexed per row, so _nameMats needs at least MAX_NUMBER entries.
            controller.setMaterial(_nameMats[i]);
            pos.y -= controller.getHeight() + _padding;
        }

        _slideBar.Value = 0;

        // The top-reward preview reads store product "rank_pack_hc_sc_1" and reward entry 0. Its
        // soft-currency and free-box labels are set only when exactly one of the two is non-zero;
        // otherwise both keep their prefab text.
        StoreData storeData = StoreDataManager.Instance.GetStoreData("rank_pack_hc_sc_1");
        PvPRewardData pvReward = PvPManager.Instance.getPvPRewardData(0);
        _top1Hc.Text = "" + storeData.IapCost._hcCount;

        if(storeData.IapCost._scCount==0 && pvReward._freeMboxTime>0)
        {
            _top1Sc.Text = "";
            _top1ScIcon.Hide(true);
            _top1FreeMbox.Text = string.Format(LanguageTextManager.GetString("IDS_PVP_RANK_MBOX_FREE"), pvReward._freeMboxTime);
        }else if(storeData.IapCost._scCount>0 && pvReward._freeMboxTime==0)
        {
            _top1Sc.Text = "" + storeData.IapCost._scCount;
            _top1FreeMbox.Text = "";
            _top1FreeMboxIcon.Hide(true);
        }
    }

    void Start()
    {
        // One fewer than the reward table because fillData below shifts indexes by one, skipping
        // entry 0, which the top-reward labels show.
        _rewardList.Init(PvPManager.Instance._dataList._rewardData.Length - 1, _listItemPrefab);
        _rewardList.EventFillData += fillData;
        _rewardList.EventFreeData += freeData;
    }

    void onDetail()
    {
        // The same top-reward ID is looked up both as store data and in the item database to build
        // the detail view.
        StoreData sData =StoreDataManager.Instance.GetStoreData(PvPManager.Instance.TopRewardItem);
        ItemData curItemData = GameManager.Instance.ItemDatabase[sData._id];  
        EW_STORE_ITEM_TYPE type = MBoxManager.Instance.GetStoreItemType(sData, curItemData);
        EquipAttList curItemAttList = MBoxManager.Instance.GetAttList(curItemData, type);
        ItemDetailController.Instance.ShowDetail(sData, curItemData, curItemAttList, MBoxManager.Instance.GetStoreItemScore(curItemAttList, curItemData), ItemDetailController.ItemDetailMode.MODE_PVP_RANK, false);
    }

    private void OnBtnGetRewardAllTimeClicked()
    {
        // Only the first pending index is claimed per click; SetRewardPanel enables the button
        // only while such indexes exist.
        if (PvPManager.Instance.AllTimeRewardRcvIndexes != null && PvPManager.Instance.AllTimeRewardRcvIndexes.Length > 0)
        {
            PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_ALLTIMEREWARD"));
            PvPManager.Instance.RequestAllTimeReward(PvPManager.Instance.AllTimeRewardRcvIndexes[0]);
        }
    }

    // 当周结算时，跳出的提示框
    void ClosePopup()
    {
        // Invoked by name from the week-ended popup; it selects the all-time tab's toggle and
        // closes the popup.
        _thisWeekTab.Value = false;
        _lastWeekTab.Value = false;
        _allTab.Value = true;
        PopupManager.Instance.Close();
    }

    // 排行榜上的奖励列表
    void fillData(IUIListObject itemObject, int itemIndex)
    {
        PvPRankRewardItem item = itemObject.gameObject.GetComponent<PvPRankRewardItem>();
        // List index 0 maps to reward entry 1.
        item.setRewardData(itemIndex + 1);
    }

    void freeData(IUIListObject itemObject, int itemIndex)
    {
        
    }

    // 三个不同的选项卡接口实现
    // 本周排行接口
    void clickThisWeek()
    {
        // Once the week has ended, both week tabs show a popup instead of switching.
        if(PvPManager.Instance.IsWeekEnded)
        {
            PopupManager.Instance.ShowGeneralPopup(LanguageTextManager.GetString("IDS_PVP_TOURNAMENT_END"),
                LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePopup");
            return;
        }
        // Tapping the tab already shown does nothing, so data is not re-requested.
        if(_tabIndex == 1)
            return;

        _slideBar.show(true);
        _tabIndex = 1;
        SetRewardPanel();

        fillSelfData();
        _endText.Hide(true);
        _timer.hide(false);
        _selfController.gameObject.SetActive(true);
        // Reloads the page held in _page, not page 0.
        requestGCName();
        SetupBtnLink();
    }

    // 全部排行接口
    void clickAll()
    {
        // This tab has no week-ended check because it is the one left usable after the week ends.
        if(_tabIndex == 2)
            return;

        _slideBar.show(false);
        _tabIndex = 2;

        SetRewardPanel();

        fillSelfData();
        _selfController.gameObject.SetActive(true);
        requestAllGCName();
        SetupBtnLink();
    }

    // 上周排行接口
    void clickLastWeek()
    {
        if(PvPManager.Instance.IsWeekEnded)
        {
            PopupManager.Instance.ShowGeneralPopup(LanguageTextManager.GetString("IDS_PVP_TOURNAMENT_END"),
                LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePopup");
            return;
        }
        if(_tabIndex == 0)
            return;
        
        _slideBar.show(false);
        _tabIndex = 0;
        SetRewardPanel();

        _endText.Hide(false);
        _timer.hide(true);
        // The self row is hidden because fillSelfData has no branch for last week.
        _selfController.gameObject.SetActive(false);
        requestLastGCName();
        SetupBtnLink();
    }


    public GameObject _rewardWeek;
    public GameObject _rewardAllTime;
    public GameObject _rewardCongrats;
    public UIButton _btnGetRewardAllTime;
    public SpriteText _txtAllTimeRewardCurScore;
    public SpriteText _txtAllTimeRewardCurRank;
    public SpriteText _txtAllTimeRewardCurBonus;
    public SpriteText _txtCongrats;

    public GCUI _gcUI;

    public void SetRewardPanel()
    {
        // For all time, a pending claim index wins over the current progress index. -1 leaves all
        // three panels as they were, and -2 means everything was received, so the congrats panel
        // shows. Any other value indexes the demand and count arrays; for example, pending [3, 5]
        // gives curIdx 3 with the claim button enabled.
        if (_tabIndex == 2)
        {
            int curIdx = -1;
            if (PvPManager.Instance.AllTimeRewardRcvIndexes != null && PvPManager.Instance.AllTimeRewardRcvIndexes.Length > 0)
            {
                Logger.log(LOG_TYPE.PvPLobby, "SetRewardPanel " + PvPManager.Instance.AllTimeRewardRcvIndexes[0]);
                curIdx = PvPManager.Instance.AllTimeRewardRcvIndexes[0];
            }
            else
            {
                Logger.log(LOG_TYPE.PvPLobby, "SetRewardPanel " + PvPManager.Instance.AllTimeRewardCurIndex);
                curIdx = PvPManager.Instance.AllTimeRewardCurIndex;
            }

            if(curIdx != -1)
            {
                if (curIdx == -2)
                {
                    Logger.log(LOG_TYPE.PvPLobby, "all received");
                    _rewardAllTime.SetActive(false);
                    _rewardWeek.SetActive(false);
                    _rewardCongrats.SetActive(true);
                }
                else
                {
                    _txtAllTimeRewardCurScore.Text = (PvPManager.Instance.AllTimeRewardDemandScore[curIdx]).ToString();
                    _txtAllTimeRewardCurRank.Text = (PvPManager.Instance.AllTimeRewardDemandRank[curIdx]).ToString();
                    _txtAllTimeRewardCurBonus.Text = string.Format(LanguageTextManager.GetString("IDS_PVP_RANK_MBOX_FREE"),PvPManager.Instance.AllTimeRewardCount[curIdx].ToString());

                    if (PvPManager.Instance.AllTimeRewardRcvIndexes != null && PvPManager.Instance.AllTimeRewardRcvIndexes.Length > 0)
                    {
                        _btnGetRewardAllTime.controlIsEnabled = true;
                    }
                    else
                    {
                        _btnGetRewardAllTime.controlIsEnabled = false;
                    }
                    _rewardAllTime.SetActive(true);
                    _rewardWeek.SetActive(false);
                    _rewardCongrats.SetActive(false);
                }
            }
        }
        else
        {
            _rewardAllTime.SetActive(false);
            _rewardWeek.SetActive(true);
            _rewardCongrats.SetActive(false);
        }
    }

    // 设置奖励的图标
    void setIcon()
    {
        // Old icon and mask are found by child name and detached before Destroy, because Destroy
        // is deferred to the frame's end and the new children reuse the same names.
        Transform old = _iconAnchor.Find("icon");
		if(null != old)
		{
			old.parent = null;
			Destroy(old.gameObject);
		}
        Transform oldMask = _iconAnchor.Find("mask");
		if(null != oldMask)
		{
			oldMask.parent = null;
			Destroy(oldMask.gameObject);
		}

        StoreData storeData = StoreDataManager.Instance.GetStoreData(PvPManager.Instance.TopRewardItem);
        GameObject iconPrefab = Instantiate(storeData.StoreIcon) as GameObject;
        iconPrefab.name = "icon";
        iconPrefab.transform.parent = _iconAnchor;
        iconPrefab.transform.localPosition = new Vector3(0, 0, -1);
        iconPrefab.transform.localScale=new Vector3(1,1,1);

        ItemData itemData = GameManager.Instance.ItemDatabase[PvPManager.Instance.TopRewardItem];
        GameObject iconPrefabMask = Instantiate(itemData.MaskPrefab) as GameObject;
        iconPrefabMask.name = "mask";
        iconPrefabMask.transform.parent = _iconAnchor;
        // The mask sits at z -1.1, just in front of the icon at -1.
        iconPrefabMask.transform.localPosition = new Vector3(0, 0, -1.1f);
        iconPrefabMask.GetComponent<PackedSprite>().Color = itemData._maskColor;
        iconPrefabMask.transform.localScale=new Vector3(1,1,1);
    }
    // Update is called once per frame

    void Update () 
    {
        // A swipe is evaluated on releasing button 0 after a press on _listBtn, and never while a
        // request is loading.
        if(!_isLoading && _isPressed && Input.GetMouseButtonUp(0))
        {
            if(Input.touchCount == 1)
            {
                _startPos.x = Input.touches[0].position.x - _startPos.x;
                _startPos.y = Input.touches[0].position.y - _startPos.y;
            }
            
            // Keeps the slope division below from dividing by zero.
            if(_startPos.x == 0)
                _startPos.x = 0.1f;
            
            _startPos.x = Mathf.Abs(_startPos.x);
            
            // Steep swipes only: |dy/dx| above 1.7. For example, dx 20 and dy 50 give 2.5, so
            // upward goes to the next page and downward to the previous one.
            if(_startPos.y/ _startPos.x > 1.7)
            {
                changePage(true);
            }
            else if(_startPos.y/ _startPos.x < -1.7)
            {
                changePage(false);
            }
            _isPressed = false;
        }

        // Closes the text popup opened by the request methods once loading finishes.
        if(_isLoading && _gcUI.IsFinishLoading)
        {
            _isLoading = false;
            PopupManager.Instance.Close();
        }

        // Escape closes the board only while leaderboards are showing and the compare view is not.
        if(Input.GetKeyUp(KeyCode.Escape) && HomeUIController.Instance && HomeUIController.Instance.isShowingLeaderBoards && !HomeUIController.Instance.isShowingCompare)
        {
            hide();
        }
    }

    void onMoveOnRank()
    {
        // The start point is recorded only for a single touch.
        if(Input.touchCount == 1)
        {
            _startPos.x = Input.touches[0].position.x;
            _startPos.y = Input.touches[0].position.y;
        }
        _isPressed = true;
    }

    void OnDestroy()
    {
        _instance = null;
        _rewardList.EventFillData -= fillData;
        _rewardList.EventFreeData -= freeData;
    }

    public bool isShow()
    {
        return _isShow;
    }
    // Update倒计时结束时调用
    public void onCountDownTimeUp(TimerController sender, int passTime)
    {
        // When the countdown ends, the timer is swapped for the end text.
        _timer.hide(true);
        _endText.Hide(false);
    }

    // 显示排行榜
    public void show(int rewardNumber)
    {
        _isShow = true;
        _rewardList.ClearList(true);
        // Capped by both counts; for example, RankRewardNumber 5 and a table of 8 give 4 list
        // entries.
        _rewardList.Init(Mathf.Min(PvPManager.Instance.RankRewardNumber-1,PvPManager.Instance._dataList._rewardData.Length - 1), _listItemPrefab);
        _panel.BringIn();

        if(!PvPManager.Instance.IsWeekEnded)
        {
            requestGCName();
            _lastWeekTab.gameObject.SetActive(PvPManager.Instance.LastWeekScores!=null);
            // If there is no last-week data, handCtrl links straight to its original predecessor's
            // predecessor, both ways, skipping one step. Otherwise the original link is restored
            // in both directions.
            if(_origPrevHandCtrl == null)
                _origPrevHandCtrl = handCtrl._prevHandCtrl;
            if(PvPManager.Instance.LastWeekScores == null)
            {
                HandControl handCtrl1 = _origPrevHandCtrl._prevHandCtrl;
                handCtrl._prevHandCtrl = handCtrl1;
                handCtrl1._nextHandCtrl = handCtrl;
            }
            else
            {
                handCtrl._prevHandCtrl = _origPrevHandCtrl;
                _origPrevHandCtrl._prevHandCtrl._nextHandCtrl = _origPrevHandCtrl;
            }
            _thisWeekTab.Value = true;
            _lastWeekTab.Value = false;
            _allTab.Value = false;
            _tabIndex = 1;

            SetRewardPanel();

            _endText.Hide(true);
            _selfController.gameObject.SetActive(true);
            fillSelfData();
            setIcon();
        }
        else
        {
            // After the week ends, only the all-time tab stays and the week tabs are hidden.
            requestAllGCName();
            _thisWeekTab.Value = false;
            _lastWeekTab.Value = false;
            _lastWeekTab.gameObject.SetActive(false);
            _thisWeekTab.gameObject.SetActive(false);
            _allTab.Value = true;
            _tabIndex = 2;

            SetRewardPanel();

            _slideBar.show(false);
            _endText.Hide(false);
            _timer.hide(true);
            _selfController.gameObject.SetActive(true);
            fillSelfData();
        }
        // Runs after the tab values are set, because SetupBtnLink reads them to choose navigation.
        SetupBtnLink();
        if (HomeUIController.Instance)
        {
            HomeUIController.Instance.isShowingLeaderBoards = true;
        }
    }


    void SetupBtnLink()
    {
        // Takes the HandControl of whichever tab is on; if none is on, null is passed on.
        HandControl handCtrl = null;
        if (_thisWeekTab.Value)
        {
            handCtrl = _thisWeekTab.GetComponent<HandControl>();
            _back.GetComponent<ButtonLink>()._up = null;
            _back.GetComponent<ButtonLink>()._detailBtn = _detailBtn;

            this.handCtrl.DefaultBtn = _back.GetComponent<ButtonLink>();

        }
        else if (_lastWeekTab.Value)
        {
            handCtrl = _lastWeekTab.GetComponent<HandControl>();
            _back.GetComponent<ButtonLink>()._up = null;
            _back.GetComponent<ButtonLink>()._detailBtn = _detailBtn;

        }
        else if (_allTab.Value)
        {
            handCtrl = _allTab.GetComponent<HandControl>();
            _back.GetComponent<ButtonLink>()._detailBtn = null;
            _back.GetComponent<ButtonLink>()._up = _btnGetRewardAllTime.GetComponent<ButtonLink>();

        }

        // While PopupManager is saving control, the target is stored in SaveControl instead of
        // being made current.
        if (PopupManager.Instance.IsSaveControl)
        {
            PopupManager.Instance.SaveControl = handCtrl;
        }
        else
        {
            IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;
        }
    }
    // 填充当前玩家在排行榜中的数据
    void fillSelfData()
    {
        // Stored ranks are zero-based and shown one-based, so Rank 0 displays as 1. For all time,
        // the row hides when rank is not positive or score is negative.
        if(_tabIndex == 1)
        {
            _selfController.gameObject.SetActive(true);
            _selfController.setRank(PvPManager.Instance.Rank + 1, false, false);
            _selfController.setScore(PvPManager.Instance.Score);
        }
        else if(_tabIndex == 2)
        {
            if(PvPManager.Instance.AllTimeRank <= 0 || PvPManager.Instance.AllTimeScore < 0)
            {
                _selfController.gameObject.SetActive(false);
            }
            else
            {
                _selfController.gameObject.SetActive(true);
                _selfController.setRank(PvPManager.Instance.AllTimeRank + 1, false, false);
                _selfController.setScore(PvPManager.Instance.AllTimeScore);
            }
        }
    }

    public void changePage(bool isAdd)
    {
        // Only the this-week tab pages.
        if(_tabIndex == 0 || _tabIndex == 2)
            return;

        if(isAdd)
        {
            // The last page index is ceil(length / 10) − 1; for example, 25 scores give pages 0 to
            // 2.
            if(_page >= Mathf.CeilToInt(PvPManager.Instance.Scores.Length/10.0f) - 1)
                return;
            _page++;
        }
        else
        {
            if(_page == 0)
                return;
            _page--;
        }

        // Slider fraction: with 25 scores, page 1 gives 1 / 2 = 0.5. A single page never reaches
        // here, since both guards return first.
        _slideBar.Value = _page / (Mathf.Ceil(PvPManager.Instance.Scores.Length/10.0f) - 1);
        PvPManager.Instance.requestGCName(_page, MAX_NUMBER);

        fillData();
    }
    // 填充中间列表
    public void fillData()
    {
        if(PvPManager.Instance.Scores == null)
            return;

        // Shows a window of ten scores; for example, page 2 of 25 shows indexes 20 to 24 as ranks
        // 21 to 25 and hides rows 5 to 9.
        int index = _page * MAX_NUMBER;
        int maxIndex = index + 10;
        if(maxIndex > PvPManager.Instance.Scores.Length)
            maxIndex = PvPManager.Instance.Scores.Length;

        int i = 0;
        for(;index < maxIndex;++index, ++i)
        {
            _itemControllers[i].gameObject.SetActive(true);
            _itemControllers[i].setScore(PvPManager.Instance.Scores[index]);
            _itemControllers[i].setRank(index + 1, true, false);
        }
        for(;i<MAX_NUMBER;++i)
        {
            _itemControllers[i].gameObject.SetActive(false);
        }
    }

    // 填充上周列表
    public void fillLastWeekData()
    {
        if(PvPManager.Instance.LastWeekScores == null)
            return;

        // Last week shows only the top ten, with no paging.
        int num = MAX_NUMBER;
        if(num > PvPManager.Instance.LastWeekScores.Length)
            num = PvPManager.Instance.LastWeekScores.Length;

        int i = 0;
        for(;i < num; ++i)
        {
            _itemControllers[i].gameObject.SetActive(true);
            _itemControllers[i].setScore(PvPManager.Instance.LastWeekScores[i]);
            _itemControllers[i].setRank(i + 1, true, false);
        }
        for(;i<MAX_NUMBER;++i)
        {
            _itemControllers[i].gameObject.SetActive(false);
        }
    }

    
    // 填充全部排行列表
    public void fillAllTimeData()
    {
        if(PvPManager.Instance.AllTimeScores == null)
            return;
        
        int num = MAX_NUMBER;
        if(num > PvPManager.Instance.AllTimeScores.Length)
            num = PvPManager.Instance.AllTimeScores.Length;
        
        int i = 0;
        for(;i < num; ++i)
        {
            _itemControllers[i].gameObject.SetActive(true);
            _itemControllers[i].setScore(PvPManager.Instance.AllTimeScores[i]);
            // The third argument is true only for all-time rows.
            _itemControllers[i].setRank(i + 1, true, true);
        }
        for(;i<MAX_NUMBER;++i)
        {
            _itemControllers[i].gameObject.SetActive(false);
        }
    }
    
    // 获取排行榜信息
    private bool _isLoading;
    /// <summary>
    /// Each request opens a popup, sets _isLoading (which blocks swipes until Update sees _gcUI
    /// finish) and fills rows at once from the data PvPManager currently holds.
    /// </summary>
    void requestGCName()
    {
        PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_RANK"));
        PvPManager.Instance.requestGCName(_page, MAX_NUMBER);
        _isLoading = true;
        fillData();
    }
    
    // 获取历史排行榜信息
    void requestAllGCName()
    {
        PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_RANK"));
        PvPManager.Instance.requestAllTimeGCName();
        _isLoading = true;
        fillAllTimeData();
    }

    // 获取上次排行榜信息
    void requestLastGCName()
    {
        PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_RANK"));
        PvPManager.Instance.requestLastGCName();
        _isLoading = true;
        fillLastWeekData();
    }

    // 隐藏排行榜
    public void hide()
    {
        // Reached from the back button, by name, and from Escape; it clears the shared leaderboard
        // flag and brings back the PvP UI and the status bar.
        HomeUIController.Instance.isShowingLeaderBoards = false;
        _isShow = false;
        _panel.Dismiss();
        PvPUIController.Instance.show();
        HomeStatesBarController.Instance.Show(true);
    }
}
