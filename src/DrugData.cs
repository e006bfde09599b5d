/*
 * Serializable consumable item that extends ItemData with a level gate, an effect id, a value and
 * a duration.
 */
using UnityEngine;

[System.Serializable]
public class DrugData : ItemData
{
    public int _enableLevel;
    public string _effect;
    public float _value;
    public float _duration;
}
