/*
 * ScriptableObject asset that holds the DragonTitleData table.
 */
using UnityEngine;

public class DragonTitleDataBase : ScriptableObject {
    public DragonTitleData[] _dataTable;
}
