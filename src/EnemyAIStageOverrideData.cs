/*
 * Per-HP-percent AI overrides for an enemy, giving an idle time range and attack weights; a
 * ScriptableObject asset stores them as an array.
 */
using UnityEngine;

[System.Serializable]
public class AIStageOverrideData
{
    public float HpPercent;
    public float IdleMax;
    public float IdleMin;

    public int[] AttackWeightArr;
}

public class EnemyAIStageOverrideData : ScriptableObject
{
    public AIStageOverrideData[] _enemyAIStageOverrideDataArr;
}
