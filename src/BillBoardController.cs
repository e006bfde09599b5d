/*
 * Shows at most two floating text billboards under one anchor, each removed after a timed delay or
 * when a newer one pushes it out. Each call to addText spawns an item, registers a TimerManager
 * callback keyed by a running ID, and moves every live item up. Materials act as a pool: a
 * material is flagged true while an item holds it and false again when that item is deleted.
 * onTimeUp and eviction both end in deleteItem, which clears the item from every table.
 */
using UnityEngine;
using System.Collections.Generic;



public class BillBoardController : MonoBehaviour, TimerCallBack{
	/// <summary>
	/// Cap on items on screen; adding a third evicts the oldest.
	/// </summary>
	private const int MAX = 2;
	
	static BillBoardController _instance;
	public Dictionary<Material,bool> _gcNameMaterial;
	
	public GameObject _textPrefab;
	private int _currentID;
	public Material[] _gcMaterials;
	
	public Transform _anchor;
	
	public float _moveTime = 0.5f;
	public float _offset = 1f;
	public float _lastTime = 2f;
	
	Dictionary<int,BillBoardItemController> _texts = new Dictionary<int, BillBoardItemController>();
	List<BillBoardItemController> _items = new List<BillBoardItemController>(); 
    
	public static BillBoardController Instance{
		get{
			return _instance;
		}
	}
	
	void Awake()
	{
		_instance = this;
		_gcNameMaterial = new Dictionary<Material, bool>();
		foreach( Material mat in _gcMaterials)
		{
			_gcNameMaterial.Add(mat,false);
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnDestroy()
	{
		_instance = null;	
		// Drops all pending timers for this object so none fire into a destroyed controller.
		if(TimerManager.Instance != null)
		   TimerManager.Instance.removeAllOfOne(this);
	}
	
	public void addText(string text, string gcName)
	{
		GameObject go = Instantiate(_textPrefab) as GameObject;
		BillBoardItemController item = go.GetComponent<BillBoardItemController>();
		
		// The new item is stored under its ID before eviction, and it is not yet in _items, so
		// eviction can never pick it.
		_texts.Add(_currentID,item);
		item.Id = _currentID;
		go.transform.parent = _anchor;

		// The timer carries the item ID; if the item is evicted first, onTimeUp finds no entry and
		// does nothing.
		TimerManager.Instance.register(_lastTime,this,_currentID);
		
		// Example: texts A and B are shown and C arrives; A is deleted and its material freed
		// before C picks one.
		if(_items.Count == MAX)
		{
			BillBoardItemController ic = _items[0];
			_items.RemoveAt(0);
			deleteItem(ic);
		}
		
		// The first material not flagged in use goes to the new item.
		foreach (Material mat in _gcNameMaterial.Keys)
		{
			if(!_gcNameMaterial[mat])
			{
				item.setup(text,gcName,mat);
				_gcNameMaterial[mat] = true;
				break;
			}
		}
		
		_items.Add(item);
		foreach (BillBoardItemController i in _items)
		{
			i.move(_moveTime,_offset);
		}
		
		_currentID++;
	}
	
	void deleteItem(BillBoardItemController ic)
	{
		_gcNameMaterial[ic.getMaterial()] = false;
		Destroy(ic.gameObject);
		_texts.Remove(ic.Id);
		_items.Remove(ic);
	}
	
	public void onTimeUp(int id, float passTime)
	{
		// The ID may already be gone through eviction.
		if(_texts.ContainsKey(id))
	        deleteItem(_texts[id]);
		
		if(id == -1)
		    addText("asdsgdlskgj",null);
	}
}
