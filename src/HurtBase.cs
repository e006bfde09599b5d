/*
 * Holds an actor's hurt clip names and turns one incoming hit into a reaction. InitStateAni packs
 * all seven clip groups into one code array in a fixed order, so every animation index used here
 * is a group's start offset plus a position inside it. CountHit reads the current HitInfo and
 * returns push direction, lift, push-back speed, clip index and threshold through its ref
 * parameters.
 */
using UnityEngine;

public class HurtBase : MonoBehaviour
{
	public string[] _tinyHurt;
	public string[] _normalHurt;
	public string[] _knockback;
	public string[] _knockDie;
	public string[] _recoil;
	public string[] _down;
	public string[] _dizzy;
	private int[]	_hurtCode;
	public HitInfo	_hitInfo;	
	public float	_downTime;
	public float	_dizzyTime;

	public Transform thisTransform;
	public GameObject _dizzyEffect;
	
	public HitInfo AttackHitInfo
	{
		set
		{
			_hitInfo = value;
		}
		
		get
		{
			return _hitInfo;
		}
	}
	
	void Awake()
	{
		thisTransform = transform;
	}

	public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
	{
		int idx = 6;
		// The cached codes are reused only when non-empty, so an empty array from an earlier call
		// is rebuilt.
		if (_hurtCode != null && _hurtCode.Length > 0)
		{
			stateCode[idx].code = _hurtCode;
		}
		else
		{
			// The layout order is tiny, normal, knockback, knockDie, recoil, down, dizzy. With two
			// normal clips and one in each other group, normal is 1 to 2, knockback 3, knockDie 4,
			// recoil 5, down 6 and dizzy 7.
			_hurtCode = new int[_tinyHurt.Length + _normalHurt.Length + _knockback.Length + _knockDie.Length + _recoil.Length + _down.Length + _dizzy.Length];
			
			int i = 0;
			int j = 0;
			for (i = 0; i < _tinyHurt.Length; ++i)
			{
				_hurtCode[i] = aniViewer.GetAniCode(_tinyHurt[i]);
				aniViewer.SetAniLoop(_hurtCode[i], WrapMode.Once);
				aniViewer.SetAniInitiative(_hurtCode[i],false);
				j++;
			}
			
			for (i = 0; i < _normalHurt.Length; ++i)
			{
				_hurtCode[j] = aniViewer.GetAniCode(_normalHurt[i]);
				aniViewer.SetAniLoop(_hurtCode[j], WrapMode.Once);
				aniViewer.SetAniInitiative(_hurtCode[j],false);
				j++;
			}
			
			for (i = 0; i < _knockback.Length; ++i)
			{
				_hurtCode[j] = aniViewer.GetAniCode(_knockback[i]);
				aniViewer.SetAniLoop(_hurtCode[j], WrapMode.Once);
				aniViewer.SetAniInitiative(_hurtCode[j],false);
				j++;
			}
			
			for (i = 0; i < _knockDie.Length; ++i)
			{
				_hurtCode[j] = aniViewer.GetAniCode(_knockDie[i]);
				aniViewer.SetAniLoop(_hurtCode[j], WrapMode.Once);
				aniViewer.SetAniInitiative(_hurtCode[j],false);
				j++;
			}
			
			for (i = 0; i < _recoil.Length; ++i)
			{
				_hurtCode[j] = aniViewer.GetAniCode(_recoil[i]);
				aniViewer.SetAniLoop(_hurtCode[j], WrapMode.Once);
				aniViewer.SetAniInitiative(_hurtCode[j],false);
				j++;
			}
			
			for (i = 0; i < _down.Length; ++i)
			{
				_hurtCode[j] = aniViewer.GetAniCode(_down[i]);
				aniViewer.SetAniLoop(_hurtCode[j], WrapMode.Once);
				aniViewer.SetAniInitiative(_hurtCode[j],false);
				j++;
			}
			
			for (i = 0; i < _dizzy.Length; ++i)
			{
				_hurtCode[j] = aniViewer.GetAniCode(_dizzy[i]);
				aniViewer.SetAniLoop(_hurtCode[j], WrapMode.Loop);
				aniViewer.SetAniInitiative(_hurtCode[j],false);
				j++;
			}
			
			stateCode[idx].code = _hurtCode;
		}
	}
	
	public void GetDeadAni(ref int idx, int step)
	{
		// Index into the knockDie group; step 0 is its first clip.
		idx = _tinyHurt.Length + _normalHurt.Length + _knockback.Length + step;
	}
	
	public void GetKnockFlyAni(ref int idx, int step)
	{
		idx = _tinyHurt.Length + _normalHurt.Length + step;
	}
	
	public void CountHit( float mass, 
		ref Vector3 speedDirection, ref float speedUp, 	// 位移速度获取。
		ref float speedBack, ref int aniCodeIdx,		// 动没动画，速度。
		ref float threasold								//阈值。
	)
	{
	    // Only the outputs a branch assigns are written, and the others keep the caller's values;
	    // for example, a NORMAL ground hit never touches speedUp.
	    bool bFly = false;
	    float thresHold = AttackHitInfo.ThresHoldMax;	    
	    aniCodeIdx = 0;
	    bool isWarpDirection = false;
		// 1,计算飞起。
	    if (_hitInfo.BeHitType == EW_HIT_TYPE.FORCE_KNOCK ||
			_hitInfo.BeHitType == EW_HIT_TYPE.FORCE_UP ||
			 AttackHitInfo.SelfHitpoint < 0.01f )
	    {
	        //如果是击飞等效果或者没血，会飞。
	        bFly = true;
	        speedUp = AttackHitInfo.FlySpeedUp;		// 设定为飞起效果
	        speedBack = AttackHitInfo.FlySpeedBack;	// 设定后退速度。
	        
			// A dead target starts the knockDie group, and any other flying hit starts the
			// knockback group.
			if (AttackHitInfo.SelfHitpoint < 0.01f)
			{
				aniCodeIdx = _tinyHurt.Length + _normalHurt.Length + _knockback.Length;
			}
			else
			{
				aniCodeIdx = _tinyHurt.Length + _normalHurt.Length;
			}
		}
		else
		{
			bFly = false;
		}
	    
		// 2,计算击飞方向
	    Vector3 dir = AttackHitInfo.AttackTransform.forward;
	    dir.y = 0.0f;
		
	    Vector3 comingSpeedDirection = thisTransform.position - AttackHitInfo.AttackTransform.position;		// 来袭方向
	    comingSpeedDirection.y = 0.0f;
	    // Neither vector is normalized, so the 0.5 test depends on distance as well as angle. With
	    // facing (0,0,1) and the target 3 ahead the product is 3, so the target is pushed along
	    // the attacker's facing. A target 2 to the side gives 0 and is pushed straight away.
	    if (Vector3.Dot(dir, comingSpeedDirection) >= 0.5f)
	    {
	        isWarpDirection = true;
	    }
	    
	    if (isWarpDirection)
	    {
	        speedDirection = AttackHitInfo.AttackTransform.forward;				// 来袭切换
	        speedDirection.y = 0.0f;
	    }
	    else
	    {
	        speedDirection = thisTransform.position - AttackHitInfo.AttackTransform.position;			// 获取方向
	        speedDirection.y = 0.0f;
	    }
	    speedDirection.Normalize();			// 标准化
	    
	    // 3.判断击退效果 + 判断使用那个动画
	    if(_hitInfo.BeHitType == EW_HIT_TYPE.NORMAL)
	    {
	        // A dead target hit normally keeps the fly values and knockDie clip from step 1.
	        if (bFly)
	        {
	        }
	        else
	        {
	            speedBack = AttackHitInfo.SpeedMax;
	            // Random.Range with ints excludes its maximum, so any normal clip can be picked.
	            aniCodeIdx = _tinyHurt.Length + Random.Range(0, _normalHurt.Length);
	        }
	    }
	    else if (_hitInfo.BeHitType == EW_HIT_TYPE.PARRYATT)
	    {
	        // 弹开动画,也计算倒地?
	        speedBack = _hitInfo.RecoilSpeedBack;
	        aniCodeIdx = _tinyHurt.Length + _normalHurt.Length + _knockback.Length + _knockDie.Length;
	    }
	    else if (_hitInfo.BeHitType == EW_HIT_TYPE.FORCE_HURT)
	    {
	        // 弹开动画,也计算倒地?
	        speedBack = _hitInfo.SpeedMax;
	        aniCodeIdx = _tinyHurt.Length;
	    }
	    else if (_hitInfo.BeHitType == EW_HIT_TYPE.FORCE_DOWN)
	    {
	        speedBack = 0.0f;
	        // Only the direction is set here; it is not normalized again, and push-back is zero.
	        speedDirection = thisTransform.position - AttackHitInfo.AttackTransform.position;
	        speedDirection.y = 0.0f;
	        aniCodeIdx = _tinyHurt.Length + _normalHurt.Length + _knockback.Length + _knockDie.Length + _recoil.Length;
	    }
	    else if (_hitInfo.BeHitType == EW_HIT_TYPE.FORCE_DIZZY)
	    {
	        speedBack = 0.0f;
	        speedDirection = thisTransform.position - AttackHitInfo.AttackTransform.position;
	        speedDirection.y = 0.0f;
	        aniCodeIdx = _tinyHurt.Length + _normalHurt.Length + _knockback.Length + _knockDie.Length + _recoil.Length+ _down.Length;
	    }
	    else if (_hitInfo.BeHitType == EW_HIT_TYPE.FORCE_BACK)
	    {
			// A dead target keeps the step 1 fly values and knockDie clip. A living one plays the
			// first normal clip and is pushed at 8 only in PVP.
			if(AttackHitInfo.SelfHitpoint < 0.01f)
			{
				//非格挡攻击如果生命值为0，便不需要计算受击浮空
			}
			else
			{
				speedBack = 0.0f;

				if (NetworkManager.Instance.IsPVPEnabled)
				{
					speedBack = 8f;
				}
				
				aniCodeIdx = _tinyHurt.Length;
			}
	    }
	    else if (_hitInfo.BeHitType == EW_HIT_TYPE.FORCE_UP && speedUp >0.0f)
	    {
	        // 被击飞起，但不被击飞出去
	        speedBack = 1.0f;
	        // FORCE_UP always flies in step 1, so this branch needs a positive FlySpeedUp.
	        // FORCE_KNOCK has no branch and keeps its step 1 values.
	        speedUp = speedUp * _hitInfo.UpSpeedScale;
	    }
	    
	    threasold = thresHold;
	}
}
