/*
 * Adapts Unity's CharacterController to the CharController base. Move stores the actual
 * displacement in _motion, which can be smaller than the requested motion after collisions. Init
 * must find the component first.
 */
using UnityEngine;

public class SysCharController : CharController 
{
	private CharacterController _cc;
	public override float Raduis { get {return _cc.radius;}}
	
	public override void Move(Vector3 motion)
	{
		if(_cc == null)
		{
			Debug.LogError("must have CharacterController");
		}
		
		// Example: a requested (1, 0, 0) straight into a wall can leave _motion near (0, 0, 0).
		Vector3 res = _thisTransform.position;
		_cc.Move(motion);
		res = _thisTransform.position - res;
		_motion = res;
	}
	

	public override bool isGrounded()
	{
		return _cc.isGrounded;
	}
	
	
	protected override void Init()
	{
		_cc = gameObject.GetComponent<CharacterController>();

		if(_cc == null)
		{
			Debug.LogError("must have CharacterController");
			return;
		}
	}
}
