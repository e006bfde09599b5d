/*
 * A ScriptableObject asset that holds the special equipment rows as one array.
 */
using UnityEngine;

public class SpecialEquipmentList : ScriptableObject
{
	public SpecialEquipment[] _dataTable;
}
