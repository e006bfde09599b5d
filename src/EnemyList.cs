/*
 * ScriptableObject asset that lists every Enemy entry that EnemyManager indexes.
 */
using UnityEngine;

public class EnemyList : ScriptableObject
{
	public Enemy[] _allEnemys;
}
