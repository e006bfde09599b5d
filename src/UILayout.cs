/*
 * Places child transforms on an evenly spaced grid inside a width-by-height box less its insets.
 * Awake copies the inspector arrays into parallel lists of transforms and ids, and every add or
 * remove lays the grid out again. The two lists must keep the same length and order, because ids
 * are matched to objects by index.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Insets
{
    public float _left, _right, _top, _bottom;
}

public class UILayout : MonoBehaviour {
    public int _row = 1;
    public int _column = 1;

    public Insets _insets;

    public Transform[] _objs;
    public int[] _ids;


    public float _width = 0;
    public float _height = 0;

    List<Transform> _objList;
    List<int> _idList;

    public List<Transform> ObjList { get { return _objList; } }
    public List<int> IdList { get { return _idList; } }
    // Use this for initialization
    void Awake () {
        _objList = new List<Transform>();
        _idList = new List<int>();
        // An object with no matching entry in _ids gets its own index as its id.
        for (int i = 0; i < _objs.Length; i++)
        {
            _objList.Add(_objs[i]);
            if (i >= _ids.Length)
            {
                _idList.Add(i);
            }
            else
            {
                _idList.Add(_ids[i]);
            }
        }

        setLayout();
    }
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void addObj(Transform tran, int id)
    {
        _objList.Add( tran);
        _idList.Add(id);
        setLayout();
    }

    /// <summary>
    /// Removes and destroys only the first object with this id, then lays out the grid again; an
    /// unknown id changes nothing.
    /// </summary>
    public void removeObjByID(int id)
    {
        for (int i = 0; i < _idList.Count; i++)
        {
            if (_idList[i] == id)
            {
                _idList.RemoveAt(i);
                GameObject destory = _objList[i].gameObject;
                _objList.RemoveAt(i);
                Destroy(destory);
                setLayout();
                return;
            }
        }
    }

    public GameObject getObjeByID(int id)
    {
        for (int i = 0; i < _idList.Count; i++)
        {
            if (_idList[i] == id)
            {
                return _objList[i].gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Splits each axis into column+1 or row+1 equal gaps and puts an object at each inner point,
    /// filling rows left to right from the top. Example: width 300, no insets and two columns give
    /// d_x 100 and x positions -50 and 50. Objects beyond row times column keep their positions.
    /// </summary>
    public void setLayout()
    {
        float delta_x = _width - _insets._left - _insets._right;
        float delta_y = _height - _insets._top - _insets._bottom;

        float start_x = -_width / 2 + _insets._left;
        float start_y = _height / 2 - _insets._top;
        float d_x = delta_x / (_column + 1);
        float d_y = delta_y / (_row + 1);
        start_x += d_x;
        start_y -= d_y;
        int index = 0;
        for (int i = 0; i < _row; i++)
        {
            for (int j = 0; j < _column; j++)
            {
                if (index >= _objList.Count)
                {
                    return;
                }
                _objList[index].localPosition = new Vector3(start_x, start_y, 0);
                // start_x is reset when a row ends, so each new row aligns under the one above.
                start_x += d_x;
                index++;
            }
            start_x -= d_x * _column;
            // The y value shrinks each row and starts below the top edge, so rows move downward on
            // screen.
            start_y -= d_y;
        }
    }
}
