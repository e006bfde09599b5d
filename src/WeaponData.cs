/*
 * Weapon item data with a base attack range, three attribute slots each with a min and max, three
 * random rates and a dragon flag. GetMaxValueValidation returns the serialized _maxValueValidation
 * for the ItemData contract.
 */
using UnityEngine;

[System.Serializable]
public class WeaponData : ItemData
{
    public int _enableLevel;
    public int _rareColor;

    public int _basicAttMin;
    public int _basicAttMax;

    public string _attrId1;
    public int _attrMin1;
    public int _attrMax1;

    public string _attrId2;
    public int _attrMin2;
    public int _attrMax2;

    public string _attrId3;
    public int _attrMin3;
    public int _attrMax3;

    public float _randomRate1;
    public float _randomRate2;
    public float _randomRate3;
	
	public bool _isDragon = false;
	
	public int _maxValueValidation;

    public override int GetMaxValueValidation()
    {
        return _maxValueValidation;
    }
}
