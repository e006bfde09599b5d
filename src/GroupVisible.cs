/*
 * Switches named groups of objects on and off while tracking one group index as shown. When
 * _isSwitch is set, showing a group first hides the previously shown one; without it, several
 * groups can be active at once. Start shows the group at _showGroupIndex.
 */
using UnityEngine;

[System.Serializable]
public class VisibleGroup
{
    public string _name;
    public GameObject[] _members;
}

public class GroupVisible : MonoBehaviour {

    public VisibleGroup[] _groups;
    public int _showGroupIndex;

    public bool _isSwitch;
    
	// Use this for initialization
	void Awake () {
	
	}

    void Start()
    {
        visible(_showGroupIndex, true);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    
    public void showGroup(int index)
    {
		// An index of -1 means no group is shown, so there is nothing to hide.
		if (this._isSwitch && _showGroupIndex != index && _showGroupIndex >= 0)
		{
			this.visible(this._showGroupIndex, false);			
		}
		this._showGroupIndex = index;		
        this.visible(index, true);
    }
    public void hideGroup(int index)
    {
        // Only the tracked group can be hidden; any other index is ignored.
        if (index == this._showGroupIndex)
        {
            this._showGroupIndex = -1;
            this.visible(index, false);
        }
    }

    /// <summary>
    /// index must lie within _groups.
    /// </summary>
    private void visible(int index, bool isShow)
    {
        foreach (GameObject obj in this._groups[index]._members)
        {
            obj.SetActive(isShow);
        }
    }

    /// <summary>
    /// The first group with a matching name wins, and an unknown name does nothing.
    /// </summary>
    public void showGroup(string name)
    {
        for (int i = 0; i < this._groups.Length; i++)
        {
            if (this._groups[i]._name == name)
            {
                this.showGroup(i);
                return;
            }
        }
    }
    public void hideGroup(string name)
    {
        for (int i = 0; i < this._groups.Length; i++)
        {
            if (this._groups[i]._name == name)
            {
                this.hideGroup(i);
                return;
            }
        }
    }
}
