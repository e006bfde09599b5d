/*
 * ScriptableObject asset that holds the ForgeEffectData rows.
 */
using UnityEngine;

public class ForgeEffectDataBase : ScriptableObject {
    public ForgeEffectData[] _dataTable;
}
