// Stand-in for EZ GUI's UIButton (EZ GUI is not on this machine): a push button; its control state follows
// controlIsEnabled (DISABLED while disabled) and SetControlState. A tap is handled by AutoSpriteControlBase.OnInput.
using UnityEngine;

public class UIButton : AutoSpriteControlBase
{
    public enum CONTROL_STATE
    {
        NORMAL,
        PRESSED,
        DISABLED
    }

    CONTROL_STATE m_ControlState = CONTROL_STATE.NORMAL;

    public CONTROL_STATE controlState
    {
        get { return m_ControlState; }
    }

    public override bool controlIsEnabled
    {
        get { return base.controlIsEnabled; }
        set
        {
            base.controlIsEnabled = value;
            m_ControlState = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED;
        }
    }

    public void SetControlState(CONTROL_STATE s)
    {
        m_ControlState = s;
        base.controlIsEnabled = s != CONTROL_STATE.DISABLED;
    }
}
