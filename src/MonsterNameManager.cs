/*
 * Scene singleton that hands out the prefab used for monster name labels.
 */
using UnityEngine;

public class MonsterNameManager : MonoBehaviour
{
    static MonsterNameManager _instance;

    public GameObject _monsterName;

    public static MonsterNameManager Instance
    {
        get
        {
            // When no live instance is registered, this falls back to a scene search. Awake also
            // registers the instance directly.
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(MonsterNameManager)) as MonsterNameManager;
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public GameObject GetNamePrefab()
    {
        return _monsterName;
    }
}
