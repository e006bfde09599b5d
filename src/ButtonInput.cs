/*
 * Drives the on-screen combat buttons of a Unity HUD. It lays them out per device class, PvE or
 * PvP mode, and split-screen (AirPlay) or single-screen display, turns their presses into
 * ButtonAction calls, and runs tutorial hints around them. Presses reach ButtonAction from three
 * places: the CheckButtonState polling coroutine, release callbacks named through methodToInvoke,
 * and the keyboard handler. ButtonAction filters them by pad-menu, input-lock, tutorial and
 * visibility rules before broadcasting to ButtonPressAction subscribers. Layout, hint particles
 * and arrows share the btns array, the curHintBtn field and the four uiObj lists, which
 * SetUIToDefault and SetUIToAP switch between layers and visibility states. Awake lays the buttons
 * out before Start wires callbacks and begins polling.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ButtonInput : MonoBehaviour 
{
    /// <summary>
    /// Values double as indices into btns, so btns must be ordered to match them; MAX is one past
    /// SPECIAL, giving 11. SPECIAL itself is served by btns element 9 throughout this class.
    /// </summary>
    public enum BUTTONID
    {
	    ATTACK = 0, 
        SKILL1,
        SKILL2,
        SKILL3,
        SKILL4,
        POWER,
        POWER2,
        BAG,
        PAUSE,
        SKILL_DASH,
        SPECIAL,
        MAX = SPECIAL+1
    }

    /// <summary>
    /// Picks a background size and a layout table from the device type and PvP flag, then overrides
    /// the four skill buttons with gamepad anchors when a gamepad is on. Example: a Pad12 in PvE
    /// sets _apbg to 1024 by 768 and copies btnPosPvEDefaultPad onto btns. Unknown devices log a
    /// message and fall back to the phone tables, keeping whatever size _apbg already had.
    /// </summary>
    public void SetBtnPosDefault()
    {
        {
            switch (AirPlayManager.Instance.DeviceType)
            {
            case AirPlayManager.DEVICETYPE.Phone5:
            case AirPlayManager.DEVICETYPE.Phone5S:
            case AirPlayManager.DEVICETYPE.Pod5: 
                _apbg.width = 1136;
                _apbg.height = 640;
                if (NetworkManager.Instance.IsPVPEnabled)
                {
                    SetBtnPosPvPDefaultPhone();
                }
                else
                {
                    SetBtnPosPvEDefaultPhone();
                }
                break;
            case AirPlayManager.DEVICETYPE.Phone4: 
            case AirPlayManager.DEVICETYPE.Pod4: 
                _apbg.width = 960;
                _apbg.height = 640;
                if (NetworkManager.Instance.IsPVPEnabled)
                {
                    SetBtnPosPvPDefaultPhone();
                }
                else
                {
                    SetBtnPosPvEDefaultPhone();
                }
                break;
            // Both pad types use the Pad tables and differ only in background size.
            case AirPlayManager.DEVICETYPE.Pad12: 
                _apbg.width = 1024;
                _apbg.height = 768;
                if (NetworkManager.Instance.IsPVPEnabled)
                {
                    SetBtnPosPvPDefaultPad();
                }
                else
                {
                    SetBtnPosPvEDefaultPad();
                }
                break;
            case AirPlayManager.DEVICETYPE.Pad34: 
                _apbg.width = 2048;
                _apbg.height = 1536;
                if (NetworkManager.Instance.IsPVPEnabled)
                {
                    SetBtnPosPvPDefaultPad();
                }
                else
                {
                    SetBtnPosPvEDefaultPad();
                }
                break;
            default: 
                Logger.log(LOG_TYPE.AirPlay, "unknown device type.");
                if (NetworkManager.Instance.IsPVPEnabled)
                {
                    SetBtnPosPvPDefaultPhone();
                }
                else
                {
                    SetBtnPosPvEDefaultPhone();
                }
                break;
            }
        }

        // Runs after the table copy, so the gamepad anchors win over the table's positions and
        // scales for SKILL1 to SKILL4; the other buttons keep the table layout.
        if(GamePadManager.Instance.GamePadEnabled)
        {
            btns[(int)BUTTONID.SKILL1].transform.position = pos_gamepad_dash.position;
            btns[(int)BUTTONID.SKILL2].transform.position = pos_gamepad_block.position;
            btns[(int)BUTTONID.SKILL3].transform.position = pos_gamepad_charge.position;
            btns[(int)BUTTONID.SKILL4].transform.position = pos_gamepad_dodge.position;

			btns[(int)BUTTONID.SKILL1].transform.localScale = pos_gamepad_dash.localScale;
			btns[(int)BUTTONID.SKILL2].transform.localScale = pos_gamepad_block.localScale;
			btns[(int)BUTTONID.SKILL3].transform.localScale = pos_gamepad_charge.localScale;
			btns[(int)BUTTONID.SKILL4].transform.localScale = pos_gamepad_dodge.localScale;
        }

		// The attack button is hidden whenever a gamepad is enabled and shown otherwise, whatever
		// its previous state.
		btns[(int)BUTTONID.ATTACK].gameObject.SetActive(!GamePadManager.Instance.GamePadEnabled);
    }

    /// <summary>
    /// Copies position and local scale from each anchor transform onto the button at the same
    /// index. btnPosPvEDefaultPhone therefore needs at least btns.Length entries in BUTTONID order.
    /// SetPartPos then moves any active hint effects to the new button positions.
    /// </summary>
    void SetBtnPosPvEDefaultPhone()
    {
        for (int i = 0; i < btns.Length; ++i)
        {
            btns[i].transform.position = btnPosPvEDefaultPhone[i].transform.position;
            btns[i].transform.localScale = btnPosPvEDefaultPhone[i].transform.localScale;
        }
        SetPartPos();
    }

    /// <summary>
    /// Same copy as the PvE phone variant, but from btnPosPvPDefaultPhone, followed by SetPartPos.
    /// </summary>
    void SetBtnPosPvPDefaultPhone()
    {
        for (int i = 0; i < btns.Length; ++i)
        {
            btns[i].transform.position = btnPosPvPDefaultPhone[i].transform.position;
            btns[i].transform.localScale = btnPosPvPDefaultPhone[i].transform.localScale;
        }
        SetPartPos();
    }

    /// <summary>
    /// Same copy from btnPosPvEDefaultPad, which needs at least btns.Length entries, then realigns
    /// hints.
    /// </summary>
    void SetBtnPosPvEDefaultPad()
    {
        for (int i = 0; i < btns.Length; ++i)
        {
            btns[i].transform.position = btnPosPvEDefaultPad[i].transform.position;
            btns[i].transform.localScale = btnPosPvEDefaultPad[i].transform.localScale;
        }
        SetPartPos();
    }

    /// <summary>
    /// Same copy from btnPosPvPDefaultPad, then realigns hints.
    /// </summary>
    void SetBtnPosPvPDefaultPad()
    {
        for (int i = 0; i < btns.Length; ++i)
        {
            btns[i].transform.position = btnPosPvPDefaultPad[i].transform.position;
            btns[i].transform.localScale = btnPosPvPDefaultPad[i].transform.localScale;
        }
        SetPartPos();
    }

    /// <summary>
    /// Split-screen counterpart of SetBtnPosDefault: the same device switch chooses the AP layout
    /// tables, then _apbg is enlarged by bgoffset, three times horizontally and once vertically.
    /// With bgoffset at 30, a Phone5 background becomes 1136 + 90 = 1226 wide and 640 + 30 = 670
    /// high. No gamepad override or attack visibility change happens here.
    /// </summary>
    public void SetBtnPosAP()
    {
        {
            switch (AirPlayManager.Instance.DeviceType)
            {
            case AirPlayManager.DEVICETYPE.Phone5:
            case AirPlayManager.DEVICETYPE.Phone5S:
            case AirPlayManager.DEVICETYPE.Pod5:
                _apbg.width = 1136;
                _apbg.height = 640;
                if (NetworkManager.Instance.IsPVPEnabled)
                {
                    SetBtnPosPvPAPPhone();
                }
                else
                {
                    SetBtnPosPvEAPPhone();
                }
                break;
            case AirPlayManager.DEVICETYPE.Phone4:
            case AirPlayManager.DEVICETYPE.Pod4:
            	_apbg.width = 960;
                 _apbg.height = 640;
                 if (NetworkManager.Instance.IsPVPEnabled)
                 {
                     SetBtnPosPvPAPPhone();
                 }
                 else
                 {
                     SetBtnPosPvEAPPhone();
                 }
                break;
            case AirPlayManager.DEVICETYPE.Pad12:
                _apbg.width = 1024;
                _apbg.height = 768;
                if (NetworkManager.Instance.IsPVPEnabled)
                {
                    SetBtnPosPvPAPPad();
                }
                else
                {
                    SetBtnPosPvEAPPad();
                }
                break;
            case AirPlayManager.DEVICETYPE.Pad34:
                _apbg.width = 2048;
                _apbg.height = 1536;
                if (NetworkManager.Instance.IsPVPEnabled)
                {
                    SetBtnPosPvPAPPad();
                }
                else
                {
                    SetBtnPosPvEAPPad();
                }
                break;
            default:
                Logger.log(LOG_TYPE.AirPlay, "unknown device type.");
                if (NetworkManager.Instance.IsPVPEnabled)
                {
                    SetBtnPosPvPAPPhone();
                }
                else
                {
                    SetBtnPosPvEAPPhone();
                }
                break;
        	}
        }

        // Applied after the switch, so it adds to whatever size the chosen branch left in _apbg.
        _apbg.width += bgoffset * 3f;
        _apbg.height += bgoffset;
        // The AP copy helpers do not call SetPartPos themselves, so it runs once here after the
        // layout is in place.
        SetPartPos();
	}

    /// <summary>
    /// Copies btnPosPvEAPPhone onto btns by index; like every table it must have at least
    /// btns.Length entries. Hint effects are realigned by the caller.
    /// </summary>
    void SetBtnPosPvEAPPhone()
    {
        for (int i = 0; i < btns.Length; ++i)
        {
            btns[i].transform.position = btnPosPvEAPPhone[i].transform.position;
            btns[i].transform.localScale = btnPosPvEAPPhone[i].transform.localScale;
        }
    }

    /// <summary>
    /// Copies btnPosPvPAPPhone onto btns by index; SetBtnPosAP realigns hints afterwards.
    /// </summary>
    void SetBtnPosPvPAPPhone()
    {
        for (int i = 0; i < btns.Length; ++i)
        {
            btns[i].transform.position = btnPosPvPAPPhone[i].transform.position;
            btns[i].transform.localScale = btnPosPvPAPPhone[i].transform.localScale;
        }
    }

    /// <summary>
    /// Copies btnPosPvEAPPad onto btns by index; SetBtnPosAP realigns hints afterwards.
    /// </summary>
    void SetBtnPosPvEAPPad()
    {
        for (int i = 0; i < btns.Length; ++i)
        {
            btns[i].transform.position = btnPosPvEAPPad[i].transform.position;
            btns[i].transform.localScale = btnPosPvEAPPad[i].transform.localScale;
        }
    }

    /// <summary>
    /// Copies btnPosPvPAPPad onto btns by index; SetBtnPosAP realigns hints afterwards.
    /// </summary>
    void SetBtnPosPvPAPPad()
    {
        for (int i = 0; i < btns.Length; ++i)
        {
            btns[i].transform.position = btnPosPvPAPPad[i].transform.position;
            btns[i].transform.localScale = btnPosPvPAPPad[i].transform.localScale;
        }
    }

    /// <summary>
    /// Keeps tutorial hint effects attached to the hinted button after a layout change. A
    /// curHintBtn of SPECIAL means no hint is active and nothing moves. Device effects go to the
    /// button position and the TV effect to the matching tutorialHintAP object, each one unit lower
    /// on z. For SKILL2 the block arrow sits 125 units above the button. Any position a branch does
    /// not set stays Vector3.zero; this covers every position for SKILL4, and the block arrow for
    /// every hint but SKILL2.
    /// </summary>
    void SetPartPos()
    {
        if(curHintBtn != BUTTONID.SPECIAL)
        {
            Vector3 btnpos = Vector3.zero;
            Vector3 apTVPos = Vector3.zero;
            Vector3 blockArrowPos = Vector3.zero; 

            if (curHintBtn == BUTTONID.ATTACK)
            {
                btnpos = new Vector3(btns[(int)BUTTONID.ATTACK].transform.position.x, btns[(int)BUTTONID.ATTACK].transform.position.y, btns[(int)BUTTONID.ATTACK].transform.position.z - 1);
                apTVPos = new Vector3(tutorialHintAP_attack.transform.position.x, tutorialHintAP_attack.transform.position.y, tutorialHintAP_attack.transform.position.z - 1);
            }
            else if (curHintBtn == BUTTONID.SKILL1)
            {
                btnpos = new Vector3(btns[(int)BUTTONID.SKILL1].transform.position.x, btns[(int)BUTTONID.SKILL1].transform.position.y, btns[(int)BUTTONID.SKILL1].transform.position.z - 1);
                apTVPos = new Vector3(tutorialHintAP_skill1.transform.position.x, tutorialHintAP_skill1.transform.position.y, tutorialHintAP_skill1.transform.position.z - 1);
            }
            else if (curHintBtn == BUTTONID.SKILL2)
            {
                btnpos = new Vector3(btns[(int)BUTTONID.SKILL2].transform.position.x, btns[(int)BUTTONID.SKILL2].transform.position.y, btns[(int)BUTTONID.SKILL2].transform.position.z - 1);
                apTVPos = new Vector3(tutorialHintAP_skill2.transform.position.x, tutorialHintAP_skill2.transform.position.y, tutorialHintAP_skill2.transform.position.z - 1);
                blockArrowPos = btns[(int)BUTTONID.SKILL2].transform.position;
                Vector3 offset = new Vector3(0f, 125f, 0f);
                blockArrowPos = blockArrowPos + offset;
            }
            else if (curHintBtn == BUTTONID.SKILL3)
            {
                btnpos = new Vector3(btns[(int)BUTTONID.SKILL3].transform.position.x, btns[(int)BUTTONID.SKILL3].transform.position.y, btns[(int)BUTTONID.SKILL3].transform.position.z - 1);
                apTVPos = new Vector3(tutorialHintAP_skill3.transform.position.x, tutorialHintAP_skill3.transform.position.y, tutorialHintAP_skill3.transform.position.z - 1);
            }

            // Each target is tested with Unity's implicit bool, so effects that were never spawned
            // or were already destroyed are skipped.
            if (pulsepartcleDefault)
            {
                pulsepartcleDefault.transform.position = btnpos;
            }
            if (pulsepartcleOnDeviceWhenAP)
            {
                pulsepartcleOnDeviceWhenAP.transform.position = btnpos;
            }
            if (pulsepartcleOnTVWhenAP)
            {
                pulsepartcleOnTVWhenAP.transform.position = apTVPos;
            }
            if (_blockArrowObj)
            {
                _blockArrowObj.transform.position = blockArrowPos;
            }
        }
    }

    /// <summary>
    /// Delays the joypad tutorial by 3 seconds while igmNowShowing is one of the three summary
    /// screens, and shows it with no delay otherwise.
    /// </summary>
    public void ShowJoyPadTutorial()
    {
        float delayTime = 0f;
        switch (igmNowShowing)
        {
            case IGM.SUMMPVE:
            case IGM.SUMMCOOP:
            case IGM.SUMMPVP:
                delayTime = 3f;
                break;
            case IGM.NONE:
            case IGM.PAUSE:
            case IGM.RESURGE:
            case IGM.POPUP:
            default:
                delayTime = 0f;
                break;
        }

        StartCoroutine(WaitForShowJPT(delayTime));
    }

    /// <summary>
    /// Activation comes after a yield even when the delay is zero, so the tutorial never appears
    /// within the ShowJoyPadTutorial call itself.
    /// </summary>
    IEnumerator WaitForShowJPT(float delay)
    {
        yield return new WaitForSeconds(delay);
        joypadTutorial.SetActive(true);
    }

    /// <summary>
    /// Switches the HUD back to single-screen mode. It reanchors, restores the default layout,
    /// shows HideInTV objects, returns MoveToDevice objects to layer UI, and hides both
    /// ShowInDevice objects (moved to UI2) and ShowInTV objects. Each list is skipped when null,
    /// the state ResetUIAP leaves three of them in.
    /// </summary>
    public void SetUIToDefault()
    {
        SetAnchor();

        SetBtnPosDefault();

        if (uiObj_HideInTV != null)
        {
            foreach (var go in uiObj_HideInTV)
            {
                go.SetActive(true);
            }
        }

        if (uiObj_MoveToDevice != null)
        {
            foreach (var go in uiObj_MoveToDevice)
            {
                Utils.ChangeLayerAllByName(go, "UI");
            }
        }

        if (uiObj_ShowInDevice != null)
        {
            foreach (var go in uiObj_ShowInDevice)
            {
                Utils.ChangeLayerAllByName(go, "UI2");
                go.SetActive(false);
            }
        }

        if (uiObj_ShowInTV != null)
        {
            foreach (var go in uiObj_ShowInTV)
            {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Mirror of SetUIToDefault for split screen: AP layout, HideInTV objects hidden, MoveToDevice
    /// objects moved to layer UI2, and both ShowInDevice and ShowInTV objects shown. In both modes
    /// SetAnchor runs before the buttons are laid out.
    /// </summary>
    public void SetUIToAP()
    {
        SetAnchor();

        SetBtnPosAP();

        if (uiObj_HideInTV != null)
        {
            foreach (var go in uiObj_HideInTV)
            {
                go.SetActive(false);
            }
        }

        if (uiObj_MoveToDevice != null)
        {
            foreach (var go in uiObj_MoveToDevice)
            {
                Utils.ChangeLayerAllByName(go, "UI2");
            }
        }

        if (uiObj_ShowInDevice != null)
        {
            foreach (var go in uiObj_ShowInDevice)
            {
                go.SetActive(true);
            }
        }

        if (uiObj_ShowInTV != null)
        {
            foreach (var go in uiObj_ShowInTV)
            {
                go.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Repositions every EZScreenPlacement in uiObj_AdjustAnchor. Placements under this object's
    /// own root are measured against CameraController.Inst().apCam only for the positioning call,
    /// then get their own camera back. Only their position changes, not their camera setting.
    /// </summary>
    public void SetAnchor()
    {
        if (uiObj_AdjustAnchor != null)
        {
            Camera tempCam;
            foreach (EZScreenPlacement ez in uiObj_AdjustAnchor)
            {
                tempCam = ez.renderCamera;
                if (ez.transform.root.gameObject == this.gameObject)
                {
                    ez.renderCamera = CameraController.Inst().apCam;
                }
                // alwaysRecursive placements also reposition their children.
                if (ez.alwaysRecursive)
                {
                    ez.PositionOnScreenRecursively();
                }
                else
                {
                    ez.PositionOnScreen();
                }
                if (ez.transform.root.gameObject == this.gameObject)
                {
                    ez.renderCamera = tempCam;
                }
            }
        }
    }

    /// <summary>
    /// Drops the references to three of the four lists; uiObj_ShowInDevice is kept. Later mode
    /// switches skip the null lists, so this class no longer shows or hides their objects.
    /// </summary>
    public void ResetUIAP()
    {
        uiObj_MoveToDevice = uiObj_HideInTV = uiObj_ShowInTV = null;
    }

    /// <summary>
    /// Sets each button's active state from the matching HudState flag. The attack button also
    /// stays off while a gamepad is enabled, and the _special flag drives btns element 9.
    /// </summary>
    public void SetHudState(HudState hudState)
    {
        btns[(int)BUTTONID.ATTACK].gameObject.SetActive(hudState._attack && !GamePadManager.Instance.GamePadEnabled);
        btns[(int)BUTTONID.SKILL1].gameObject.SetActive(hudState._skill_1);
        btns[(int)BUTTONID.SKILL2].gameObject.SetActive(hudState._skill_2);
        btns[(int)BUTTONID.SKILL3].gameObject.SetActive(hudState._skill_3);
        btns[(int)BUTTONID.SKILL4].gameObject.SetActive(hudState._skill_4);

        btns[(int)BUTTONID.POWER].gameObject.SetActive(hudState._hp);
        btns[(int)BUTTONID.POWER2].gameObject.SetActive(hudState._mana);
        btns[(int)BUTTONID.BAG].gameObject.SetActive(hudState._bag);
        btns[(int)BUTTONID.PAUSE].gameObject.SetActive(hudState._pause);

        btns[9].gameObject.SetActive(hudState._special);
    }

    /// <summary>
    /// Clears all ButtonPressAction subscribers and unregisters the promotion UI from the
    /// "Buff_potions_discount" promotion, the one Start registers it with.
    /// </summary>
    void OnDestroy()
    {
        ButtonPressAction = null;
        PromotionManager.Instance.getPromotionData("Buff_potions_discount").removeUI(_promotion);
    }


    /// <summary>
    /// ContextMenu lets the SKILL2 arrow be triggered by hand from the Unity inspector.
    /// </summary>
    [ContextMenu("ShowBlockArrow")]
    public void ShowBlockArrow()
    {
        ShowArrow(BUTTONID.SKILL2);
    }

    /// <summary>
    /// Removes every arrow this class created, not only the block arrow.
    /// </summary>
    public void DestroyBlockArrow()
    {
        DestroyArrow();
    }

    /// <summary>
    /// Each existing arrow is taken out of the list it was added to before it is destroyed, so
    /// later mode switches do not iterate over it. The lists involved must be non-null whenever the
    /// matching arrow exists.
    /// </summary>
    public void DestroyArrow()
    {
        if (_blockArrowObj != null)
        {
            uiObj_MoveToDevice.Remove(_blockArrowObj);
            UnityEngine.Object.Destroy(_blockArrowObj);
        }
        if (_blockArrowObj_ap != null)
        {
            uiObj_ShowInTV.Remove(_blockArrowObj_ap);
            UnityEngine.Object.Destroy(_blockArrowObj_ap);
        }
        if (_arrowObj_ap != null)
        {
            uiObj_ShowInDevice.Remove(_arrowObj_ap);
            UnityEngine.Object.Destroy(_arrowObj_ap);
        }
    }

    /// <summary>
    /// Spawns two copies of _blockArrow 125 units above the SKILL1, SKILL2 or SKILL3 button. One
    /// sits at the button and is tracked in uiObj_MoveToDevice; the other sits at the matching TV
    /// hint position and is tracked in uiObj_ShowInTV. Any other id creates nothing. Both lists
    /// must be non-null when an arrow is created.
    /// </summary>
    public void ShowArrow(BUTTONID id)
    {
        Vector3 apPosition = Vector3.zero;
        UIButton skillBtn = null;

        if (id == BUTTONID.SKILL1)
        {
            skillBtn = btns[(int)BUTTONID.SKILL1];
            apPosition = tutorialHintAP_skill1.transform.position;
        }
        else if (id == BUTTONID.SKILL2)
        {
            skillBtn = btns[(int)BUTTONID.SKILL2];
            apPosition = tutorialHintAP_skill2.transform.position;
        }
        else if (id == BUTTONID.SKILL3)
        {
            skillBtn = btns[(int)BUTTONID.SKILL3];
            apPosition = tutorialHintAP_skill3.transform.position;
        }

        if(skillBtn != null)
        {
            _blockArrowObj = UnityEngine.Object.Instantiate(_blockArrow) as GameObject;
            _blockArrowObj.transform.position = skillBtn.gameObject.transform.position + new Vector3(0, 125, 0);
            uiObj_MoveToDevice.Add(_blockArrowObj);

            _blockArrowObj_ap = UnityEngine.Object.Instantiate(_blockArrow) as GameObject;
            _blockArrowObj_ap.transform.position = apPosition + new Vector3(0, 125, 0);
            uiObj_ShowInTV.Add(_blockArrowObj_ap);

            // In split screen the device arrow moves to layer UI2. Otherwise the TV copy is
            // deactivated, matching how SetUIToDefault treats uiObj_ShowInTV.
            if (AirPlayManager.Instance.SplitScreenEnabled)
            {
                Utils.ChangeLayerAllByName(_blockArrowObj, "UI2");
            }
            else
            {
                _blockArrowObj_ap.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Places one arrow 100 units above the attack button and 20 units lower on z, on layer UI2. It
    /// is tracked in uiObj_ShowInDevice so DestroyArrow and the mode switches can reach it.
    /// </summary>
    public void ShowArrowAP()
    {
        _arrowObj_ap = UnityEngine.Object.Instantiate(_blockArrow) as GameObject;
        _arrowObj_ap.transform.position = btns[(int)BUTTONID.ATTACK].transform.position + new Vector3(0, 100, -20);
        Utils.ChangeLayerAllByName(_arrowObj_ap, "UI2");
        uiObj_ShowInDevice.Add(_arrowObj_ap);
    }

    /// <summary>
    /// Re-runs the layout for the current display mode. Outside split screen this re-evaluates the
    /// gamepad anchors and attack visibility in SetBtnPosDefault; in split screen only the AP
    /// tables apply.
    /// </summary>
    public void SetBtnPosWhenGamepad()
    {
        if (AirPlayManager.Instance.SplitScreenEnabled)
        {
            SetBtnPosAP();
        }
        else
        {
            SetBtnPosDefault();
        }
    }

    /// <summary>
    /// Starts a tutorial hint on one button. It shows the matching tutorialHintAP object and the
    /// device background, then spawns three effects from _particle through ParticleManager. For
    /// ATTACK the button is also forced active, even under a gamepad. Other ids leave both
    /// positions at zero apart from the z offset.
    /// </summary>
    public void PlayParticle(BUTTONID buttonId)
    {
        Vector3 btnpos = Vector3.zero;
        Vector3 apTVPos = Vector3.zero;
        if (buttonId == BUTTONID.SKILL1)
        {
            btnpos = btns[(int)BUTTONID.SKILL1].transform.position;
            apTVPos = tutorialHintAP_skill1.transform.position;
            tutorialHintAP_skill1.SetActive(true);
            tutorialHintAP_devicebg.SetActive(true);
        }
        else if (buttonId == BUTTONID.SKILL2)
        {
            btnpos = btns[(int)BUTTONID.SKILL2].transform.position;
            apTVPos = tutorialHintAP_skill2.transform.position;
            tutorialHintAP_skill2.SetActive(true);
            tutorialHintAP_devicebg.SetActive(true);
        }
        else if (buttonId == BUTTONID.SKILL3)
        {
            btnpos = btns[(int)BUTTONID.SKILL3].transform.position;
            apTVPos = tutorialHintAP_skill3.transform.position;
            tutorialHintAP_skill3.SetActive(true);
            tutorialHintAP_devicebg.SetActive(true);
        }
        else if (buttonId == BUTTONID.ATTACK)
        {
            btns[(int)BUTTONID.ATTACK].gameObject.SetActive(true);
            btnpos = btns[(int)BUTTONID.ATTACK].transform.position;
            apTVPos = tutorialHintAP_attack.transform.position;
            tutorialHintAP_attack.SetActive(true);
            tutorialHintAP_devicebg.SetActive(true);
        }
        // The device effect sits one unit lower on z than the button, the same offset SetPartPos
        // uses when it moves the effect later.
        btnpos = btnpos + new Vector3(0, 0, -1);
        // _pid comes back as an out parameter and pulsepartcleDefault by ref. Both are read
        // afterwards, _pid by StopPartilce to stop this effect.
        ParticleManager.Instance.InitPlayer(_particle, -1, ref btnpos, out _pid, ref pulsepartcleDefault);
        ParticleManager.Instance.PlayDirectly(_pid);
        // 在DDS下不显示特效
        if(pulsepartcleDefault)
        {
            if(AirPlayManager.Instance.SplitScreenEnabled)
            {
                pulsepartcleDefault.SetActive(false);
            }
            // Registering it in uiObj_HideInTV lets the mode switches show or hide it with the
            // other single-screen UI.
            uiObj_HideInTV.Add(pulsepartcleDefault);
        }
        
        // The TV effect takes the same z offset from the TV hint position. It is visible only in
        // split screen and is registered in uiObj_ShowInTV so the mode switches toggle it.
        apTVPos = apTVPos + new Vector3(0, 0, -1);
        ParticleManager.Instance.InitPlayer(_particle, -1, ref apTVPos, out _pid_ap1, ref pulsepartcleOnTVWhenAP);
        ParticleManager.Instance.PlayDirectly(_pid_ap1);
        if(pulsepartcleOnTVWhenAP)
        {
            if(!AirPlayManager.Instance.SplitScreenEnabled)
            {
                pulsepartcleOnTVWhenAP.SetActive(false);
            }
            uiObj_ShowInTV.Add(pulsepartcleOnTVWhenAP);
        }

        // A third effect reuses the offset device position and is put on layer UI2. Unlike the
        // other two, it is not added to any list.
        ParticleManager.Instance.InitPlayer(_particle, -1, ref btnpos, out _pid_ap, ref pulsepartcleOnDeviceWhenAP);
        ParticleManager.Instance.PlayDirectly(_pid_ap);
        if (pulsepartcleOnDeviceWhenAP)
        {
            Utils.ChangeLayerAllByName(pulsepartcleOnDeviceWhenAP, "UI2");
        }

        // Recording the hinted button lets SetPartPos realign all three effects when the layout
        // changes.
        curHintBtn = buttonId;
    }

    /// <summary>
    /// Undoes PlayParticle. It restores attack visibility from the gamepad state, hides every hint
    /// object, and unregisters the two listed effects. It then stops all three particle ids and
    /// resets curHintBtn to SPECIAL, so SetPartPos stops moving anything.
    /// </summary>
    public void StopPartilce()
    {
        btns[(int)BUTTONID.ATTACK].gameObject.SetActive(!GamePadManager.Instance.GamePadEnabled);
        tutorialHintAP_skill1.SetActive(false);
        tutorialHintAP_skill2.SetActive(false);
        tutorialHintAP_skill3.SetActive(false);
        tutorialHintAP_attack.SetActive(false);
        tutorialHintAP_devicebg.SetActive(false);
        if (pulsepartcleDefault)
        {
            uiObj_HideInTV.Remove(pulsepartcleDefault);
        }
        if (pulsepartcleOnTVWhenAP)
        {
            uiObj_ShowInTV.Remove(pulsepartcleOnTVWhenAP);
        }
        ParticleManager.Instance.StopParticle(_pid);
        ParticleManager.Instance.StopParticle(_pid_ap);
        ParticleManager.Instance.StopParticle(_pid_ap1);
        pulsepartcleDefault = null;
        pulsepartcleOnTVWhenAP = null;
        pulsepartcleOnDeviceWhenAP = null;

        curHintBtn = BUTTONID.SPECIAL;
    }

    /// <summary>
    /// Only SKILL2 is handled; any other id ends the coroutine with no effect. The defense button
    /// is disabled before _forceLock2 is set, because SetButtonState ignores SKILL2 while the lock
    /// is on. For the same reason the lock is cleared before the button is re-enabled. The mask and
    /// countdown text are reached through CombatController.Instance._buttonInput.
    /// </summary>
    IEnumerator LockButtonSecond(BUTTONID bid, float time)
    {
        if (bid == BUTTONID.SKILL2)
        {
            CombatController.Instance._buttonInput._defenseCDMask.renderer.enabled = true;
            SetButtonState(bid, false);
            _forceLock2 = true;
            while (time > Time.deltaTime)
            {
                time -= Time.deltaTime;
                // Shows the whole seconds remaining, rounded up: with 2.5 seconds left the text
                // reads 3, with 0.4 it reads 1. The loop stops once the remainder is no larger
                // than one frame's deltaTime.
                CombatController.Instance._buttonInput._defenseCDTime.Text = ((int)time+1).ToString();
                yield return null;
            }
            time = 0;
            _forceLock2 = false;
            SetButtonState(bid, true);

            if (CombatController.Instance._buttonInput._defenseCDTime.Text.Length > 0)
                CombatController.Instance._buttonInput._defenseCDTime.Text = string.Empty;
            CombatController.Instance._buttonInput._defenseCDMask.renderer.enabled = false;
        }
    }
    /// <summary>
    /// Starts a lock coroutine per call. Overlapping calls run independently, and each one clears
    /// _forceLock2 when its own time runs out.
    /// </summary>
    public void ForceLockButton(BUTTONID bid, float time)
    {
        StartCoroutine(LockButtonSecond(bid, time));
    }

    /// <summary>
    /// Maps an id to its button and calls SetActive only when the wanted state differs from
    /// activeInHierarchy. Under an inactive parent, a request for true still calls SetActive.
    /// SKILL_DASH has no branch and is ignored; SPECIAL maps to btns element 9.
    /// </summary>
    public void SetButtonActive(BUTTONID id, bool active)
    {
        UIButton targetBtn = null;

        if (id == BUTTONID.SKILL1)
        {
            targetBtn = btns[(int)BUTTONID.SKILL1];
        }
        else if (id == BUTTONID.SKILL2)
        {
            targetBtn = btns[(int)BUTTONID.SKILL2];
        }
        else if (id == BUTTONID.SKILL3)
        {
            targetBtn = btns[(int)BUTTONID.SKILL3];
        }
        else if (id == BUTTONID.SKILL4)
        {
            targetBtn = btns[(int)BUTTONID.SKILL4];
        }
        else if (id == BUTTONID.ATTACK)
        {
            targetBtn = btns[(int)BUTTONID.ATTACK];
        }
        else if (id == BUTTONID.POWER)
        {
            targetBtn = btns[(int)BUTTONID.POWER];
        }
        else if (id == BUTTONID.POWER2)
        {
            targetBtn = btns[(int)BUTTONID.POWER2];
        }
        else if (id == BUTTONID.BAG)
        {
            targetBtn = btns[(int)BUTTONID.BAG];
        }
        else if (id == BUTTONID.PAUSE)
        {
            targetBtn = btns[(int)BUTTONID.PAUSE];
        }
        else if (id == BUTTONID.SPECIAL)
        {
            targetBtn = btns[9];
        }

        if (targetBtn != null && targetBtn.gameObject.activeInHierarchy != active)
        {
            targetBtn.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Enables or disables input on a button through controlIsEnabled without hiding it. While
    /// _forceLock2 is set, SKILL2 falls through every branch and the call does nothing, which keeps
    /// the defense cooldown lock in force.
    /// </summary>
    public void SetButtonState(BUTTONID id, bool active)
    {
        UIButton targetBtn = null;

        if (id == BUTTONID.SKILL1)
        {
            targetBtn = btns[(int)BUTTONID.SKILL1];
        }
        else if (id == BUTTONID.SKILL2 && !_forceLock2)
        {
            targetBtn = btns[(int)BUTTONID.SKILL2];
        }
        else if (id == BUTTONID.SKILL3)
        {
            targetBtn = btns[(int)BUTTONID.SKILL3];
        }
        else if (id == BUTTONID.SKILL4)
        {
            targetBtn = btns[(int)BUTTONID.SKILL4];
        }
        else if (id == BUTTONID.ATTACK)
        {
            targetBtn = btns[(int)BUTTONID.ATTACK];
        }
        else if (id == BUTTONID.POWER)
        {
            targetBtn = btns[(int)BUTTONID.POWER];
        }
        else if (id == BUTTONID.POWER2)
        {
            targetBtn = btns[(int)BUTTONID.POWER2];
        }
        else if (id == BUTTONID.BAG)
        {
            targetBtn = btns[(int)BUTTONID.BAG];
        }
        else if (id == BUTTONID.PAUSE)
        {
            targetBtn = btns[(int)BUTTONID.PAUSE];
        }
        else if (id == BUTTONID.SPECIAL)
        {
            targetBtn = btns[9];
        }

        if (targetBtn != null)
        {
            targetBtn.controlIsEnabled = active;
        }
    }

    /// <summary>
    /// isPress carries the state passed to ButtonAction: true for press events, false for release
    /// events.
    /// </summary>
    public delegate void ButtonPress(bool isPress, BUTTONID buttonId);
	/// <summary>
	/// Multicast delegate, invoked from ButtonAction after filtering and cleared in OnDestroy.
	/// </summary>
	public ButtonPress ButtonPressAction;

    /// <summary>
    /// Adds a subscriber with no duplicate check, so a handler added twice runs twice per event.
    /// </summary>
    public void ConnectionFunction(ButtonPress bp)
    {
        ButtonPressAction += bp;
    }

	/// <summary>
	/// Central filter for all button input. When a pad menu controller is active, only an attack
	/// press does anything: it closes the joypad tutorial, marks the AP tutorial finished (saving
	/// once), and clicks the current menu item. Every other event is swallowed in that state.
	/// Otherwise presses are dropped while the player cannot accept input, though releases still
	/// pass. Tutorial and visibility gates then apply before subscribers and TutorialManager are
	/// notified.
	/// </summary>
	public void ButtonAction(bool isPress, BUTTONID buttonId)
	{
	    Logger.log(LOG_TYPE.AllInput, isPress + " " + buttonId);

        if (IGMPadCtrlManager.Instance.CurPadCtrl != null)
        {
            if (isPress)
            {
                if (buttonId == BUTTONID.ATTACK)
                {
                    joypadTutorial.SetActive(false);
                    if (!TutorialManager.Instance.IsTutorialAPFinished)
                    {
                        TutorialManager.Instance.IsTutorialAPFinished = true;
                        GameManager.Instance.Save();
                    }
                    IGMPadCtrlManager.Instance.CurPadCtrl.ClickBtn();
                }
            }
            return;
        }
        if (!CombatController.Instance.PlayerAcceptInput)
        {
            if (isPress) return;
        }

        // During an unfinished block tutorial every press is dropped. A SKILL2 release under a
        // gamepad triggers the block directly and stops there; other releases continue to the
        // gates below. Touch blocks during this tutorial come from Update instead.
        if (!TutorialManager.Instance.IsTutorialBlockFinish && TutorialManager.Instance.IsTutorialBlock)
        {
            if (isPress) return;
            else if (buttonId == BUTTONID.SKILL2 && GamePadManager.Instance.GamePadEnabled)
            {
                CombatController.Instance.PressBlockButton();
                return;
            }
        }

	    // Drops the event when the target button is inactive or the SKILL1 button is hidden. The
	    // attack clause applies only without a gamepad. SKILL2 is also dropped while the defense
	    // cooldown mask renders, and SKILL3 while the charge mask renders. SKILL_DASH has no
	    // clause and always passes this gate.
	    if (
	        (!GamePadManager.Instance.GamePadEnabled &&
	         buttonId == BUTTONID.ATTACK &&
	         (!btns[(int) BUTTONID.ATTACK].gameObject.activeSelf ||
	          btns[(int) BUTTONID.SKILL1].IsHidden()))
	        ||
	        (buttonId == BUTTONID.SKILL1 &&
	         (!btns[(int) BUTTONID.SKILL1].gameObject.activeSelf || btns[(int) BUTTONID.SKILL1].IsHidden()))
	        ||
	        (buttonId == BUTTONID.SKILL2 &&
	         (!btns[(int) BUTTONID.SKILL2].gameObject.activeSelf || btns[(int) BUTTONID.SKILL1].IsHidden() ||
              _defenseCDMask.renderer.enabled))
	        ||
	        (buttonId == BUTTONID.SKILL3 &&
	         (!btns[(int) BUTTONID.SKILL3].gameObject.activeSelf || btns[(int) BUTTONID.SKILL1].IsHidden() ||
             _chargeCDMask.renderer.enabled))
	        ||
	        (buttonId == BUTTONID.SKILL4 &&
	         (!btns[(int) BUTTONID.SKILL4].gameObject.activeSelf || btns[(int) BUTTONID.SKILL1].IsHidden()))
	        ||
	        (buttonId == BUTTONID.POWER &&
	         (!btns[(int) BUTTONID.POWER].gameObject.activeSelf || btns[(int) BUTTONID.SKILL1].IsHidden()))
	        ||
	        (buttonId == BUTTONID.POWER2 &&
	         (!btns[(int) BUTTONID.POWER2].gameObject.activeSelf || btns[(int) BUTTONID.SKILL1].IsHidden()))
	        ||
	        (buttonId == BUTTONID.BAG &&
	         (!btns[(int) BUTTONID.BAG].gameObject.activeSelf || btns[(int) BUTTONID.SKILL1].IsHidden()))
	        ||
	        (buttonId == BUTTONID.SPECIAL &&
	         (!btns[9].gameObject.activeSelf || btns[(int) BUTTONID.SKILL1].IsHidden()))
	        ||
	        (buttonId == BUTTONID.PAUSE &&
	         (!btns[(int) BUTTONID.PAUSE].gameObject.activeSelf || btns[(int) BUTTONID.SKILL1].IsHidden())))
	    {
	        return;
	    }

        // Subscribers receive presses and releases alike. Only presses reach TutorialManager
        // below: 1 for attack, 2 for SKILL1.
        if (ButtonPressAction != null) ButtonPressAction(isPress, buttonId);

        if (isPress)
	    {
	        if (buttonId == BUTTONID.ATTACK)
	        {
	            TutorialManager.Instance.OnPressButton(1);
	        }
	        else if (buttonId == BUTTONID.SKILL1)
	        {
	            TutorialManager.Instance.OnPressButton(2);
	        }
	    }
	}

    /// <summary>
    /// Sets this object's z to 200 and recentres _apbg locally, leaving x and y unchanged.
    /// </summary>
    public void MoveIn()
    {
        Vector3 pos = this.transform.position;
        pos.z = 200f;
        this.transform.position = pos;
        _apbg.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    /// <summary>
    /// Sets z to -200 and, unlike MoveIn, leaves _apbg where it is.
    /// </summary>
    public void MoveOut()
    {
        Vector3 pos = this.transform.position;
        pos.z = -200f;
        this.transform.position = pos;
    }

    /// <summary>
    /// While the block tutorial runs, a held SKILL2 button calls PressBlockButton once per frame,
    /// independent of the polled press events.
    /// </summary>
    public void Update()
    {
        if (TutorialManager.Instance.IsTutorialBlock && btns[(int)BUTTONID.SKILL2].controlState == UIButton.CONTROL_STATE.PRESSED)
        {
            CombatController.Instance.PressBlockButton();
        }
    }

    /// <summary>
    /// Maps keys J, K, L, I, O and H to attack, SKILL1, SKILL2, SKILL3, POWER and SKILL4. Each
    /// else-if chain handles at most one key down and one key up per frame, in that priority order.
    /// Two keys pressed on the same frame therefore produce only the first event. Skipped entirely
    /// while a gamepad is enabled.
    /// </summary>
    void InputHandlerMouseKeyboard()
    {
        if (GamePadManager.Instance.GamePadEnabled) return;
        if (Input.GetKeyDown(KeyCode.J))
        {
            ButtonAction(true, BUTTONID.ATTACK);
        }
        else if (Input.GetKeyDown(KeyCode.K))
        {
            ButtonAction(true, BUTTONID.SKILL1);
        }
        else if (Input.GetKeyDown(KeyCode.L))
        {
            ButtonAction(true, BUTTONID.SKILL2);
        }
        else if (Input.GetKeyDown(KeyCode.I))
        {
            ButtonAction(true, BUTTONID.SKILL3);
        }
        else if (Input.GetKeyDown(KeyCode.O))
        {
            ButtonAction(true, BUTTONID.POWER);
        }
        else if (Input.GetKeyDown(KeyCode.H))
        {
            ButtonAction(true, BUTTONID.SKILL4);
        }

        if (Input.GetKeyUp(KeyCode.J))
        {
            ButtonAction(false, BUTTONID.ATTACK);
        }
        else if (Input.GetKeyUp(KeyCode.K))
        {
            ButtonAction(false, BUTTONID.SKILL1);
        }
        else if (Input.GetKeyUp(KeyCode.L))
        {
            ButtonAction(false, BUTTONID.SKILL2);
        }
        else if (Input.GetKeyUp(KeyCode.I))
        {
            ButtonAction(false, BUTTONID.SKILL3);
        }
        else if (Input.GetKeyUp(KeyCode.O))
        {
            ButtonAction(false, BUTTONID.POWER);
        }
        else if (Input.GetKeyUp(KeyCode.H))
        {
            ButtonAction(false, BUTTONID.SKILL4);
        }
    }

    /// <summary>
    /// Switches between a potion icon and its count on both the device and AP copies. With hide
    /// true, the icon is hidden and the count is shown and refreshed from CombatController. id 0 is
    /// health and acts only outside PvP; id 1 is rage. In PvP, showing the rage icon also disables
    /// the POWER2 button. Other ids do nothing.
    /// </summary>
    public void SetHCIconState(int id, bool hide)
    {
        if (id == 0 && !NetworkManager.Instance.IsPVPEnabled)
        {
            _hcIcon1.Hide(hide);
            _hcIcon1_ap.Hide(hide);
            _hpCount.Hide(!hide);
            _hpCount_ap.Hide(!hide);

            if (hide)
            {
                _hpCount.Text = CombatController.Instance._hpPotionAmount.ToString();
                _hpCount_ap.Text = CombatController.Instance._hpPotionAmount.ToString();
            }
        }
        else if (id == 1)
        {
            _hcIcon2.Hide(hide);
            _hcIcon2_ap.Hide(hide);
            _rageCount.Hide(!hide);
            _rageCount_ap.Hide(!hide);

            if (hide)
            {
                _rageCount.Text = CombatController.Instance._ragePotionAmount.ToString();
                _rageCount_ap.Text = CombatController.Instance._ragePotionAmount.ToString();
            }
            else if (NetworkManager.Instance.IsPVPEnabled)
                btns[(int)BUTTONID.POWER2].controlIsEnabled = false;
        }
    }

    /// <summary>
    /// Waits briefly, then hides every uiObj_ShowInTV object unless split screen is on.
    /// uiObj_ShowInTV must be non-null by then.
    /// </summary>
    IEnumerator WaitForHideObj()
    {
        yield return new WaitForSeconds(0.001f);
        if (!AirPlayManager.Instance.SplitScreenEnabled)
        {
            foreach (var go in uiObj_ShowInTV)
            {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides the gamepad icons, the background and all potion icons and counts, and empties the
    /// special cooldown text. PvP also hides the buffer and position controls and the rage icons.
    /// PvE instead builds the promotion UI that Start registers, and hides SKILL4. The buttons are
    /// then laid out for the current display mode.
    /// </summary>
    void Awake()
    {
		hpGamepadIcon.SetActive(false);
        rageGamepadIcon.SetActive(false);

        _apbg.gameObject.SetActive(false);
        _hcIcon1.Hide(true);
        _hcIcon2.Hide(true);
        _hpCount.Hide(true);
        _rageCount.Hide(true);
        _hcIcon1_ap.Hide(true);
        _hcIcon2_ap.Hide(true);
        _hpCount_ap.Hide(true);
        _rageCount_ap.Hide(true);

        _specialCDTime.Text = string.Empty;

        // SKILL4 is activated here; in PvE the Hide call below still hides it.
        btns[(int)BUTTONID.SKILL4].gameObject.SetActive(true);

        if (NetworkManager.Instance.IsPVPEnabled)
        {
            _bufferFlash.Hide(true);
            _positonButton.Hide(true);
            _btn6_ap.Hide(true);
            _bufferButton.Hide(true);
            _hcIcon2.gameObject.SetActive(false);
            _hcIcon2_ap.gameObject.SetActive(false);
        }
        else
        {
            _promotion = new PromotionUI(0, 0f, false);
            _promotion.addFlag(_bufferFlash);
            btns[(int)BUTTONID.SKILL4].Hide(true);
        }

        if (AirPlayManager.Instance.SplitScreenEnabled)
        {
            SetBtnPosAP();
        }
        else
        {
            SetBtnPosDefault();
        }
    }

    /// <summary>
    /// Applies fixed local positions to the skill buttons, split at a screen width of 1000 pixels,
    /// and keeps each button's current z. Only the wider branch also resizes the attack button to
    /// 135 by 135 and moves it to (-95, 95).
    /// </summary>
    void AdjustButtonSizeAndPos()
    {
        if (Screen.width > 1000)
        {
            btns[(int)BUTTONID.ATTACK].SetSize(135f,135f);
            Vector3 tmpPos = btns[(int)BUTTONID.ATTACK].gameObject.transform.localPosition;
            tmpPos.x = -95.0f;
            tmpPos.y = 95.0f;
            btns[(int)BUTTONID.ATTACK].gameObject.transform.localPosition = tmpPos;

            tmpPos = btns[(int)BUTTONID.SKILL1].gameObject.transform.localPosition;
            tmpPos.x = -151.6f;
            tmpPos.y = 191.9f;
            btns[(int)BUTTONID.SKILL1].gameObject.transform.localPosition = tmpPos;

            tmpPos = btns[(int)BUTTONID.SKILL2].gameObject.transform.localPosition;
            tmpPos.x = -60f;
            tmpPos.y = 196.7f;
            btns[(int)BUTTONID.SKILL2].gameObject.transform.localPosition = tmpPos;

            tmpPos = btns[(int)BUTTONID.SKILL3].gameObject.transform.localPosition;
            tmpPos.x = -210f;
            tmpPos.y = 125.4f;
            btns[(int)BUTTONID.SKILL3].gameObject.transform.localPosition = tmpPos;

            tmpPos = btns[(int)BUTTONID.SKILL4].gameObject.transform.localPosition;
            tmpPos.x = -196f;
            tmpPos.y = 38f;
            btns[(int)BUTTONID.SKILL4].gameObject.transform.localPosition = tmpPos;
        }
        else
        {
            Vector3 tmpPos = btns[(int)BUTTONID.SKILL1].gameObject.transform.localPosition;
            tmpPos = btns[(int)BUTTONID.SKILL1].gameObject.transform.localPosition;
            tmpPos.x = -155.6f;
            tmpPos.y = 220.9f;
            btns[(int)BUTTONID.SKILL1].gameObject.transform.localPosition = tmpPos;

            tmpPos = btns[(int)BUTTONID.SKILL2].gameObject.transform.localPosition;
            tmpPos.x = -49.6f;
            tmpPos.y = 222.7f;
            btns[(int)BUTTONID.SKILL2].gameObject.transform.localPosition = tmpPos;

            tmpPos = btns[(int)BUTTONID.SKILL3].gameObject.transform.localPosition;
            tmpPos.x = -234f;
            tmpPos.y = 131.4f;
            btns[(int)BUTTONID.SKILL3].gameObject.transform.localPosition = tmpPos;

            tmpPos = btns[(int)BUTTONID.SKILL4].gameObject.transform.localPosition;
            tmpPos.x = -234f;
            tmpPos.y = 26f;
            btns[(int)BUTTONID.SKILL4].gameObject.transform.localPosition = tmpPos;
        }
    }

    /// <summary>
    /// Resets the polled press state and the defense lock, starts polling and the delayed TV hide,
    /// then names each button's release method. Attack, the four skills and btns element 9 get
    /// OnReleaseDoNothing, since CheckButtonState polls exactly those indices. POWER, POWER2, BAG
    /// and PAUSE report through their own release handlers.
    /// </summary>
    void Start()
    {
        _latsActive0 = false;
        _latsActive1 = false;
        _latsActive2 = false;
        _latsActive3 = false;
        _latsActive9 = false;
        _forceLock2 = false;

        StartCoroutine(CheckButtonState());

        StartCoroutine(WaitForHideObj());

        btns[(int)BUTTONID.ATTACK].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.ATTACK].methodToInvoke = "OnReleaseDoNothing";
        btns[(int)BUTTONID.SKILL1].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL1].methodToInvoke = "OnReleaseDoNothing";
        btns[(int)BUTTONID.SKILL2].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL2].methodToInvoke = "OnReleaseDoNothing";
        btns[(int)BUTTONID.SKILL3].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL3].methodToInvoke = "OnReleaseDoNothing";
        btns[(int)BUTTONID.SKILL4].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL4].methodToInvoke = "OnReleaseDoNothing";
        btns[(int)BUTTONID.POWER].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.POWER].methodToInvoke = "OnReleaseInPowerButton";
        btns[(int)BUTTONID.POWER2].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.POWER2].methodToInvoke = "OnReleaseInPower2Button";
        btns[(int)BUTTONID.BAG].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.BAG].methodToInvoke = "OnReleaseInBagButton";
        btns[(int)BUTTONID.PAUSE].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.PAUSE].methodToInvoke = "OnReleaseInPauseButton";
        btns[9].scriptWithMethodToInvoke = this;
        btns[9].methodToInvoke = "OnReleaseDoNothing";

        _chargeCDMask.renderer.enabled = false;
        _chargeCDTime.Text = string.Empty;

        _defenseCDMask.renderer.enabled = false;
        _defenseCDTime.Text = string.Empty;

        // Skipped in PvP, where Awake does not create _promotion.
        if (!NetworkManager.Instance.IsPVPEnabled)
            PromotionManager.Instance.getPromotionData("Buff_potions_discount").addUI(_promotion);

        // Each gamepad potion icon is shown only when its potion button is not hidden.
        if (GamePadManager.Instance.GamePadEnabled)
        {
            if (!btns[(int)BUTTONID.POWER].IsHidden())
            {
                hpGamepadIcon.SetActive(true);
            }
            if (!btns[(int)BUTTONID.POWER2].IsHidden())
            {
                rageGamepadIcon.SetActive(true);
            }
        }
        else
        {
            hpGamepadIcon.SetActive(false);
            rageGamepadIcon.SetActive(false);
        }
    }

	/// <summary>
	/// Restores the single-screen callbacks and unhides the skill, potion, bag and pause buttons,
	/// plus the potion icons and counts. SKILL4 is unhidden only in PvP, keeping the hidden state
	/// Awake gave it in PvE.
	/// </summary>
	public void SetBtnInvokeToDefault()
    {
        btns[(int)BUTTONID.ATTACK].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.ATTACK].methodToInvoke = "OnReleaseDoNothing";
        btns[(int)BUTTONID.SKILL1].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL1].methodToInvoke = "OnReleaseDoNothing";
        btns[(int)BUTTONID.SKILL2].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL2].methodToInvoke = "OnReleaseDoNothing";
        btns[(int)BUTTONID.SKILL3].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL3].methodToInvoke = "OnReleaseDoNothing";

        btns[(int)BUTTONID.SKILL1].Hide(false);
        btns[(int)BUTTONID.SKILL2].Hide(false);
        btns[(int)BUTTONID.SKILL3].Hide(false);

	    if (NetworkManager.Instance.IsPVPEnabled)
	    {
	        btns[(int)BUTTONID.SKILL4].Hide(false);
	    }
        btns[(int)BUTTONID.POWER].Hide(false);
        btns[(int)BUTTONID.POWER2].Hide(false);
        btns[(int)BUTTONID.BAG].Hide(false);
        btns[(int)BUTTONID.PAUSE].Hide(false);

        _hcIcon1.gameObject.SetActive(true);
        _hcIcon2.gameObject.SetActive(true);
        _hpCount.gameObject.SetActive(true);
        _rageCount.gameObject.SetActive(true);

        Logger.log(LOG_TYPE.AirPlay, "set invoke default");
    }

    /// <summary>
    /// Split-screen callbacks: attack and SKILL1 to SKILL3 report through the OnRelease methods
    /// below. All skill, potion, bag and pause buttons are hidden, and the device potion icons and
    /// counts are deactivated.
    /// </summary>
    public void SetBtnInvokeToAP()
    {
        btns[(int)BUTTONID.ATTACK].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.ATTACK].methodToInvoke = "OnReleaseAttackBtn";
        btns[(int)BUTTONID.SKILL1].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL1].methodToInvoke = "OnReleaseSkill1Btn";
        btns[(int)BUTTONID.SKILL2].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL2].methodToInvoke = "OnReleaseSkill2Btn";
        btns[(int)BUTTONID.SKILL3].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL3].methodToInvoke = "OnReleaseSkill3Btn";

        btns[(int)BUTTONID.SKILL1].Hide(true);
        btns[(int)BUTTONID.SKILL2].Hide(true);
        btns[(int)BUTTONID.SKILL3].Hide(true);
        btns[(int)BUTTONID.SKILL4].Hide(true);

        btns[(int)BUTTONID.POWER].Hide(true);
        btns[(int)BUTTONID.POWER2].Hide(true);
        btns[(int)BUTTONID.BAG].Hide(true);
        btns[(int)BUTTONID.PAUSE].Hide(true);

        _hcIcon1.gameObject.SetActive(false);
        _hcIcon2.gameObject.SetActive(false);
        _hpCount.gameObject.SetActive(false);
        _rageCount.gameObject.SetActive(false);

        Logger.log(LOG_TYPE.AirPlay, "set invoke ap");
    }

    /// <summary>
    /// Reports the release as a press event (isPress true); no matching release event is sent.
    /// </summary>
    void OnReleaseAttackBtn()
    {
        ButtonAction(true, BUTTONID.ATTACK);
    }

    void OnReleaseSkill1Btn()
    {
        ButtonAction(true, BUTTONID.SKILL1);
    }

    void OnReleaseSkill2Btn()
    {
        ButtonAction(true, BUTTONID.SKILL2);
    }

    void OnReleaseSkill3Btn()
    {
        ButtonAction(true, BUTTONID.SKILL3);
    }

    /// <summary>
    /// Target for buttons whose events come from polling, so the release callback adds nothing.
    /// </summary>
    public void OnReleaseDoNothing() { /* DO NOTHING! */ }

    /// <summary>
    /// Potion, bag and pause buttons are not polled, so these release callbacks are their only path
    /// into ButtonAction, always as a press.
    /// </summary>
    public void OnReleaseInPowerButton()
    {
        ButtonAction(true, BUTTONID.POWER);
    }

    public void OnReleaseInPower2Button()
    {
        ButtonAction(true, BUTTONID.POWER2);
    }

    public void OnReleaseInBagButton()
    {
        ButtonAction(true, BUTTONID.BAG);
    }
    public void OnReleaseInPauseButton()
    {
        ButtonAction(true, BUTTONID.PAUSE);
    }

    /// <summary>
    /// Polls every 0.02 seconds for as long as the coroutine runs. It compares each button's
    /// PRESSED state with the last one seen and calls ButtonAction only on a change. Example: a
    /// touch held across many polls yields one press event and one release event. The attack state
    /// is recorded even while a pad menu controller is active, but it is forwarded only when none
    /// is.
    /// </summary>
    IEnumerator CheckButtonState()
    {
        for (; ; )
        {
            bool isActive = false;
            // Indices 0 to 4 follow BUTTONID ATTACK through SKILL4; index 9 is reported as
            // SPECIAL.
            if (btns[0].controlState == UIButton.CONTROL_STATE.PRESSED)
                isActive = true;
            else
                isActive = false;

            if (_latsActive0 != isActive)
            {
                _latsActive0 = isActive;
                if (IGMPadCtrlManager.Instance.CurPadCtrl == null)
                {
                    ButtonAction(_latsActive0, BUTTONID.ATTACK);
                }
            }

            if (btns[1].controlState == UIButton.CONTROL_STATE.PRESSED)
                isActive = true;
            else
                isActive = false;

            if (_latsActive1 != isActive)
            {
                _latsActive1 = isActive;
                ButtonAction(_latsActive1, BUTTONID.SKILL1);
            }

            if (btns[2].controlState == UIButton.CONTROL_STATE.PRESSED)
                isActive = true;
            else
                isActive = false;
            if (_latsActive2 != isActive)
            {
                _latsActive2 = isActive;
                ButtonAction(_latsActive2, BUTTONID.SKILL2);
            }

            if (btns[3].controlState == UIButton.CONTROL_STATE.PRESSED)
                isActive = true;
            else
                isActive = false;
            if (_latsActive3 != isActive)
            {
                _latsActive3 = isActive;
                ButtonAction(_latsActive3, BUTTONID.SKILL3);
            }

            if (btns[4].controlState == UIButton.CONTROL_STATE.PRESSED)
                isActive = true;
            else
                isActive = false;
            if (_latsActive4 != isActive)
            {
                _latsActive4 = isActive;
                ButtonAction(_latsActive4, BUTTONID.SKILL4);
            }

            if (btns[9].controlState == UIButton.CONTROL_STATE.PRESSED)
                isActive = true;
            else
                isActive = false;
            if (_latsActive9 != isActive)
            {
                _latsActive9 = isActive;
                ButtonAction(_latsActive9, BUTTONID.SPECIAL);
            }

            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Menus that may be showing; the three summary values delay the joypad tutorial by 3 seconds.
    /// </summary>
    public enum IGM
    {
        NONE = 0,
        PAUSE,
        SUMMPVE,
        SUMMCOOP,
        SUMMPVP,
        RESURGE,
        POPUP
    }

    /// <summary>
    /// Padding added to the AP background: three times this value to the width and once to the
    /// height.
    /// </summary>
    float bgoffset = 30f;

    public GameObject hpGamepadIcon;
    public GameObject rageGamepadIcon;

    /// <summary>
    /// Layout tables parallel to btns: element i supplies position and local scale for button i.
    /// Phone tables serve phones, pods and unknown devices; Pad tables serve both pad types.
    /// </summary>
    public Transform[] btnPosPvEDefaultPhone;
    public Transform[] btnPosPvPDefaultPhone;
    public Transform[] btnPosPvEAPPhone;
    public Transform[] btnPosPvPAPPhone;

    public Transform[] btnPosPvEDefaultPad;
    public Transform[] btnPosPvPDefaultPad;
    public Transform[] btnPosPvEAPPad;
    public Transform[] btnPosPvPAPPad;

    /// <summary>
    /// Indexed by BUTTONID for ATTACK through PAUSE, with element 9 used for SPECIAL.
    /// </summary>
    public UIButton[] btns;
    public PackedSprite _hcIcon1;
	public PackedSprite _hcIcon2;

	public SpriteText _hpCount;
    public SpriteText _rageCount;

	/// <summary>
	/// Cooldown masks also gate input in ButtonAction: a rendering defense mask blocks SKILL2, and
	/// a rendering charge mask blocks SKILL3.
	/// </summary>
	public SpriteText _chargeCDTime;
	public PackedSprite _chargeCDMask;

	public SpriteText _specialCDTime;
	public PackedSprite _specialCDMask;

    public SpriteText _defenseCDTime;
	public PackedSprite _defenseCDMask;

	/// <summary>
	/// Background sized per device by the layout methods and recentred by MoveIn; Awake starts it
	/// inactive.
	/// </summary>
	public PackedSprite _apbg;
	public UIButton _btn5_ap;
	public UIButton _btn6_ap;
	public PackedSprite _hcIcon1_ap;
	public PackedSprite _hcIcon2_ap;
	public SpriteText _hpCount_ap;
    public SpriteText _rageCount_ap;

    public GameObject joypadTutorial;

    public IGM igmNowShowing = IGM.NONE;


    /// <summary>
    /// Visibility groups switched by SetUIToDefault and SetUIToAP; arrows and hint effects are
    /// added and removed at runtime.
    /// </summary>
    public List<GameObject> uiObj_HideInTV;
    public List<GameObject> uiObj_MoveToDevice;
    public List<GameObject> uiObj_ShowInTV;
    public List<GameObject> uiObj_ShowInDevice;

    /// <summary>
    /// Placements repositioned by SetAnchor.
    /// </summary>
    public List<EZScreenPlacement> uiObj_AdjustAnchor;

    public GameObject _particle;
    public GameObject _blockArrow;
    /// <summary>
    /// Arrow instances from ShowArrow. The device copy follows SKILL2 in SetPartPos, and
    /// DestroyArrow destroys both.
    /// </summary>
    GameObject _blockArrowObj = null;
    GameObject _blockArrowObj_ap = null;

    /// <summary>
    /// SPECIAL marks that no hint is active.
    /// </summary>
    BUTTONID curHintBtn = BUTTONID.SPECIAL;

    /// <summary>
    /// Last polled pressed state per button, used by CheckButtonState to report only changes.
    /// </summary>
    private bool _latsActive0 = false;
    private bool _latsActive1 = false;
    private bool _latsActive2 = false;
    private bool _latsActive3 = false;
    private bool _latsActive4 = false;
    private bool _latsActive9 = false;

    /// <summary>
    /// Set while LockButtonSecond counts down; SetButtonState ignores SKILL2 while it is true.
    /// </summary>
    private bool _forceLock2 = false;

    public SpriteBase _bufferFlash;
    public UIButton _bufferButton;
    public UIButton _positonButton;
    private PromotionUI _promotion;

    GameObject _arrowObj_ap = null;
    public GameObject tutorialHintAP_attack;
    public GameObject tutorialHintAP_skill1;
    public GameObject tutorialHintAP_skill2;
    public GameObject tutorialHintAP_skill3;
    public GameObject tutorialHintAP_devicebg;
    /// <summary>
    /// Effects spawned by PlayParticle, with their ParticleManager ids; StopPartilce stops them by
    /// id and clears the references.
    /// </summary>
    GameObject pulsepartcleDefault;
    GameObject pulsepartcleOnTVWhenAP;
    GameObject pulsepartcleOnDeviceWhenAP;
    int _pid;
    int _pid_ap;
    int _pid_ap1;

    /// <summary>
    /// Gamepad anchors for SKILL1 to SKILL4, read by SetBtnPosDefault.
    /// </summary>
    public Transform pos_gamepad_dash;
    public Transform pos_gamepad_block;
    public Transform pos_gamepad_charge;
    public Transform pos_gamepad_dodge;
}
