/*
 * Shows the player's soft currency, hard currency and level in the home bar. Its buy buttons lead
 * to the store or, in combat, to a purchase confirmation. Each frame, Update compares the cached
 * counts with the player profile and redraws only the value that changed. While IsLockRefresh is
 * true, the cached counts stop following the profile, so the bar keeps the counts from the moment
 * the lock was set. Start disables the buy buttons during UI or skill tutorials and in
 * multiplayer.
 */
using UnityEngine;

public class HomeStatesBarController : MonoBehaviour {

    /// <summary>
    /// Last counts drawn. Update compares them with the profile so it does not redraw every frame.
    /// </summary>
    private int _scCount;
    private int _elementCount;

    public SpriteText _textScCount;
    public SpriteText _textElementCount;

    public SpriteText _playerLevel;

    public UIButton _buyScButton;
    public UIButton _buyHcButton;

    public UIButton _buyScButton_ap;
    public UIButton _buyHcButton_ap;

    private bool _isLockRefresh = false;

    #region Instance
    private static HomeStatesBarController _instance = null;
    public static HomeStatesBarController Instance
    {
        get
        {
            // instance not set, attempt to retrieve singleton instance
            if (_instance == null ||
                !_instance)
            {
                _instance = FindObjectOfType(typeof(HomeStatesBarController))
                                as HomeStatesBarController;
            }

            return _instance;
        }
    }

    private void OnDestroy()
    {
        _instance = null;

    }


    /// <summary>
    /// Setting either value first copies the current profile counts and redraws them, then applies
    /// the lock. Locking therefore freezes the bar at up-to-date values, and unlocking resumes from
    /// fresh ones.
    /// </summary>
    public bool IsLockRefresh
    {
        get
        {
            return _isLockRefresh;
        }
        set
        {
            _scCount = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;
            _elementCount = GameManager.Instance.PlayerProfile.CurrentHardCurrency;
            RefreshElement();
            RefreshSc();
            _isLockRefresh = value;
        }
    }

    #endregion





    /// <summary>
    /// The _ap buttons may be left unassigned, hence the null checks; the main two buttons are used
    /// without a check.
    /// </summary>
    public void DisableBuyButton()
    {
        _buyScButton.controlIsEnabled = false;
        _buyHcButton.controlIsEnabled = false;
        if (_buyScButton_ap != null)
        {
            _buyScButton_ap.controlIsEnabled = false;
        }
        if (_buyHcButton_ap != null)
        {
            _buyHcButton_ap.controlIsEnabled = false;
        }

    }

    public void EnableBuyButton()
    {
        _buyScButton.controlIsEnabled = true;
        _buyHcButton.controlIsEnabled = true;
        if (_buyScButton_ap != null)
        {
            _buyScButton_ap.controlIsEnabled = true;
        }
        if (_buyHcButton_ap != null)
        {
            _buyHcButton_ap.controlIsEnabled = true;
        }
    }
    
    void Start()
    {
        if (TutorialManager.Instance.IsTutorialUI == true
            || TutorialManager.Instance.IsTutorialSkill == true
            || NetworkManager.Instance.IsMultiplayerEnabled)
        {
            DisableBuyButton();
        }
        else
        {
            EnableBuyButton();
        }

        // Counts are read only when GameManager exists. Refresh draws them either way, so without
        // it the bar shows the default 0.
        if (null != GameManager.Instance)
        {
            _scCount = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;
            _elementCount = GameManager.Instance.PlayerProfile.CurrentHardCurrency;
        }

        Refresh();

        // Buttons are wired after their enabled state is set. Callbacks are found by method name,
        // so BuyHc and BuySc must keep these names.
        SetupButtons();
    }

    void Update()
    {
        if (null != GameManager.Instance)
        {
            // For example, if the profile's soft currency goes from 1200 to 1500 while unlocked,
            // the cache becomes 1500 and only the soft currency label is redrawn.
            if (!_isLockRefresh && _scCount != GameManager.Instance.PlayerProfile.CurrentSoftCurrency)
            {
                _scCount = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;
                RefreshSc();
            }

            if (!_isLockRefresh && _elementCount != GameManager.Instance.PlayerProfile.CurrentHardCurrency)
            {
                _elementCount = GameManager.Instance.PlayerProfile.CurrentHardCurrency;
                RefreshElement();
            }
        }
    }

    private void SetupButtons()
    {
        {
            if (null != _buyHcButton)
            {
                _buyHcButton.scriptWithMethodToInvoke = this;
                _buyHcButton.methodToInvoke = "BuyHc";
            }

            if (null != _buyScButton)
            {
                _buyScButton.scriptWithMethodToInvoke = this;
                _buyScButton.methodToInvoke = "BuySc";
            }
            if (null != _buyHcButton_ap)
            {
                _buyHcButton_ap.scriptWithMethodToInvoke = this;
                _buyHcButton_ap.methodToInvoke = "BuyHc";
            }

            if (null != _buyScButton_ap)
            {
                _buyScButton_ap.scriptWithMethodToInvoke = this;
                _buyScButton_ap.methodToInvoke = "BuySc";
            }

        }
    }

    /// <summary>
    /// Returns early while PluginManager reports TapJoy as open.
    /// </summary>
    private void BuyHc()
    {
        if (PluginManager.Instance.IsTapJoyOpen())
        {
            return;
        }

        
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        // Calls FinishTutorialUpgradeFail on the upgrade controller, when one exists, before going
        // on to the purchase flow.
        if (EquipmentUpgradeController.Instance != null)
        {
            EquipmentUpgradeController.Instance.FinishTutorialUpgradeFail();
        }
        // In combat, the game is paused and a hard-currency purchase confirmation is shown instead
        // of leaving the fight for the store.
        if (GameManager.Instance.CurrentState == GameManager.State.COMBAT)
        {
            CombatController.Instance.Pause();
            IAPManager.Instance.ShowIapPurchaseConfirmHc();
            
        }
        else
        {
            HomeUIController.Instance.DoGoToStore();
            StoreUIController.Instance.GoToHc();
        }  
    }

    private void BuySc()
    {
        if (PluginManager.Instance.IsTapJoyOpen())
        {
            return;
        }

        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        if (EquipmentUpgradeController.Instance != null)
        {
            EquipmentUpgradeController.Instance.FinishTutorialUpgradeFail();
        }
        if (GameManager.Instance.CurrentState == GameManager.State.COMBAT)
        {
            CombatController.Instance.Pause();
            IAPManager.Instance.ShowIapPurchaseConfirmSc();
            
        }
        else
        {
            HomeUIController.Instance.DoGoToStore();
            StoreUIController.Instance.GoToSc();
        }  
    }

    /// <summary>
    /// Does nothing while locked, and that includes the level label.
    /// </summary>
    private void Refresh()
    {
        if(!_isLockRefresh)
        {
            RefreshSc();
            RefreshElement();
            RefreshLevel();
        }
    }

    private void RefreshLevel()
    {
        if (null != _playerLevel)
        {
            string templeteLevel = LanguageTextManager.GetString("IDS_LEVEL");
            // The localized IDS_LEVEL text is used as a format string and filled with the current
            // level.
            _playerLevel.Text = string.Format(templeteLevel, GameManager.Instance.PlayerProfile.CurrentLevel);
        }
    }

    public void RefreshSc()
    {
        // Draws the cached count, not the live profile value.
        _textScCount.Text = StringUtils.GetSplitNumberString(_scCount);
    }

    private void RefreshElement()
    {
        _textElementCount.Text = StringUtils.GetSplitNumberString(_elementCount);
    }

    public void Show(bool show)
    {        
        // Toggles the whole bar object. While it is inactive Update does not run, so the counts
        // catch up on the first frame after it is shown again.
        gameObject.SetActive(show);
    }
}
