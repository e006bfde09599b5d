/*
 * Wraps an EquipmentUpdateCostDataList and answers cost queries by a linear search over its rows.
 */
using UnityEngine;

public class EquipmentUpdateCostDataBase {
    
    private EquipmentUpdateCostDataList _database;
    
    public EquipmentUpdateCostDataBase (EquipmentUpdateCostDataList dataLists) 
    {
        _database = dataLists;
    }
    
    /// <summary>
    /// Returns the Cost at index forgeTime from the first row whose level and color match and whose
    /// price array is long enough; otherwise returns null. A row with 3 prices answers forgeTime 0
    /// to 2. A null list also gives null.
    /// </summary>
    public Cost GetCostData(int level, int colorIndex, int forgeTime)
    {
        Cost result = null;
        if (_database != null)
        {
            foreach(EquipmentUpdateCostData item in _database.Items)
            {
                if (item.Level == level && item.ColorIndex == colorIndex && item.Price.Length > forgeTime)
                {
                    result = item.Price[forgeTime];
                    break;
                }
            }
        }
        return result;
    }
    
}
