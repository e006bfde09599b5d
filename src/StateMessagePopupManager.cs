/*
 * Keeps its own instance of the general popup for state messages, separate from PopupManager's.
 * ShowGeneralPopup stores the current pad control, routes input to the popup and brings it in, and
 * SetText can then replace the middle text while it is open. Close dismisses it and restores the
 * stored control, except while a PvP summary is showing.
 */
using UnityEngine;

public class StateMessagePopupManager : MonoBehaviour
{
    public GameObject _generalPopupPrefab;
    private UIPanelBase _generalPopupPanel;
    private GeneralPopupControl _generalControl;

    private static StateMessagePopupManager _instance = null;

    public static StateMessagePopupManager Instance
    {
        get
        {
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(StateMessagePopupManager)) as StateMessagePopupManager;
            }

            return _instance;
        }
    }

    /// <summary>
    /// Pad control from before the popup. It is nulled once restored, so later Close calls do not
    /// reapply it.
    /// </summary>
    private HandControl _storeControl;

    /// <summary>
    /// Becomes true at the end of Start, once the popup objects exist. Before that,
    /// ShowGeneralPopup, Close and SetText all skip their work.
    /// </summary>
    private bool _started = false;
    public bool Started
    {
        get
        {
            return _started;
        }
    }

	void OnDestroy()
	{
		_instance = null;
	}

	// Use this for initialization
	void Start ()
    {
        // When Instance is this object, the popup is not yet instantiated, so Close finds nothing
        // to dismiss.
        Instance.Close();

        GameObject generalPopup = Instantiate(_generalPopupPrefab) as GameObject;
        _generalPopupPanel = generalPopup.GetComponent<UIPanelBase>();
        _generalControl = generalPopup.GetComponent<GeneralPopupControl>();

        _started = true;
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    public void ShowGeneralPopup(string message, ButtonConfig midButtonConfig, ButtonConfig closeButtonConfig)
    {
        if (_generalControl && _generalPopupPanel)
        {
            _storeControl = IGMPadCtrlManager.Instance.CurPadCtrl;
            if (_storeControl != null)
            {
                Logger.log(LOG_TYPE.HandCtrl, _storeControl.gameObject.name);
            }
            else
            {
                Logger.log(LOG_TYPE.HandCtrl, "_storeControl set to null");
            }

            if (CombatController.Instance)
            {
                CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
            }

            IGMPadCtrlManager.Instance.CurPadCtrl = _generalControl._handControl;

            _generalControl.ConfigPopUp(message, midButtonConfig, closeButtonConfig);
            _generalPopupPanel.BringIn();
        }
    }

    public void Close()
    {
        if (_generalControl && _generalPopupPanel)
        {
            if (CombatController.Instance)
            {
                CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.POPUP;
            }

            // While a PvP summary is showing, the stored control is kept rather than restored, so
            // a Close after the summary hides can still restore it.
            if (PvpSummaryController.Instance == null)
            {
                if (_storeControl != null)
                {
                    IGMPadCtrlManager.Instance.CurPadCtrl = _storeControl;
                    _storeControl = null;
                }
            }
            else
            {
                if (PvpSummaryController.Instance.IsShowing == false)
                {
                    if (_storeControl != null)
                    {
                        IGMPadCtrlManager.Instance.CurPadCtrl = _storeControl;
                        _storeControl = null;
                    }
                }
            }
            
            _generalPopupPanel.Dismiss();
        }
    }

    public void SetText(string text)
    {
        if (_generalControl && _generalPopupPanel)
        {
            _generalControl.SetMidText(text);
        }
    }
}
