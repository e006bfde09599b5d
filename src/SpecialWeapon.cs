/*
 * Holds the collision box objects of a special weapon.
 */
using UnityEngine;

public class SpecialWeapon
{
    /// <summary>
    /// Six slots, each starting null.
    /// </summary>
    public GameObject[] _collisionBox = new GameObject[6];
}
