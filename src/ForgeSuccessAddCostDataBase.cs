/*
 * ScriptableObject asset that holds the ForgeSuccessAddCostData rows.
 */
using UnityEngine;

public class ForgeSuccessAddCostDataBase : ScriptableObject
{
    public ForgeSuccessAddCostData[] _dataTable;
}
