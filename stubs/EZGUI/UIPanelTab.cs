// Stand-in for EZ GUI's UIPanelTab (EZ GUI is not on this machine): a radio-style tab; its Value says whether it is
// the selected tab. Tabs under the same parent form one group: selecting one (by a tap or by Value = true)
// deselects the others.
using UnityEngine;

public class UIPanelTab : AutoSpriteControlBase
{
    bool m_Value;

    public bool Value
    {
        get { return m_Value; }
        set
        {
            m_Value = value;
            Transform parent = transform.parent;
            if (!value || parent == null)
            {
                return;
            }
            for (int i = 0; i < parent.childCount; i++)
            {
                UIPanelTab other = parent.GetChild(i).GetComponent<UIPanelTab>();
                if (other != null && other != this)
                {
                    other.m_Value = false;
                }
            }
        }
    }

    protected override void OnTapped()
    {
        Value = true;
    }
}
