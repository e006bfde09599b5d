/*
 * ScriptableObject asset that holds the ForgeCostData rows.
 */
using UnityEngine;

public class ForgeCostDataBase : ScriptableObject {
    public ForgeCostData[] _dataTable;
}
