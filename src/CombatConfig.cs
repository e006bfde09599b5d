/*
 * Plain holder that pairs one LevelData with its MapData array.
 */
using UnityEngine;

public class CombatConfig
{
    public LevelData _level;
    public MapData[] _map;
}
