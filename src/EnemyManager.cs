/*
 * Builds two lookups over an EnemyList asset, one by id and one by prefab name. The string indexer
 * returns the enemy's prefab, while the two Get methods return the Enemy entry itself. Every miss
 * logs an error and returns null. Enumeration walks the id lookup only.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyManager : IEnumerable<Enemy>
{
	Dictionary<string, Enemy> _IdDatabase;
	Dictionary<string, Enemy> _nameDatabase;
	
	public EnemyManager(EnemyList list)
	{
		_IdDatabase = new Dictionary<string, Enemy>();
		_nameDatabase = new Dictionary<string, Enemy>();
		// An empty id is logged and skips the entry entirely. A duplicate id keeps the first entry
		// but still reaches the name step. An empty prefab name skips only the name lookup. When
		// prefab names repeat, the first entry wins without logging.
		foreach (Enemy enemy in list._allEnemys)
		{
			if (string.IsNullOrEmpty(enemy.Id))
			{
				Logger.logError(LOG_TYPE.EnemyManager, "enemy id is null");
				continue;
			}
			try
			{
				_IdDatabase.Add(enemy.Id, enemy);
			}
			catch
			{
				Logger.logError(LOG_TYPE.EnemyManager, "Duplicated enemy found in database: " + enemy.Id);
			}

            if (string.IsNullOrEmpty(enemy.PrefabName))
            {
                Logger.logError(LOG_TYPE.EnemyManager, "PrefabName id is null : " + enemy.Id);
                continue;
            }
			if (!_nameDatabase.ContainsKey(enemy.PrefabName))
			{
				_nameDatabase.Add(enemy.PrefabName, enemy);
			}
		}
	}
	
	IEnumerator IEnumerable.GetEnumerator ()
	{
		return GetEnumerator();
	}
	
	/// <summary>
	/// Reads through Enemy.Prefab, which may load the prefab from its asset id on first access.
	/// </summary>
	public GameObject this[string enemyId]
	{
		get
		{
			Enemy enemy;
			if (_IdDatabase.TryGetValue(enemyId,out enemy))
			{
				return enemy.Prefab;
			}
			Logger.logError(LOG_TYPE.EnemyManager,"can not find enemy ,id: " + enemyId);
			return null;
		}
	}
	
	public Enemy GetEnemyWithName(string name)
	{
		Enemy enemy;
		if (_nameDatabase.TryGetValue(name,out enemy))
		{
			return enemy;
		}
		Logger.logError(LOG_TYPE.EnemyManager,"can not find enemy ,name: " + name);
		return null;
	}
	
	public Enemy GetEnemyWithId(string enemyId)
	{
		Enemy enemy;
		if (_IdDatabase.TryGetValue(enemyId,out enemy))
		{
			return enemy;
		}
		Logger.logError(LOG_TYPE.EnemyManager,"can not find enemy ,name: " + enemyId);
		return null;
	}
	
	Dictionary<string, Enemy> DataBase{
		get{return _IdDatabase;}
	}
	
	public IEnumerator<Enemy> GetEnumerator()
	{
		return _IdDatabase.Values.GetEnumerator();
	}
}
