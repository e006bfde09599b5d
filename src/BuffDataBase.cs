/*
 * ScriptableObject that holds the buff list and picks one entry at random, weighted by _weight.
 */
using UnityEngine;

public class BuffDataBase : ScriptableObject {
    public PlayerBuffData[] _buffList;

    /// <summary>
    /// Sums the weights, draws v in [0, total) and walks the list, subtracting each weight. With
    /// weights 1 and 3, v of 0 picks the first entry and v of 1 to 3 picks the second.
    /// </summary>
    public PlayerBuffData randomBuffForLoading() {
        int w = 0;
        foreach (var b in _buffList) {
            w += b._weight;
        }

        int v = UnityEngine.Random.Range(0, w);
        foreach (var b in _buffList) {
            if (v < b._weight) {
                return b;
            }
            v -= b._weight;
        }

        // default return in case
        return _buffList[0];
    }
}
