/*
 * Asset holding an array of icon prefabs.
 */
using UnityEngine;

public class StoreIconList : ScriptableObject
{
	public GameObject[] _icons;
}
