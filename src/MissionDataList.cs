/*
 * A Unity asset holding an inspector-serialized array of MissionData, which Items returns as is.
 */
using UnityEngine;
using LitJson;

public class MissionDataList : ScriptableObject
{
    [SerializeField]
    public MissionData[] _items;

    public MissionData[] Items
    {
        get
        {
            return _items;
        }
    }
}
