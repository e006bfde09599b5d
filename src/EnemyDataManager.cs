/*
 * Read-only lookup of EnemyData by id, built once from an EnemyDataBase asset. Enumeration yields
 * the stored rows in the dictionary's order. Misses are logged and return null rather than
 * throwing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyDataManager : IEnumerable<EnemyData> {

    Dictionary<string, EnemyData> _database;

    public EnemyDataManager(EnemyDataBase list)
    {
        _database = new Dictionary<string, EnemyData>();
        // Rows with a null or empty id are logged and skipped. On a duplicate id Dictionary.Add
        // throws, the error is logged and the first row is kept.
        foreach (EnemyData enemy in list.dataTable)
        {
            if (string.IsNullOrEmpty(enemy._id))
            {
                Logger.logError(LOG_TYPE.EnemyDataManager, "enemy date id is null");
                continue;
            }
            try
            {
                _database.Add(enemy._id, enemy);
            }
            catch
            {
                Logger.logError(LOG_TYPE.EnemyDataManager, "Duplicated enemy data found in database: " + enemy._id);
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// An unknown name logs an error and returns null, so callers must check for null. A null name
    /// throws from TryGetValue instead.
    /// </summary>
    public EnemyData this[string name]
    {
        get
        {
            EnemyData enemy;
            if (_database.TryGetValue(name, out enemy))
            {
                return enemy;
            }
            Logger.logError(LOG_TYPE.EnemyDataManager, "can not find enemy data: " + name);
            return null;
        }
    }

    public IEnumerator<EnemyData> GetEnumerator()
    {
        return _database.Values.GetEnumerator();
    }
}
