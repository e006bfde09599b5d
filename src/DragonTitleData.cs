/*
 * Serializable title record with the points it needs, its sc and element awards, and a picture
 * prefab that can be loaded late.
 */
using UnityEngine;

[System.Serializable]
public class DragonTitleData {
    public string _id;
    public string _name;
    public string _desc;
    public int _pointsNeed;
    public int _scAwardCount;
    public int ElementAwardLevel;
    public int _elementAwardCount;
    [LateAttribute]
    public GameObject _picPrefab;
    [HideInInspector]
    public string _picPrefabId;

    /// <summary>
    /// Returns the assigned prefab, or resolves it from _picPrefabId through AssetId.Resolve and
    /// caches it in _picPrefab. A null result is retried on the next read.
    /// </summary>
    public GameObject PicPrefab
    {
        get
        {
            if (_picPrefab != null)
            {
                return _picPrefab;
            }
            _picPrefab = AssetId.Resolve<GameObject>(_picPrefab, _picPrefabId);
            return _picPrefab;
        }
    }
}
