/*
 * Builds a level-to-price lookup for health potions from the assigned database when the component
 * awakes, and serves it through a singleton that falls back to a scene search.
 */
using System.Collections.Generic;
using UnityEngine;

public class PotionManager : MonoBehaviour
{
    public PotionPriceDataBase _potionPriceDataBase;

    private Dictionary<int, int> _potionPriceDic;

    private static PotionManager _instance;

    public static PotionManager Instance
    {
        get
        {
            // With no cached live instance, searches the scene; the result is still null if no
            // PotionManager exists.
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof (PotionManager)) as PotionManager;
            }
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
        LoadData();
    }

    private void OnDestroy()
    {
        _instance = null;
    }

    // Use this for initialization
    void Start()
    {
    }

    private void LoadData()
    {
        _potionPriceDic = new Dictionary<int, int>();

        // Dictionary.Add throws on a repeated _level, so each level may appear only once in the
        // table.
        foreach (var e in _potionPriceDataBase._dataTable)
            _potionPriceDic.Add(e._level, e._price);
    }

    public int GetHpPotionPrice(int level)
    {
       
        // -1 marks a level with no price entry.
        int price = -1;

        if(_potionPriceDic.ContainsKey(level))
            price = _potionPriceDic[level];
        
         return price;
    }
}
