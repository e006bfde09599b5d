/*
 * ScriptableObject asset that holds the EndlessData rows.
 */
using UnityEngine;

public class EndlessDataBase : ScriptableObject {
    public EndlessData[] _dataTable;
}
