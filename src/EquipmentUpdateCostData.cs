/*
 * Serializable cost row keyed by equipment level and color index, holding one Cost for each forge
 * time in _price.
 */
using UnityEngine;

[System.Serializable]
public class EquipmentUpdateCostData 
{
    public int _level;
    public int _colorIndex;
    public Cost[] _price;

    public int ColorIndex
    {
        get { return _colorIndex; }
    }

    public int Level
    {
        get { return _level; }
    }

    public Cost[] Price
    {
        get { return _price; }
    }
}
