/*
 * Serializable record that holds one integer weight array; DeconstructDataBase keeps a table of
 * these.
 */
using UnityEngine;

[System.Serializable]
public class DeconstructData {
    public int[] _weight;
}
