/*
 * Picks outcomes at random by weight and tests fractional chances, using UnityEngine.Random. One
 * overload returns the chosen RollData entry, the other the index into a plain weight array.
 */
using UnityEngine;

[System.Serializable]
public class RollData
{
    public string _value;
    public int _weight;
    public int _count; //计数器
}

/// <summary>
/// 数值rand 掉落表规则实现
/// </summary>
public class RollUtility
{
    /// <summary>
    /// 得到掉落表数据
    /// </summary>
    public static RollData GetRollResult(RollData[] dataList)
    {
        // Draws a number from 1 to the total weight, then walks running sums until one reaches the
        // draw. Example: weights 3, 1 and 6 give a total of 10, and a draw of 4 passes 3, stops at
        // 4 and returns the second entry. Null slots add no weight and are never chosen, so an
        // all-null array returns null.
        if (dataList == null || dataList.Length == 0)
        {
            return null;
        }

        RollData result = null;
        int totalWeight = 0;
        foreach (RollData data in dataList)
        {
            if (data == null)
            {
                continue;
            }
            totalWeight += data._weight;
        }

        int num = Random.Range(1, totalWeight + 1);
        int min = 0;
        for (int i = 0; i < dataList.Length; i++)
        {
            if (dataList[i] == null)
            {
                continue;
            }
            min += dataList[i]._weight;
            if (min >= num)
            {
                result = dataList[i];
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// 得到掉落表数据(简化版)
    /// </summary>
    public static int GetRollResult(int[] rollList)
    {
        // A single weight returns index 0 without drawing. Otherwise it follows the same
        // running-sum walk and returns the index: weights 3, 1 and 6 with a draw of 8 give index
        // 2.
        if (rollList.Length == 1)
        {
            return 0;
        }

        int totalWeight = 0;
        foreach (int weight in rollList)
        {
            totalWeight += weight;
        }

        int num = Random.Range(1, totalWeight + 1);
        int min = 0;
        int length = rollList.Length;
        int i = 0;
        for (i = 0; i < length; i++)
        {
            min += rollList[i];
            if (min >= num)
            {
                break;
            }
        }

        return i;
    }

    /// <summary>
    /// Determines whether the passed rate is hit.
    /// </summary>
    /// <returns><c>true</c> if is hit the specified hitRate; otherwise, <c>false</c>.</returns>
    /// <param name="hitRate">Hit rate.</param>
    public static bool IsHit(float hitRate)
    {
        bool result = false;

        // The rate is scaled by 10000 and truncated, so 0.25 becomes 2500. The integer
        // Random.Range(1, 10000) draws 1 to 9999, and a draw of at most 2500 counts as a hit.
        int hitRateInteger = (int)(hitRate * 10000);
        int rand = UnityEngine.Random.Range(1, 10000);
        if (rand <= hitRateInteger)
        {
            result = true;
        }

        return result;
    }
}
