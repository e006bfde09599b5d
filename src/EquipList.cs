/*
 * Inspector-held data for one equipment type: named model objects and an equip data object.
 */
using UnityEngine;

[System.Serializable]
public class MODEL_LIST{
    public string _name;
    public GameObject _model;
}

public class EquipList : MonoBehaviour {
    public EW_EQUIP_TYPE _equipType;
    public MODEL_LIST[] _modelList;
    public GameObject _equipData;
}
