/*
 * ScriptableObject asset that holds the raw EnemyData rows that EnemyDataManager indexes.
 */
using UnityEngine;

public class EnemyDataBase : ScriptableObject
{
    public EnemyData[] dataTable;
}
