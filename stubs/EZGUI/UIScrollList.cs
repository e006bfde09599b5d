// Stand-in for EZ GUI's UIScrollList (EZ GUI is not on this machine): a list that holds item objects (each with an
// IUIListObject component) under its own GameObject and hands them out by index. It keeps its viewable area,
// spacing, orientation and scroll position; nothing is laid out or drawn here.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
    public enum ORIENTATION
    {
        HORIZONTAL,
        VERTICAL
    }

    public ORIENTATION orientation = ORIENTATION.HORIZONTAL;
    public Vector2 viewableArea;
    public float itemSpacing;
    public bool touchScroll = true;
    public UISlider slider;

    List<IUIListObject> m_Items = new List<IUIListObject>();
    float m_ScrollPos;

    // A list is dragged through a collider on its own GameObject, which it brings along.
    protected virtual void Awake()
    {
        if (GetComponent<Collider>() == null)
        {
            gameObject.AddComponent<BoxCollider>();
        }
    }

    public Collider collider
    {
        get { return GetComponent<Collider>(); }
    }

    public int Count
    {
        get { return m_Items.Count; }
    }

    public IUIListObject GetItem(int index)
    {
        if (index < 0 || index >= m_Items.Count)
        {
            return null;
        }
        return m_Items[index];
    }

    public void AddItem(GameObject itemGO)
    {
        IUIListObject item = itemGO == null ? null : itemGO.GetComponent<IUIListObject>();
        if (item == null)
        {
            Debug.LogError(name + ": the object added to the list has no IUIListObject component");
            return;
        }
        itemGO.transform.parent = transform;
        m_Items.Add(item);
    }

    public void RemoveItem(IUIListObject item, bool destroy, bool doEasing)
    {
        if (m_Items.Remove(item) && destroy)
        {
            Destroy(item.gameObject);
        }
    }

    public virtual void ClearList(bool destroy)
    {
        if (destroy)
        {
            foreach (IUIListObject item in m_Items)
            {
                Destroy(item.gameObject);
            }
        }
        m_Items.Clear();
        m_ScrollPos = 0f;
    }

    public void ScrollListTo(float pos)
    {
        m_ScrollPos = Mathf.Clamp01(pos);
    }

    // Places the list's camera and items for the viewable area; there is no camera or layout here.
    public void SetupCameraAndSizes()
    {
    }
}
