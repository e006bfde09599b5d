/*
 * Serializable element item type that adds no fields to ItemData, so elements stay a distinct item
 * type.
 */
using UnityEngine;

[System.Serializable]
public class ElementData : ItemData
{
}
