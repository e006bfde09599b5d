/*
 * Serializable record holding a buffer type with a value, a duration and a weight.
 */
using UnityEngine;
using System;

[Serializable]
public class BuffData
{
	public EW_BUFFER_TYPE type;
	public float data;
	public float duration;
	public int weight;
}
