// Stand-in for EZ GUI's UIListItemContainer (EZ GUI is not on this machine): a GameObject of several controls that is
// one item of a scroll list; it carries the data the game attaches to the item.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
    object m_Data;

    public object Data
    {
        get { return m_Data; }
        set { m_Data = value; }
    }
}
