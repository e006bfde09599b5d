/*
 * Serializable forge effect row holding a basic effect, an extra attack and a new-attribute flag.
 */
using UnityEngine;

[System.Serializable]
public class ForgeEffectData {
    public float _basicEffect;
    public float _extraAttack;
    public bool _hasNewAttribute;
}
