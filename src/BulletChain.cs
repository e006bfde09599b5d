/*
 * An emitter bullet that travels forward through a CharController at _finalSpeed and repeatedly
 * fires its payload BulletInfo from its own position. The first shot comes on the first frame.
 * Later shots come every _fireTimeIntervalMS milliseconds unless combat is paused or _resureWindow
 * is showing. The object is destroyed once _lifTime seconds have passed.
 */
using UnityEngine;

public class BulletChain : BulletBase {	

	private CharController _charController;
		
	private float _timeElapsed;
	private float _lifeTimeElapsed;
	public int _fireTimeIntervalMS;
	
	private BulletInfo _bulletInfo;
	public BulletInfo Bullet_Info
	{
		get {return _bulletInfo;}
		
		set {_bulletInfo = value;}
	}
		
	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake();
		
		_charController = CharController.GetInstance( thisObject );
		// Collision is turned off on the controller, which is used only to move the emitter.
		_charController.EnableCollision( false );
		_lifeTimeElapsed  = 0;
		_timeElapsed = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateLogic();
		
		_charController.Move( thisTransform.forward * _finalSpeed * Time.deltaTime );
		_timeElapsed += 1000 * Time.deltaTime;
		
		if (_lifeTimeElapsed == 0)
		{
			Fire(_owner, Bullet_Info);
		}
		
		if (_timeElapsed > _fireTimeIntervalMS && !(CombatController._inPause) && !CombatController.Instance._resureWindow.IsShowing())
		{
			Fire(_owner, Bullet_Info);
			_timeElapsed = 0;
		}
		
		_lifeTimeElapsed += Time.deltaTime;
		
		if (_lifeTimeElapsed > _lifTime)
		{
			Destroy(thisObject);
		}		
	}
	
	/// <summary>
	/// Unlike the base version, this leaves _moveSpeed unset; forward travel comes from the
	/// CharController move in Update.
	/// </summary>
	public override void Fire( Vector3 direction )
	{
		if (_fireSound.Length > 0)
			SoundManager.Instance.PlaySoundEffect(_fireSound, thisTransform.position);
		
		ChangeState(EW_BULLET_STATE.INFIRE);
		
		thisTransform.forward = direction;
	}
	
	/// <summary>
	/// Moves fire port 0 of the payload to this emitter for one FireBullet call and then puts it
	/// back, so the shared BulletInfo ends up unchanged.
	/// </summary>
	private void Fire(ActionController owner, BulletInfo bif)
	{					
		Vector3 thisPosition = thisTransform.position;
		
		Vector3 firePorint = bif._firePort[0].position;
		
		bif._firePort[0].position = thisPosition;
		
		BulletBase.FireBullet(_owner, Bullet_Info, null);
		
		bif._firePort[0].position = firePorint;		
	}
}
