/*
 * Fills and shows a one-time recommended in-app purchase offer. Setup wires both buttons from
 * configs. It takes the pack name, currency content, countdown and description text from a
 * StoreData entry, and replaces the anchored icon with a new copy of the store icon. Show and
 * Close only bring in and dismiss the panel, so Setup should run before Show.
 */
using UnityEngine;

public class IapOneTimeRecommendPopupController : MonoBehaviour 
{
	public UIPanel _panel;
    public UIButton _leftButton;
    public UIButton _rightButton;
    public SpriteText _packNameText;
    public SpriteText _packContentText;
    public SpriteText _descText;
    public SpriteText _timeCountDownText;
    public Transform _iconAnchor;
    
	private static IapOneTimeRecommendPopupController _instance = null;
    public static IapOneTimeRecommendPopupController Instance
    {
        get
        {
            // The second test uses Unity's object truth check, which also catches a destroyed
            // instance. A new search then runs, and it returns null if no popup exists in the
            // scene.
            if (_instance == null ||  !_instance)
            {
                _instance = FindObjectOfType(typeof(IapOneTimeRecommendPopupController)) as IapOneTimeRecommendPopupController;
            }
            return _instance;
        }
    }
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	    
	}

    public void Setup(ButtonConfig leftConfig, ButtonConfig rightConfig, StoreData recommendIapStoreData)
    {
        _leftButton.scriptWithMethodToInvoke = leftConfig.script;
        _leftButton.methodToInvoke = leftConfig._method;
        _leftButton.Text = leftConfig._text;
        _rightButton.scriptWithMethodToInvoke = rightConfig.script;
        _rightButton.methodToInvoke = rightConfig._method;
        _rightButton.Text = rightConfig._text;

        string itemNameString = LanguageTextManager.GetString(recommendIapStoreData._displayName);
        _packNameText.Text = itemNameString;

        string costItemNameString = string.Empty;
        // Gems are checked before coins. The chosen localized string is used as the format
        // pattern, and the amount is inserted into it. If both counts are zero, the pattern is
        // empty and the content text ends up empty.
        if (recommendIapStoreData.IapCost._hcCount > 0)
        {
            costItemNameString = LanguageTextManager.GetString("IDS_NAME_GEMS");
        }
        else if (recommendIapStoreData.IapCost._scCount > 0)
        {
            costItemNameString = LanguageTextManager.GetString("IDS_NAME_COINS");
        }
        // Adds both counts, so a cost of 0 gems and 1500 coins gives 1500, formatted by
        // GetSplitNumberString.
        int count = recommendIapStoreData.IapCost._hcCount + recommendIapStoreData.IapCost._scCount;
        string costAmountString = StringUtils.GetSplitNumberString(count);
        string packContentString = string.Format(costItemNameString, costAmountString);
        _packContentText.Text = packContentString;
        string timeString = LanguageTextManager.GetString("IDS_LIMIT") + TimeUtils.GetTimeStringForIapCountDown(recommendIapStoreData._justOneTimeRecommendIapDuration);
        _timeCountDownText.Text = timeString;
        _descText.Text = LanguageTextManager.GetString("IDS_RECOMMEND_IAP_POPUP_TIME_LIMIT");

        // The old icon is destroyed but not detached, so it stays under the anchor until the end
        // of the frame.
        Transform iconTransform =  _iconAnchor.Find("icon");
        if (null != iconTransform)
        {
            Object.Destroy(iconTransform.gameObject);
        }

        GameObject iapPackIconGameObject = Object.Instantiate(recommendIapStoreData.StoreIcon) as GameObject;
        iapPackIconGameObject.name = "icon";
        iapPackIconGameObject.transform.parent = _iconAnchor;
        iapPackIconGameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
    }

    public void Show()
    {
        _panel.BringIn();
    }

    public void Close()
    {
        _panel.Dismiss();
    }

}
