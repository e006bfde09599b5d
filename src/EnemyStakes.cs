/*
 * Enemy controller whose Awake adds the IN_RIGIDBODY2 flag and points _dotTransform at its own
 * transform.
 */
using UnityEngine;


public class EnemyStakes : ActionController
{
	#region Class Function ---------------------
	protected override void Awake()
	{
		base.Awake();
		SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
		_dotTransform = thisTransform;
	}
	#endregion
	
}
