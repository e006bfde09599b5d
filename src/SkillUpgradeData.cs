/*
 * One serialized row describing a skill upgrade's attribute, text ids, level lock and three costs.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SkillUpgradeData
{
    public string _attributeId;
    public int _index;
    public string _attributeStrId;
    public string _descriptionStrId;
    public int _levelLock;
    public int _costSc;
    public int _costHc;
    public int _costSpecialHc;
}
