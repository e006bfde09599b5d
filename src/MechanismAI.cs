/*
 * Timer-driven mechanism AI. Once idle time passes _holdTimeInIdle, it presses ATTACK if
 * auto-looping is on; after _holdTimeInAttack seconds of attack it releases ATTACK. Each check
 * resets its timer.
 */
using UnityEngine;

public class MechanismAI : AI
{
	public override void EnterIdle(ref float timeCount)
	{
		
	}
	public bool _isAttackAutoLoop = false;
	public float _holdTimeInAttack = 3f;
	public override void UpdateIdle(ref float timeCount)
	{
		
		if (timeCount > _holdTimeInIdle)
		{
			timeCount = 0.0f;
			if (_isAttackAutoLoop)
			{
				CommandEvent(COMMAND_TYPE.KEY_PRESS, ButtonInput.BUTTONID.ATTACK);
			}
		}
	}
	public override void UpdateAttack(ref float timeCount, float deltaTime)
	{
		if (timeCount > _holdTimeInAttack)
		{
			timeCount = 0;
			CommandEvent(COMMAND_TYPE.KEY_RELEASE, ButtonInput.BUTTONID.ATTACK);
		}
	}
}
