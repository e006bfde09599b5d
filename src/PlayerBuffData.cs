/*
 * Serializable buff definition holding a selection weight (1 by default), a type, a duration, text
 * and sound ids, and a picture prefab that can be loaded late.
 */
using UnityEngine;

[System.Serializable]
public class PlayerBuffData
{
	public int _weight = 1;
    public EW_BUFFER_TYPE _type;
    public float _duration;
    public string _des;
    public string _gainTextIds;
    public string _sound;

    [LateAttribute]
    public GameObject _picPrefab;
    [HideInInspector]
    public string _picPrefabId;

    /// <summary>
    /// Returns the cached prefab, or resolves it from _picPrefabId through AssetId.Resolve and
    /// keeps the result in _picPrefab.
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
