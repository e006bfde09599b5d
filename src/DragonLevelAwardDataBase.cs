/*
 * ScriptableObject asset that holds the DragonLevelAwardData entries.
 */
using UnityEngine;

public class DragonLevelAwardDataBase : ScriptableObject {
    public DragonLevelAwardData[] _dataTable;
}
