// Stand-in for EZ GUI's UIPanelManager (EZ GUI is not on this machine): shows one of the panels on its child
// GameObjects at a time: bringing one in (by name or child index) dismisses the one shown before.
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
    UIPanelBase m_CurrentPanel;

    public void BringIn(string panelName)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            UIPanelBase panel = child.GetComponent<UIPanelBase>();
            if (panel != null && child.name == panelName)
            {
                Show(panel);
                return;
            }
        }
        Debug.LogWarning(name + ": no panel named " + panelName);
    }

    public void BringIn(int index)
    {
        int n = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            UIPanelBase panel = transform.GetChild(i).GetComponent<UIPanelBase>();
            if (panel == null)
            {
                continue;
            }
            if (n == index)
            {
                Show(panel);
                return;
            }
            n++;
        }
        Debug.LogWarning(name + ": no panel at index " + index);
    }

    public void Dismiss()
    {
        if (m_CurrentPanel != null)
        {
            UIPanelBase panel = m_CurrentPanel;
            m_CurrentPanel = null;
            panel.Dismiss();
        }
    }

    public void AddChild(GameObject panelObj)
    {
        panelObj.transform.parent = transform;
    }

    void Show(UIPanelBase panel)
    {
        if (m_CurrentPanel != null && m_CurrentPanel != panel)
        {
            m_CurrentPanel.Dismiss();
        }
        m_CurrentPanel = panel;
        panel.BringIn();
    }
}
