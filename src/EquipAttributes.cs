/*
 * One equipment stat: the hit parameter it raises, by how much, and a nature flag.
 */
using UnityEngine;
using System;

[Serializable]
public class EquipAttributes
{
    public EW_HIT_PARAMS HitParames;
    public float HitValues;
    public bool IsNature = true;
}
