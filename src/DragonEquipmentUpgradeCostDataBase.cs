/*
 * ScriptableObject asset that holds the DragonEquipmentUpgradeCostData rows.
 */
using UnityEngine;

public class DragonEquipmentUpgradeCostDataBase : ScriptableObject {
    public DragonEquipmentUpgradeCostData[] _dataTable;
}
