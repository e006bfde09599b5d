/*
 * Hit reaction numbers: the visible ones are tuned in the inspector, and several hidden ones are
 * read by HurtBase.CountHit.
 */
using UnityEngine;

[System.Serializable]
public class HitInfo
{
	public float SpeedMax;											// 击飞的左右最大速度
	public float FlySpeedUp;										// 击飞飞起的高度
	public float FlySpeedBack;										// 击飞击退的速度
	public float RecoilSpeedBack;									// 后退的速度
	/// <summary>
	/// CountHit multiplies the FORCE_UP lift by this, so a FlySpeedUp of 4 times 3 gives 12.
	/// </summary>
	public float UpSpeedScale = 3.0f;								// 强制击飞需要提高一定比例的高度	
	[HideInInspector]
	public float Damage;							// 承受伤害（用来计算击飞等额外效果）
	[HideInInspector]
	public float ThresHold;							// 检验当前受到愤怒打击阈值.
	[HideInInspector]
	public float ThresHoldMax;						// 检验阈值最大值.
	[HideInInspector]
	public float SelfHitpoint;						// 生命.
	[HideInInspector]
	public Transform AttackTransform;				// 攻击者
	[HideInInspector]
	public EW_HIT_TYPE BeHitType;
}
