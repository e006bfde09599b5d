/*
 * Serializable endless mode row that ties a tower id and a level id to a float for each combat
 * stat (hp, attack, elemental attacks and resists, crit, defence, speeds, push-back, dizzy), plus
 * exp and a threshold maximum.
 */
using UnityEngine;

[System.Serializable]
public class EndlessData {
	public string _towerId;
	public string _levelId;
	public float _exp;
    public float _hp;
    public float _mana;
    public float _attack;
    public float _fireAttack;
    public float _fireResist;
    public float _posionAttack;
    public float _posionResist;
    public float _thunderAttack;
    public float _thunderResist;
    public float _iceAttack;
    public float _iceResist;
    public float _critRate;
    public float _critDamage;
    public float _defence;
    public float _hpRestore;
    public float _runSpeed;
    public float _attackSpeed;
    public float  _bePushBack;
    public float _beDizzy;
    public float _thresholdMax;
}
