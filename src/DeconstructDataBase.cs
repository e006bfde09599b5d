/*
 * ScriptableObject asset that holds the table of DeconstructData weight arrays.
 */
using UnityEngine;

public class DeconstructDataBase : ScriptableObject
{
    public DeconstructData[] _dataTable;
}
