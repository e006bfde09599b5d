/*
 * Ends a bullet's flight on contact, at most once. Physical collisions do so only for
 * non-penetrating bullets. Trigger contacts do so after filtering out ground and shields, and they
 * play the hit sound first.
 */
using UnityEngine;

public class DestroyOnCollison : MonoBehaviour {

	public BulletBase _target;
	
	bool		_shouldDestroy = false;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	void OnCollisionEnter (Collision collision) 
	{
		if (!_shouldDestroy && !_target._canPenetrate)
		{
			gameObject.collider.enabled = false;
			
			_shouldDestroy = true;
			
			_target.ChangeState(EW_BULLET_STATE.DESTROY);
		}
	}
	
	void OnTriggerEnter (Collider collision)
	{						
		if (!_shouldDestroy)
		{		
			// The ground flag is set before the filters, so the bullet records that it landed even
			// when an emitter collider ignores the ground.
			if (collision.gameObject.tag == "ground")
			{
				_target._isGrounded = true;
			}
			
			if (this.gameObject.collider.tag == "bt_emitter")
			{
				if (collision.gameObject.tag == "ground")
				{
					return;
				}
			}
			
			if (collision.gameObject.tag == "shield" &&
					_target._owner.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY)
			{
				return;
			}
				
			
			BulletBase.PlayHitSFX(_target);
			
			gameObject.collider.enabled = false;
			
			_shouldDestroy = true;
			
			_target.ChangeState(EW_BULLET_STATE.DESTROY);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
