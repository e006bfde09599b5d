/*
 * Moves a character over CollisionTile._currentTile. Each move adds the motion to a start
 * position, lets the tile correct the result and report whether it is grounded, writes the
 * position to the transform, and stores the real displacement in _motion.
 */
using UnityEngine;

public class PlaneCharController : CharController {

	bool _isGrounded = true;
	
	Vector3 _lastPos;
	
	public override void Move(Vector3 motion)
	{
		if(_isEnableCollision)
				MoveWithCollision(motion);
		else
				MoveWithoutCollision(motion);
	}
	
	protected void MoveWithCollision(Vector3 motion)
	{
			// With collision enabled, the move starts from _lastPos rather than from the
			// transform.
			Vector3 pos = _lastPos + motion;
			_isGrounded = CollisionTile._currentTile.UpdateTransform(ref pos, _lastPos);
			_thisTransform.localPosition = pos;
	
			_motion = pos - _lastPos;
	
			_lastPos = pos;
	}
	
	protected void MoveWithoutCollision(Vector3 motion)
	{
			Vector3 posBeforeMotion = _thisTransform.localPosition;
			Vector3 pos = posBeforeMotion + motion;
			
			_isGrounded = CollisionTile._currentTile.UpdateTransform(ref pos, posBeforeMotion);
			
			_motion = pos - posBeforeMotion;
			
			_thisTransform.localPosition = pos;
			_lastPos = pos;
	}
	
	public override bool isGrounded()
	{
		return _isGrounded;
	}
	
	protected override void Init()
	{
		base.Init();
		_lastPos = _thisTransform.localPosition;
		CollisionTile._currentTile.FallDownToGround(ref _lastPos);
		
		_isGrounded = true;
		
		// The radius is the mean of the x and z extents: 0.4 and 0.6 give 0.5.
		_radius = (gameObject.collider.bounds.extents.x + gameObject.collider.bounds.extents.z) * 0.5f;
	}
	
	void OnEnable()
	{
		// Each time the object is enabled, it reinitialises and is dropped back to the ground.
		Init();
	}
	
	bool _isEnableCollision = false;
	public override void EnableCollision(bool enabled)
	{
		_isEnableCollision = enabled;
	}
	
	float _radius;
	public override float Raduis {
		get { return _radius; }
	}
}
