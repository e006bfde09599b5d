/*
 * Serializable forge attribute definitions, each with an id, weight, data type, display name id
 * and a list of worth and min/max entries.
 */
using UnityEngine;


[System.Serializable]
public class ForgeAttributeContent 
{
    public float _worth;
    public int _min;
    public int _max;
}

[System.Serializable]
public class ForgeAttributeData 
{
    public string _attributeId;
    public int _weight;
    public int _dataType;
    public string _displayNameId;
    public ForgeAttributeContent[] _contentList;
}
