using UnityEngine;


public class EnemyStakes : ActionController
{
	#region Class Function ---------------------
	/// <summary>
	/// Stationary target. Damage-over-time effects play at its own transform.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		SetActionSwitchFlag(ACTION_SWITCH.STATIC_TARGET);
		_dotTransform = thisTransform;
		SetActionSwitchFlag(ACTION_SWITCH.USE_DOT_SFX);
	}
	#endregion
	
}
