/*
 * Shows a timed promotion. Promotion looks up its PromotionData by _promotionID, checks whether
 * the promotion is running, and shows or hides its anchor objects. It also drives a countdown
 * timer. Each PromotionValue keeps an original int or float and writes it to a label, scaled by
 * the promotion ratio while in time, along with an optional discount label. When the timer runs
 * out, onCountDownTimeUp flips the in-time state, refreshes every value and, if the promotion is
 * now running, restarts the timer.
 */
using UnityEngine;

[System.Serializable]
public class PromotionValue
{
    /// <summary>
    /// Empty or null formats become "{0}". Promotion.Awake runs this for each value, before Start
    /// formats any label.
    /// </summary>
    public void init()
    {
        if (string.IsNullOrEmpty(_format))
        {
            _format = "{0}";
        }

        if (string.IsNullOrEmpty(_offFormat))
        {
            _offFormat = "{0}";
        }
    }

    /// <summary>
    /// The original is always stored, but the label refreshes only when the value is int-typed;
    /// setOriginalFloat mirrors this for float-typed values.
    /// </summary>
    public void setOriginalInt(int number, bool isInTime, float ratio)
    {
        _originalInt = number;

        if (_isInt)
        {
            setNumber(isInTime, ratio);
        }
    }

    public void setOriginalFloat(float number, bool isInTime, float ratio)
    {
        _originalFloat = number;

        if (!_isInt)
        {
            setNumber(isInTime, ratio);
        }
    }

    public void setNumber(bool isInTime, float ratio)
    {
        // Without a number label nothing is written, though the stored originals remain readable
        // through the getters.
        if (_numberText == null)
        {
            return;
        }

        if (_isInt)
        {
            if (!isInTime)
            {
                _numberText.Text = string.Format(_format, _originalInt);
            }
            else
            {
                // Rounded to the nearest int: 99 at a ratio of 0.7 is 69.3 and shows 69.
                _numberText.Text = string.Format(_format, Mathf.RoundToInt(_originalInt*ratio));
            }
        }
        else
        {
            if (!isInTime)
            {
                _numberText.Text = string.Format(_format, _originalFloat);
            }
            else
            {
                // Not rounded, so the format string alone controls the decimals shown.
                _numberText.Text = string.Format(_format, _originalFloat*ratio);
            }
        }
    }

    /// <summary>
    /// Uses the same rounding as the label, so the returned number matches what is displayed. Note
    /// the argument order (ratio, isInTime), the reverse of setNumber.
    /// </summary>
    public int getCurrentInt(float ratio, bool isInTime)
    {
        if(isInTime)
        {
            return  Mathf.RoundToInt(_originalInt*ratio);
        }
        return (int)_originalInt;
    }
    public float getCurrentFloat(float ratio, bool isInTime)
    {
        if (isInTime)
        {
            return (float)(_originalFloat * ratio);
        }

        return (float)_originalFloat;
    }
	
	public void setOff(bool isInTime, float ratio)
	{
		if(_offText == null)
		{
			return;
		}
		
		if(isInTime)
		{
			// The label shows the discount as a percent: a ratio of 0.7 gives "30%". The number the
			// player pays is still the original times the ratio.
			_offText.Text = string.Format(_offFormat, Mathf.RoundToInt((1f - ratio)*100).ToString()+"%");
		}
		else
		{
			// Outside the promotion window the discount label is blanked.
			_offText.Text = string.Empty;
		}
	}

    private float _originalFloat;
    private int _originalInt;
    /// <summary>
    /// Chooses which stored original drives the label and which setter refreshes it.
    /// </summary>
    public bool _isInt = true;
    public string _format = "{0}";
    public string _offFormat = "{0}";
    public SpriteText _numberText;
	public SpriteText _offText;
}


public class Promotion : MonoBehaviour, CountDownCallBack
{	
    public GameObject[] _hideAnchors;
    public TimerController _timer;
    public PromotionValue[] _values;
    public string _promotionID;

    /// <summary>
    /// Filled lazily by the Data getter on first use.
    /// </summary>
    private PromotionData _data;
    private bool _isHide;
    private bool _isInTime;

    public bool IsInTime
    {
        get
        {
            return _isInTime;
        }
    }
    public PromotionData Data
    {
        get
        {
            if (_data == null)
            {
                _data = PromotionManager.Instance.getPromotionData(_promotionID);
            }
            return _data;
        }
    }

    public bool IsHide
    {
        get
        {
            return _isHide;
        }
        set
        {
            // Anchors change only when the value changes. Because _isHide starts false, a first
            // assignment of false leaves the anchors in their scene state.
            if (_isHide == value)
            {
                return;
            }
            _isHide = value;
            foreach (GameObject obj in _hideAnchors)
            {
                obj.SetActive(!_isHide);
            }

        }
    }
    void Awake()
    {
        foreach (PromotionValue value in _values)
        {
            value.init();
        }
    }
    // Use this for initialization
    void Start()
    {
        _data = Data;

        _isInTime = Data.isInTime();

		MainMenuController.Instance.CheckMBoxHintState();
		
        // Outside the promotion the anchors and the timer text are hidden.
        IsHide = !_isInTime;
        _timer.HideText(IsHide);
        int seconds = Data.getLeftTime();
        // A zero left time starts no timer, so onCountDownTimeUp never fires. Abs turns a negative
        // count into a positive duration.
        if (seconds != 0)
        {
            _timer.Format = TimerController.TimeFormat.hour_min_second;
            _timer.startTimer(Mathf.Abs(seconds));            
        }
		
        foreach (PromotionValue value in _values)
        {
            value.setOff(_isInTime, Data._ratio);
            value.setNumber(_isInTime, Data._ratio);            
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        // Stops the countdown when this object goes away.
        _timer.stop();
    }
    public void setOriginalInt(int number, int index)
    {
        PromotionValue value = _values[index];
        // Passes this promotion's current in-time state and ratio, so the label matches the state
        // at the moment of the call.
        value.setOriginalInt(number, _isInTime, Data._ratio);
    }

    public int getCurrentInt(int index)
    {
        return _values[index].getCurrentInt(Data._ratio, _isInTime);
    }

    public float getCurrentFloat(int index)
    {
        return _values[index].getCurrentFloat(Data._ratio, _isInTime);
    }
    public void setOriginalFloat(float number, int index)
    {
        PromotionValue value = _values[index];
        value.setOriginalFloat(number, _isInTime, Data._ratio);
    }

    #region CountDownCallBack implementation
    public void onCountDownTimeUp(TimerController sender, int passTime)
    {
        // Each timeout toggles the state. Leaving the promotion hides the anchors and starts no
        // timer. Entering it shows the anchors and restarts the timer with the full EndTime minus
        // StartTime span, not the remaining time.
        _isInTime = !_isInTime;
		MainMenuController.Instance.CheckMBoxHintState();
 
        foreach (PromotionValue value in _values)
        {
            value.setNumber(_isInTime, Data._ratio);
			value.setOff(_isInTime, Data._ratio);
        }

        IsHide = !_isInTime;
        _timer.HideText(IsHide);
        if (_isInTime)
        {
            int seconds = (int)(Data.EndTime.Subtract(Data.StartTime).TotalSeconds);
            _timer.startTimer(seconds);
        }
    }
    #endregion
    public PromotionValue getPromotionValue(int index)
    {
        return _values[index];
    }
}
