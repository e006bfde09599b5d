/*
 * A ScriptableObject asset that holds the tower rows as one array.
 */
using UnityEngine;

public class TowerDataBase : ScriptableObject
{
	public TowerData[] _dataTable;
}
