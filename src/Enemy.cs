/*
 * Serializable enemy entry that links an id and a prefab name to a prefab, with a flag saying
 * whether the enemy should be cached.
 */
using UnityEngine;

[System.Serializable]
public class Enemy
{
	public string _id;
	public string _prefabName;
	
	[LateAttribute]
	public GameObject _prefab;
	public bool _isNeedCache = false;
    [HideInInspector]
    public string _prefabId;

	public string Id
	{
		get { return _id; }
	}
	
	public string PrefabName
	{
		get {return _prefabName;}
	}
	
    /// <summary>
    /// Returns the assigned prefab, or resolves it from _prefabId through AssetId.Resolve and
    /// caches it. EnemyManager's indexer reads prefabs through this property.
    /// </summary>
    public GameObject Prefab
    {
        get
        {
            if (_prefab != null)
            {
                return _prefab;
            }
            _prefab = AssetId.Resolve<GameObject>(_prefab, _prefabId);
            return _prefab;
        }
    }
	
	public bool IsNeedCache
	{
		get { return _isNeedCache; }
		set { _isNeedCache = value; }
	}
	
}
