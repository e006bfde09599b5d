// Stand-in for EZ GUI's UIStateToggleBtn (EZ GUI is not on this machine): a button that steps through states
// (two unless stateLabels says more); a tap moves it to the next state before its handlers run. Entering a state
// whose label is set shows that label as the button's text.
using UnityEngine;

public class UIStateToggleBtn : AutoSpriteControlBase
{
    public string[] stateLabels = new string[2];

    int m_State;

    public int StateNum
    {
        get { return m_State; }
    }

    public int ToggleState()
    {
        SetToggleState(m_State + 1);
        return m_State;
    }

    public void SetToggleState(int s)
    {
        int count = stateLabels != null && stateLabels.Length > 0 ? stateLabels.Length : 1;
        m_State = ((s % count) + count) % count;
        if (stateLabels != null && m_State < stateLabels.Length && !string.IsNullOrEmpty(stateLabels[m_State]))
        {
            Text = stateLabels[m_State];
        }
    }

    public void SetState(int s)
    {
        SetToggleState(s);
    }

    protected override void OnTapped()
    {
        ToggleState();
    }
}
