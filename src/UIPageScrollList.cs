using System;
using UnityEngine;

/// <summary>
/// Scroll list whose owner gives only a count and an item prefab: the list makes one item object per
/// index and asks the owner for each item's contents through EventFillData(item, index), handing the
/// contents back through EventFreeData before the items are cleared. Items made before EventFillData is
/// set are filled on the list's next frame, or at once by RefreshListItems.
/// CurIndex is the first index of the page shown; ScrollToItemIndex moves it, at once or over a time
/// given in seconds (AutoScrolling meanwhile), and with IsUseSound set every index passed calls
/// EventPlaySound.
/// </summary>
public class UIPageScrollList : UIScrollList
{
    public Action<IUIListObject, int> EventFillData;
    public Action<IUIListObject, int> EventFreeData;
    public Action EventPlaySound;

    // The pad control that owns this list, and the list button it highlighted last.
    public HandControl _handCtrl;
    public ButtonLink _curLink;

    /// <summary>
    /// The owner sets this when it puts the list back at its head; the list clears it on its next
    /// frame that is not spent scrolling, once the page is laid out.
    /// </summary>
    public bool IsReachHead = false;
    public bool IsUseSound = false;
    // The owner sets _isAutoScrollOffset while it runs an auto scroll whose landing item lies
    // IndexOffset rows past the page start; IndexOffset is set on the list in the scene.
    public bool _isAutoScrollOffset = false;
    public int IndexOffset = 0;

    private GameObject _itemPrefab;
    private bool _isFilled = true;

    // Index of the first item of the page; fractional while scrolling.
    private float _scrollPos = 0f;
    private float _scrollFrom = 0f;
    private float _scrollTo = 0f;
    private float _scrollTime = 0f;
    private float _scrollElapsed = 0f;
    private bool _autoScrolling = false;

    public bool AutoScrolling
    {
        get { return _autoScrolling; }
    }

    public int CurIndex
    {
        get { return Mathf.FloorToInt(_scrollPos); }
    }

    public void Init(int length, GameObject itemPrefab)
    {
        ClearList(true);
        _itemPrefab = itemPrefab;
        BuildItems(length);
    }

    /// <summary>
    /// Makes the list hold count items from the prefab given to Init; all items are made anew and the
    /// page goes back to the head.
    /// </summary>
    public void ResetListCount(int count)
    {
        ClearList(true);
        BuildItems(count);
    }

    public void RefreshListItems()
    {
        if (EventFillData != null)
        {
            FillItems();
        }
    }

    public override void ClearList(bool destroy)
    {
        if (_isFilled && EventFreeData != null)
        {
            for (int i = 0; i < Count; i++)
            {
                EventFreeData(GetItem(i), i);
            }
        }
        base.ClearList(destroy);
        _isFilled = true;
        _scrollPos = 0f;
        _autoScrolling = false;
    }

    public void ScrollToItemIndex(int index)
    {
        ScrollToItemIndex(index, 0f);
    }

    public void ScrollToItemIndex(int index, float scrollTime)
    {
        float target = Mathf.Clamp(index, 0, Mathf.Max(0, Count - 1));
        if (scrollTime <= 0f)
        {
            _scrollPos = target;
            _autoScrolling = false;
            return;
        }
        _scrollFrom = _scrollPos;
        _scrollTo = target;
        _scrollTime = scrollTime;
        _scrollElapsed = 0f;
        _autoScrolling = true;
    }

    void Update()
    {
        if (!_isFilled && EventFillData != null)
        {
            FillItems();
        }

        if (_autoScrolling)
        {
            int before = CurIndex;
            _scrollElapsed += Time.deltaTime;
            if (_scrollElapsed >= _scrollTime)
            {
                _scrollPos = _scrollTo;
                _autoScrolling = false;
            }
            else
            {
                _scrollPos = Mathf.Lerp(_scrollFrom, _scrollTo, _scrollElapsed / _scrollTime);
            }
            if (CurIndex != before && IsUseSound && EventPlaySound != null)
            {
                EventPlaySound();
            }
        }

        if (IsReachHead && !_autoScrolling)
        {
            IsReachHead = false;
        }
    }

    private void BuildItems(int count)
    {
        if (_itemPrefab == null)
        {
            if (count > 0)
            {
                Logger.log(LOG_TYPE.Normal, gameObject.name + ": no item prefab, the list stays empty");
            }
            return;
        }
        for (int i = 0; i < count; i++)
        {
            AddItem((GameObject)Instantiate(_itemPrefab));
        }
        _isFilled = false;
        if (EventFillData != null)
        {
            FillItems();
        }
    }

    private void FillItems()
    {
        _isFilled = true;
        for (int i = 0; i < Count; i++)
        {
            EventFillData(GetItem(i), i);
        }
    }
}
