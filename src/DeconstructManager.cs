/*
 * Picks a deconstruction element for an item level and is reached through a lazily found scene
 * singleton. Instance looks up the DeconstructManager in the scene on first use and caches it, and
 * OnDestroy clears the cache so the next access searches again.
 */
using UnityEngine;

public class DeconstructManager : MonoBehaviour {

	private static DeconstructManager _instance = null;
    public static DeconstructManager Instance
    {
        get
        {
            // Unity's overloaded null test also treats a destroyed component as null, so a stale
            // cached reference triggers a fresh scene lookup.
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(DeconstructManager)) as DeconstructManager;
            }
            return _instance;
        }
    }
	
	public DeconstructDataBase _deconstructDataBase;
	
	
	void OnDestroy()
    {
        _instance = null;
    }
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// itemLevel is 1-based: level 3 reads _dataTable[2]'s weights, and a roll result of 0 is
	/// returned as element 1; a level of 0 or below would index before the table.
	/// </summary>
	public int GetDeconstructElement (int itemLevel)
	{
		int element = RollUtility.GetRollResult(_deconstructDataBase._dataTable[itemLevel-1]._weight);
		
		return element + 1;
	}
}
