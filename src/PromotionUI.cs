/*
 * Holds the widgets of one discounted value and refreshes them. onAttch scales the original int or
 * float by a ratio, combined with _additonalOff, and writes an off-percentage label, then calls
 * onChange. onChange updates the countdown, flags, off text and number for a remaining time. A
 * negative time means expired: flags and the timer hide, and the number reverts to the original
 * value. The owner assigns the widgets after construction.
 */
using UnityEngine;
using System.Collections.Generic;

public class PromotionUI
{
    public SpriteText _timer;
    public SpriteText _offText;
    public SpriteText _number;
    public int _originalInt;
    public float _originalFloat;
    public List<SpriteBase> _flags = new List<SpriteBase>();
    public List<SpriteText> _flagTexts = new List<SpriteText>();

    private float _value;
    /// <summary>
    /// Multiplied into every ratio that onAttch receives; in special mode it alone sets the off
    /// text after timeout.
    /// </summary>
    public float _additonalOff = 1;
    private float _ratio = 1;
    public string _addtionStr;
    public bool _isFloat;
    public bool _isSpaciel;
    public string _additionalOffText;
    
    public PromotionUI(int oriInt,float oriFloat,bool isFloat = false,SpriteText number = null)
    {
        _originalInt = oriInt;
        _originalFloat = oriFloat;
        _isFloat = isFloat;
        _number = number;
        _additionalOffText = LanguageTextManager.GetString("IDS_SALE_OFF");
    }
    
    /// <summary>
    /// Example: ratio 0.8, _additonalOff 1 and original int 50 give _value 40 and an off text of
    /// "20% " plus the suffix; a ratio above 1 prints the ratio itself, so 1.5 shows "150% ".
    /// </summary>
    public void onAttch(int time,float ratio)
    {
        ratio *= _additonalOff;
        _ratio = ratio;
        if(_isFloat)
        {
            _value = _originalFloat * ratio;
        }
        else
        {
            _value = _originalInt * ratio;
            // Scaled integers below 1 get one added, so 1 × 0.5 = 0.5 becomes 1.5 and displays as
            // 1, keeping a non-zero count.
            if(_value < 1)
                ++_value;
        }
        if(_offText != null)
        {
            if(ratio > 1)
            {
                _offText.Text = ((int)(ratio * 100)).ToString() + "% " + _additionalOffText;
            }
            else
            {
                _offText.Text = ((int)((1 - ratio) * 100)).ToString() + "% " + _additionalOffText;
            }
        }
        onChange(time);
    }
    
    public void addFlag(SpriteBase sb)
    {
        _flags.Add(sb);
    }
    
    public void addText(SpriteText st)
    {
        _flagTexts.Add(st);
    }
    
    public void onChange(int time)
    {
        // Time is in seconds; zero still counts as running.
        bool timeout = time < 0;
        if(_timer != null)
        {
            _timer.Text = getCountDownStr(time);
            _timer.Hide(timeout);
        }
        if(_flags != null)
        {
            foreach(SpriteBase sb in _flags)
            {
                sb.Hide(timeout);
            }
        }
        if(_flagTexts != null)
        {
            foreach(SpriteText st in _flagTexts)
            {
                st.Hide(timeout);
            }
        }
        if(_offText != null)
        {
            // Special mode keeps the off text visible: it shows the combined ratio while running
            // and only _additonalOff once expired.
            if(!_isSpaciel)
            {
                _offText.Hide(timeout);
            }
            else
            {
                _offText.Hide(false);
                _offText.Text = ((int)((1 - (timeout?_additonalOff:_ratio)) * 100)).ToString() + "%" + _additionalOffText;
            }
        }
        if(_number != null)
        {
            if(timeout)
            {
                if(_isFloat)
                {
                    _number.Text = _addtionStr + _originalFloat;
                }
                else
                {
                    _number.Text = _addtionStr + _originalInt;
                }
            }
            else
            {
                if(_isFloat)
                {
                    _number.Text = _addtionStr + _value;
                }
                else
                {
                    _number.Text = _addtionStr + ((int)_value);
                }   
            }   
        }
    }
    
    public void ondettch()
    {
    }
    
    /// <summary>
    /// Example: 3725 gives hour 1, then 125 gives min 2, producing "1:2"; minutes are not padded
    /// and seconds are dropped.
    /// </summary>
    private string getCountDownStr(int seconds)
    {
        int hour = seconds/3600;
        seconds %= 3600;
        int min = seconds/60;
        return hour + ":" + min;
    }
}
