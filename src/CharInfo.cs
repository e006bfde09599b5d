/// <summary>
/// Plain holder of a character's combat stats: damage, criticals, armor, HP, rage.
/// </summary>
public class CharInfo
{
  public float  _damagePerHit    ;
  public float  _criticalChance  ;
  public float  _criticalDamage;
  public float  _armor;
  public float  _totalHp;
  public float  _totalRage;
}
