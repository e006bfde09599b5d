/*
 * Drives one card in the dragon title list, showing a title's name, icon, progress and reward, and
 * letting the player claim it. FillData stores the title and rebuilds the card, replacing any
 * previous icon child. SetupFinishedMarkAndButton picks one of four states from the player's
 * DragonPoint and the award record: not reached, reached and claimable, reached and already
 * awarded, or reached with no points needed. Reward pays out, records the award, refreshes the
 * card into its finished state and saves.
 */
using UnityEngine;

public class DragonTitleItemController : MonoBehaviour
{
    public Transform _iconAnchor;
    public SpriteText _nameText;
    public PackedSprite _finishMark;
    public UIButton _actionButton;
    public SpriteText _awardText;
	public PackedSprite _dragonElementIcon;
	public PackedSprite _coinIcon;
	public SpriteText _countText;
	public SpriteText _dragonPointText;
    public PackedSprite[] elementIcons;
	public Color _disableColor;
    public PackedSprite _bg;

    /// <summary>
    /// The title currently shown; FillData sets it, and every later method reads it.
    /// </summary>
    private DragonTitleData _data;

    // Use this for initialization
    void Start()
    {
        _awardText.Text = LanguageTextManager.GetString("IDS_REWARD");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void FillData(DragonTitleData data)
    {
        _data = data;

        SetupItemCard();
		UpdateItemCard();
    }

    public void FreeData()
    {
        
    }
	
	void SetupItemCard()
    {
        _nameText.Text = LanguageTextManager.GetString(_data._name);

        // Icons are found by the name "icon" set below, so refilling a recycled card destroys the
        // old icon before adding the new one.
        Transform icon = _iconAnchor.Find("icon");
        if (null != icon)
        {
            Destroy(icon.gameObject);
        }

        GameObject prefab = Instantiate(_data.PicPrefab) as GameObject;
        prefab.name = "icon";
        prefab.transform.parent = _iconAnchor;
        // A z of -1 places the icon in front of the card's other sprites in local space.
        prefab.transform.localPosition = new Vector3(0,0,-1);

        SetupFinishedMarkAndButton();
    }

	void SetupFinishedMarkAndButton()
    {
		int point = GameManager.Instance.PlayerProfile.DragonPoint;
		
		// Every element icon is hidden first; at most one is shown again at the end, chosen by
		// ElementAwardLevel.
		foreach (PackedSprite icon in elementIcons)
		{
			icon.Hide(true);
		}
        bool showElementIcon = false;
        if (point >= _data._pointsNeed)
        {

            _bg.SetColor(Color.white);
            _dragonPointText.Text = "";
            // Reached and already awarded: only the finish mark stays visible.
            if (GameManager.Instance.IsTitleAwarded(_data._id))
            {
                _finishMark.Hide(false);
                _actionButton.Hide(true);
                _actionButton.controlIsEnabled = false;
                _awardText.Hide(true);
                _dragonElementIcon.Hide(true);
                _coinIcon.Hide(true);
                _countText.Hide(true);

            }
            else if (_data._pointsNeed > 0)
            {
                _finishMark.Hide(true);
                _actionButton.Hide(false);
                _actionButton.controlIsEnabled = true;
                _actionButton.scriptWithMethodToInvoke = this;
                _actionButton.methodToInvoke = "Reward";
                _awardText.Hide(false);

                // Element rewards win over soft currency here, as in Reward, so the preview
                // matches what is paid.
                if (_data._elementAwardCount > 0)
                {
                    showElementIcon = true;
                    _dragonElementIcon.Hide(true);
                    _coinIcon.Hide(true);
                    _countText.Hide(false);
                    _countText.Text = "X" + _data._elementAwardCount.ToString();
                }
                else
                {
                    _dragonElementIcon.Hide(true);
                    _coinIcon.Hide(false);
                    _countText.Hide(false);
                    _countText.Text = "X" + _data._scAwardCount.ToString();
                }
            }
            else
            {
                _finishMark.Hide(false);
                _actionButton.Hide(true);
                _actionButton.controlIsEnabled = false;
                _awardText.Hide(true);
                _dragonElementIcon.Hide(true);
                _coinIcon.Hide(true);
                _countText.Hide(true);
            }
        }
        else
        {
            _bg.SetColor(_disableColor);
            // Progress text such as "40/100" for 40 points of 100 needed; the background is dimmed
            // and the button is shown but disabled.
            _dragonPointText.Text = point.ToString() + "/" + _data._pointsNeed.ToString();

            _finishMark.Hide(true);
            _actionButton.Hide(false);
            _actionButton.controlIsEnabled = false;
            _awardText.Hide(false);

            if (_data._elementAwardCount > 0)
            {
                showElementIcon = true;
                _dragonElementIcon.Hide(true);
                _coinIcon.Hide(true);
                _countText.Hide(false);
                _countText.Text = "X" + _data._elementAwardCount.ToString();
            }
            else
            {
                _dragonElementIcon.Hide(true);
                _coinIcon.Hide(false);
                _countText.Hide(false);
                _countText.Text = "X" + _data._scAwardCount.ToString();
            }
        }
        if (showElementIcon)
        {
            // ElementAwardLevel is 1-based, so level 2 shows elementIcons[1].
            elementIcons[_data.ElementAwardLevel - 1].Hide(false);
        }
    }
	
	 public void UpdateItemCard()
    {
        SetupFinishedMarkAndButton();
    }
	
	/// <summary>
	/// Element rewards take priority here, as on the card, so data with
	/// both counts set pays the reward it shows.
	/// </summary>
	public void Reward()
    {
		if (_data._elementAwardCount > 0)
		{
			GameManager.Instance.PlayerProfile.PlayerInventory.ChangeElementCount(_data.ElementAwardLevel, _data._elementAwardCount);
		}
		else if (_data._scAwardCount > 0)
		{
			GameManager.Instance.PlayerProfile.AddSoftCurrency(_data._scAwardCount);
			PluginManager.Instance.trackGainSc("Renown_Point", _data._scAwardCount);
		}
		
		// The title is marked before the refresh so the card switches to the awarded branch and
		// the button cannot be pressed again.
		GameManager.Instance.MarkTitleBeAwarded(_data._id);
        UpdateItemCard();
        int curLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
        FlurryManager.Instance.SendEvent_RenownGetReward(curLevel, _data._id);
        // Saving comes after the payout and the award mark so both are stored together.
        GameManager.Instance.Save();
    }
}
