/*
 * Shows a panel that explains the gamepad buttons, with labels that depend on whether the game is
 * in combat or at home. Show records that the panel was seen in the current state and takes
 * gamepad focus from IGMPadCtrlManager. In arena levels it also freezes time. Hide hands focus
 * back to whatever held it before, or to nothing, and unfreezes the arena. The isShowing flag
 * stops repeated Show or Hide calls from saving or restoring focus twice.
 */
using UnityEngine;

public class GamepadInstructionController : MonoBehaviour {

	public UIPanel _panel;

    public UIButton _btnOk;
    
    /// <summary>
    /// Set in Awake and never cleared in this class, so Instance returns this object from Awake
    /// onwards and null before that.
    /// </summary>
    private static GamepadInstructionController _instance;

    public HandControl handCtrl;

    /// <summary>
    /// Pad control that held focus before Show. _isSaveControl says whether one was saved.
    /// </summary>
    private HandControl saveControl;
    private bool _isSaveControl;

    private bool isShowing = false;

    public SpriteText txt_gamepadA;
    public SpriteText txt_gamepadB;
    public SpriteText txt_gamepadX;
    public SpriteText txt_gamepadY;
    public SpriteText txt_gamepadLT;
    public SpriteText txt_gamepadRT;
    public SpriteText txt_gamepadPAUSE;
    public SpriteText txt_gamepadDPAD;
    public SpriteText txt_gamepadSELECT;
    public SpriteText txt_gamepadLS;
    public SpriteText txt_gamepadRS;


    public static GamepadInstructionController Instance
    {
        get { return _instance; }
    }
    
	// Use this for initialization
	void Awake () 
	{
        _instance = this;
		// The OK button calls Hide by name.
		_btnOk.scriptWithMethodToInvoke = this;
		_btnOk.methodToInvoke = "Hide";	
	}

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// In any state other than combat or home, the labels keep whatever they last held.
    /// </summary>
    void SetupText()
    {
        if (GameManager.Instance.CurrentState == GameManager.State.COMBAT)
        {
            txt_gamepadA.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_A_KEY");
            txt_gamepadB.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_B_KEY");
            txt_gamepadX.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_X_KEY");
            txt_gamepadY.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_Y_KEY");
            txt_gamepadLT.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_LEFT_KEY");            
            // The right trigger label is the only one that differs between PvP and PvE combat.
            if (NetworkManager.Instance.IsPVPEnabled)
            {
                txt_gamepadRT.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_RIGHT_KEY_PVP");
            }
            else
            {
                txt_gamepadRT.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_RIGHT_KEY_PVE");
            }
            txt_gamepadPAUSE.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_PAUSE_KEY");
            txt_gamepadDPAD.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_DIRECTION_KEY");
            txt_gamepadSELECT.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_X_KEY_MENU");
            txt_gamepadLS.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_DIRECTION_KEY");
            txt_gamepadRS.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_X_KEY_MENU");
        }
        else if (GameManager.Instance.CurrentState == GameManager.State.HOME)
        {
            txt_gamepadA.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_A_KEY_MENU");
            txt_gamepadB.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_B_KEY_MENU");
            txt_gamepadX.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_X_KEY_MENU");
            txt_gamepadY.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_Y_KEY_MENU");
            txt_gamepadLT.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_LEFT_KEY_MENU");
            txt_gamepadRT.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_RIGHT_KEY_MENU");
            txt_gamepadPAUSE.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_PAUSE_KEY_MENU");
            txt_gamepadDPAD.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_DIRECTION_KEY");
            txt_gamepadSELECT.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_X_KEY_MENU");
            txt_gamepadLS.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_DIRECTION_KEY");
            txt_gamepadRS.Text = LanguageTextManager.GetString("IDS_CONTROLLER_BUTTON_X_KEY_MENU");
        }
    }

    /// <summary>
    /// The no-argument overload always forces the panel, even if it was already seen in this state.
    /// </summary>
    public void Show()
    {
        Show(true);
    }

    public void Show(bool forceShow)
    {
        // Without force, a panel already seen once at home, or once in combat, is not shown again
        // in that state.
        if( (GameManager.Instance.CurrentState == GameManager.State.HOME && GamePadManager.Instance.mmShowed) ||
            (GameManager.Instance.CurrentState == GameManager.State.COMBAT && GamePadManager.Instance.combatShowed))
        {
            if (!forceShow)
            {
                return;
            }
        }

        // If the panel is already showing, nothing happens, so the saved control is never
        // overwritten by the panel's own handCtrl.
        if (!isShowing)
        {
            SetupText();
            
            if (null != IGMPadCtrlManager.Instance.CurPadCtrl)
            {
                saveControl = IGMPadCtrlManager.Instance.CurPadCtrl;
                Logger.log(LOG_TYPE.HandCtrl,"_saveControl set to " + saveControl.gameObject.name);
                _isSaveControl = true;
            }
            

            // The panel's handCtrl takes gamepad focus whether or not a previous control was
            // saved.
            IGMPadCtrlManager.Instance.CurPadCtrl = handCtrl;

            _panel.BringIn();
            isShowing = true;

            if (GameManager.Instance.CurrentState == GameManager.State.HOME)
            {
                GamePadManager.Instance.mmShowed = true;
            }
            else if (GameManager.Instance.CurrentState == GameManager.State.COMBAT)
            {
                GamePadManager.Instance.combatShowed = true;
            }

            if (GameManager.Instance.IsArenaLevel())
            {
                // A timeScale of 0 stops time-scaled updates, pausing the arena while the panel is
                // open; Hide sets it back to 1.
                Time.timeScale = 0;
            }
        }
    }

    public void Hide()
    {
        if (isShowing)
        {
        	// Restores the saved control if one existed and otherwise clears focus. The flag is
        	// reset so the next Show saves afresh.
        	if(_isSaveControl)
        	{
	            IGMPadCtrlManager.Instance.CurPadCtrl = saveControl;
	            _isSaveControl = false;
            }
            else
            {
            	IGMPadCtrlManager.Instance.CurPadCtrl = null;
            }
            _panel.Dismiss();
            isShowing = false;

            if (GameManager.Instance.IsArenaLevel())
            {
                Time.timeScale = 1;
            }
        }

    }
}
