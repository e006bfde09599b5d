/*
 * Configures a reusable popup with up to four buttons (left, middle action, right, close), three
 * message lines, an item count and an item icon. Each ConfigPopUp overload sets every one of these
 * parts and blanks or hides what its layout does not use, so nothing from an earlier configuration
 * stays visible. A button is always shown and enabled together, or hidden and disabled together.
 * When pressed, it invokes the named method on the given script. Each overload ends by calling
 * SetIcon on the hand control, and most overloads first pick that control's default link.
 */
using UnityEngine;

public class GeneralPopupControl : MonoBehaviour 
{
    public SpriteText _message;
    public SpriteText _upperMessage;
    public SpriteText _lowerMessage;
    public SpriteText _itemCountText;
    public Transform _itemIconAnchor;
    public UIButton _actionButton;
    public UIButton _leftButton;
    public UIButton _rightButton;
    public UIButton _closeButton;
    public HandControl _handControl;
    /// <summary>
    /// Default pad targets: _confirm is used when the left button is shown and _mid otherwise.
    /// </summary>
    public ButtonLink _mid;
    public ButtonLink _confirm;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    /// <summary>
    /// Single-button layout: only the middle action button is shown, and the pad defaults to it.
    /// </summary>
    public void ConfigPopUp(string message, string buttonText, MonoBehaviour script, string method)
    {
        _message.Text = message;

        _actionButton.Text = buttonText;
        _actionButton.scriptWithMethodToInvoke = script;
        _actionButton.methodToInvoke = method;
        _actionButton.Hide(false);
        _actionButton.controlIsEnabled = true;

        _upperMessage.Text = string.Empty;
        _lowerMessage.Text = string.Empty;
        _itemCountText.Text = string.Empty;
        // Detaching before Destroy matters because Unity defers destruction to the end of the
        // frame. Once detached, the old icon is no longer a child of the anchor, so a lookup of
        // "icon" in the same frame finds only a newly added one.
        Transform iconTransform = _itemIconAnchor.FindChild("icon");
        if (null != iconTransform)
        {
            iconTransform.parent = null;
            GameObject.Destroy(iconTransform.gameObject);
        }

        _handControl.DefaultBtn = _mid;

        _leftButton.Hide(true);
        _leftButton.controlIsEnabled = false;

        _rightButton.Hide(true);
        _rightButton.controlIsEnabled = false;

        _closeButton.Hide(true);
        _closeButton.controlIsEnabled = false;
        _handControl.SetIcon();
    }

    /// <summary>
    /// A null midButtonConfig hides the action button, and a null closeButtonConfig hides the close
    /// button. The close button's text is not changed here, only its target.
    /// </summary>
    public void ConfigPopUp(string message, ButtonConfig midButtonConfig, ButtonConfig closeButtonConfig)
    {
        _message.Text = message;
        if (_handControl == null)
        {
            Debug.Log(base.gameObject.name);
        }
        _handControl.DefaultBtn = _mid;
        if (midButtonConfig != null)
        {
            _actionButton.Text = midButtonConfig._text;
            _actionButton.scriptWithMethodToInvoke = midButtonConfig.script;
            _actionButton.methodToInvoke = midButtonConfig._method;
            _actionButton.Hide(false);
            _actionButton.controlIsEnabled = true;
        }
        else
        {
            _actionButton.Text = string.Empty;
            _actionButton.Hide(true);
            _actionButton.controlIsEnabled = false;
        }

        _upperMessage.Text = string.Empty;
        _lowerMessage.Text = string.Empty;
        _itemCountText.Text = string.Empty;
        Transform iconTransform = _itemIconAnchor.FindChild("icon");
        if (null != iconTransform)
        {
            iconTransform.parent = null;
            GameObject.Destroy(iconTransform.gameObject);
        }

        _leftButton.Hide(true);
        _leftButton.controlIsEnabled = false;
        _rightButton.Hide(true);
        _rightButton.controlIsEnabled = false;
        if (closeButtonConfig != null)
        {
            _closeButton.Hide(false);
            _closeButton.controlIsEnabled = true;
            _closeButton.scriptWithMethodToInvoke = closeButtonConfig.script;
            _closeButton.methodToInvoke = closeButtonConfig._method;
        }
        else
        {
            _closeButton.Hide(true);
            _closeButton.controlIsEnabled = false;
        }

        _handControl.SetIcon();
    }
    /// <summary>
    /// Message-only layout: every button is hidden, and the hand control's default link is left as
    /// it was.
    /// </summary>
    public void ConfigPopUp(string message)
    {
        _message.Text = message;

        _actionButton.Text = string.Empty;
        _actionButton.Hide(true);
        _actionButton.controlIsEnabled = false;

        _upperMessage.Text = string.Empty;
        _lowerMessage.Text = string.Empty;
        _itemCountText.Text = string.Empty;
        Transform iconTransform = _itemIconAnchor.FindChild("icon");
        if (null != iconTransform)
        {
            iconTransform.parent = null;
            GameObject.Destroy(iconTransform.gameObject);
        }

        _leftButton.Hide(true);
        _leftButton.controlIsEnabled = false;

        _rightButton.Hide(true);
        _rightButton.controlIsEnabled = false;

        _closeButton.Hide(true);
        _closeButton.controlIsEnabled = false;

        _handControl.SetIcon();
    }


    /// <summary>
    /// Full layout. A null ButtonConfig hides the matching button. itemIcon is moved under the
    /// anchor rather than copied, so the popup takes that object over and the next configuration
    /// destroys it.
    /// </summary>
    public void ConfigPopUp(string upperMessage, string midMessage, string lowMessage, string itemCount, GameObject itemIcon, ButtonConfig buttonLeft, ButtonConfig buttonMid, ButtonConfig buttonRight, ButtonConfig closeButton)
    {
        _upperMessage.Text = upperMessage;
        _message.Text = midMessage;
        _lowerMessage.Text = lowMessage;
        _itemCountText.Text = itemCount;
        Transform iconTransform = _itemIconAnchor.FindChild("icon");
        if (null != iconTransform)
        {
            iconTransform.parent = null;
            GameObject.Destroy(iconTransform.gameObject);
        }

        if (null != itemIcon)
        {
            Transform temp = itemIcon.transform;
            temp.name = "icon";
            temp.parent = _itemIconAnchor;
            temp.localPosition = new Vector3(0f, 0f, -1f);
        }

        // Whether the left button is shown decides the pad's default target: _confirm if it is
        // shown, _mid if it is not.
        if (buttonLeft != null)
        {
            SetupButton(_leftButton, buttonLeft);
            _leftButton.controlIsEnabled = true;
            _leftButton.Hide(false);
            Debug.Log(_handControl.ToString() + "  " + _confirm.ToString());
            _handControl.DefaultBtn = _confirm;

        }
        else
        {
            _leftButton.Text = string.Empty;
            _leftButton.controlIsEnabled = false;
            _leftButton.Hide(true);
           
            _handControl.DefaultBtn = _mid;
        }

        if (buttonMid != null)
        {
            SetupButton(_actionButton, buttonMid);
            _actionButton.controlIsEnabled = true;
            _actionButton.Hide(false);
        }
        else
        {
            _actionButton.Text = string.Empty;
            _actionButton.controlIsEnabled = false;
            _actionButton.Hide(true);
        }

        if (buttonRight != null)
        {
            SetupButton(_rightButton, buttonRight);
            _rightButton.controlIsEnabled = true;
            _rightButton.Hide(false);
        }
        else
        {
            _rightButton.Text = string.Empty;
            _rightButton.controlIsEnabled = false;
            _rightButton.Hide(true);            
        }

        if (closeButton != null)
        {
            SetupButton(_closeButton, closeButton);
            _closeButton.controlIsEnabled = true;
            _closeButton.Hide(false);
        }
        else
        {
            _closeButton.Text = string.Empty;
            _closeButton.controlIsEnabled = false;
            _closeButton.Hide(true);
        }

        _handControl.SetIcon();
    }

    /// <summary>
    /// Copies only the text and invoke target; the callers set visibility and enabled state.
    /// </summary>
    void SetupButton(UIButton button, ButtonConfig config)
    {
        button.Text = config._text;
        button.scriptWithMethodToInvoke = config.script;
        button.methodToInvoke = config._method;
    }

    /// <summary>
    /// Replaces only the middle message line and leaves buttons and other texts as configured.
    /// </summary>
    public void SetMidText(string text)
    {
        _message.Text = text;
    }

}

/// <summary>
/// Describes one button: its label, plus the script and method name invoked on press. Where an
/// overload checks for null, a missing config hides the button.
/// </summary>
public class ButtonConfig
{
    public string _text;
    public MonoBehaviour script;
    public string _method;
}
