/*
 * ScriptableObject asset that holds the ForgeAttributeData definitions.
 */
using UnityEngine;

public class ForgeAttributeDataBase : ScriptableObject {
    public ForgeAttributeData[] dataTable;
}
