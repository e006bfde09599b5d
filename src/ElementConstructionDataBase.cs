/*
 * ScriptableObject asset that holds the ElementConstructionData recipe rows.
 */
using UnityEngine;

public class ElementConstructionDataBase : ScriptableObject {
    public ElementConstructionData[] _dataTable;
}
