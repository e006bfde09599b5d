/*
 * One calendar card in the daily bonus list. FillData stores the reward and the state flags, then
 * rebuilds the card: amount text, day label, combo mark, a fresh icon instance and the highlight.
 * The label checks today first, then last day, then the plain day text. The two colour tag strings
 * wrap the text so the day number stands out from the words around it.
 */
using UnityEngine;

public class ItemDailyBonusCard : MonoBehaviour {

    public SpriteText _amount;
    public SpriteText _dayText;
    public PackedSprite _highLight;
    public PackedSprite _comboMark;
    public Transform _iconAnchor;

    public string _textColorTagOne;
    public string _textColorTagTwo;

    /// <summary>
    /// State saved by FillData and read by SetupItem, Update and RefreshHighlight.
    /// </summary>
    DailyBonusData _data;
    int _day;
    bool _isToDay;
    bool _isDailyBonusCombo;
    bool _isLastDay;

    GameObject _itemIcon;

    public void FillData(DailyBonusData data, int day, bool isToDay, bool isDailyBonusCombo, bool isLastDay)
    {
        _data = data;
        _day = day;
        _isToDay = isToDay;
        _isDailyBonusCombo = isDailyBonusCombo;
        _isLastDay = isLastDay;
        SetupItem();
    }

    public void FreeData()
    {
    }
	
	/// <summary>
	/// While this is today's card, reapplies the highlight's own colour every frame.
	/// </summary>
	void Update ()
	{
		if (_isToDay)
		{
			_highLight.SetColor(_highLight.color);
		}
	}
	
    void SetupItem()
    {
        // Amount is shown as "x" plus the number, so 50 becomes "x50".
        _amount.Text = "x"+_data._amount;
        if (_isToDay)
        {
            _dayText.Text = _textColorTagTwo + LanguageTextManager.GetString("IDS_TODAY");
        }
        else if(_isLastDay)
        {
            // Last-day cards put day minus one into IDS_DAILY_DAY_MORE, so day 8 shows 7. The
            // number is wrapped in tag two and the text switches back to tag one.
            string tempString = _textColorTagTwo + (_day - 1).ToString() + _textColorTagOne;

            _dayText.Text = _textColorTagOne + string.Format(LanguageTextManager.GetString("IDS_DAILY_DAY_MORE"), tempString);
        }
        else
        {
            string tempString = _textColorTagTwo + _day.ToString() + _textColorTagOne;
            
            _dayText.Text = _textColorTagOne + string.Format(LanguageTextManager.GetString("IDS_DAILY_DAY"), tempString);
        }
        if (_isDailyBonusCombo)
        {
            _comboMark.Hide(false);
        }
        else
        {
            _comboMark.Hide(true);
        }

        // Destroys the previous icon first, so refilling a reused card does not stack icons.
        if (_itemIcon != null)
        {
            Destroy(_itemIcon);
        }

        // The new icon is parented to the anchor at local z of -1; with no thumbnail prefab the
        // card has no icon.
        if (_data._thumPrefab != null)
        {
            GameObject icon = Instantiate(_data._thumPrefab) as GameObject;
            icon.transform.parent = _iconAnchor;
            icon.transform.localPosition = new Vector3(0, 0, -1);
            _itemIcon = icon;
        }
        RefreshHighlight();
    }

    /// <summary>
    /// Hides the highlight unless this is today's card, and plays or stops its Animation to match;
    /// the highlight object must carry an Animation component.
    /// </summary>
    public void RefreshHighlight()
    {
        _highLight.Hide(!_isToDay);
        if (_isToDay)
        {
            _highLight.gameObject.GetComponent<Animation>().Play();
        }
        else
        {
            _highLight.gameObject.GetComponent<Animation>().Stop();
        }
    }
}
