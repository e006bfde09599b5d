/*
 * Drives the dragon boss through CommandEvent, called from its owner's state loops. When running,
 * it turns in place until the target is within _viewRangleAngle. Once GetRightDistance accepts the
 * squared distance, it presses attack, gated by an AiManager ticket, or presses skill when the
 * index is -1. Per-stage entries in _enemyAIStageOverrideData change idle times and attack
 * weights, and UpdateBossStageState moves to the next stage when HP drops below the stage's
 * threshold. Attacks listed in _godAttackIDS set switch flag 1 and broadcast the god state by RPC.
 * After enough continuous hurts in stages 1 or 4, the dragon starts a god attack.
 */
using UnityEngine;

public class DragonAI : AI
{
    public int ContinuousHurtCount { get; set; }

    public float _viewRangleAngle;

    private EW_FLY_STATE _flyState;
    protected Shield _shield;

    private bool _isGodAttacking;
    public int[] _godAttackIDS;
    public int _continuousHurtThreshold;
    public EnemyAIStageOverrideData _enemyAIStageOverrideData;

    public override void Awake()
    {
        // ThisTransform is the parent body, as the AI component sits on a child.
        ThisTransform = transform.parent.transform;
        _threadManager = new THREAT_ACTOR();
        ContinuousHurtCount = 0;
    }

    public override void EnterRun(ref float timeCount)
    {
        // Unlike the archer, entering run sends no stick press and sets no destination.
        timeCount = _holdTimeInRun;
        _inAttackPre = false;
    }

    public override void EnterIdle(ref float timeCount)
    {
        base.EnterIdle(ref timeCount);
        _holdTimeInIdle = Random.Range(_holdTimeInIdleMin, _holdTimeInIdleMax);
    }


    public override void UpdateIdle(ref float timeCount)
    {
        if (timeCount >= _holdTimeInIdle)
        {
            timeCount -= _holdTimeInIdle;
            if (TargetTransform)
            {
                CommandEvent(COMMAND_TYPE.STICK_PRESS, ThisTransform.forward);
            }
        }
    }

    /// <summary>
    /// Returns true, and sets run_state to the side to turn to, when the target is outside
    /// _viewRangleAngle. dir keeps its vertical part, so a height difference adds to the angle.
    /// </summary>
    bool ConsiderUpdateRotation(ref EW_RUN_STATE run_state)
    {
        bool inRightDegree = false;
        if (TargetTransform == null)
        {
            return inRightDegree;
        }

        Vector3 dir = TargetTransform.position - ThisTransform.position;
        Vector3 dir2 = ThisTransform.forward;

        dir.Normalize();
        float angle = Vector3.Angle(dir, dir2);
        // kv is the y part of cross(forward, dir). With forward (0,0,1) and the target along +x,
        // kv = 1, which is read as right.
        float kv = dir2.z * dir.x - dir2.x * dir.z;
        if (angle > _viewRangleAngle)
        {
            if (kv > 0)
            {
                run_state = EW_RUN_STATE.RIGHT;
            }
            else
            {
                run_state = EW_RUN_STATE.LEFT;
            }
            inRightDegree = true;
        }
        return inRightDegree;
    }

    public override EW_RUN_STATE UpdateRun(ref float timeCount)
    {
        EW_RUN_STATE ers = EW_RUN_STATE.NORMAL;
        if (TargetTransform)
        {
            Vector3 dir = TargetTransform.position - ThisTransform.position;
            Vector3 dir2 = ThisTransform.forward;
            dir.Normalize();
            float angle = Vector3.Angle(dir, dir2);
            float kv = dir2.z * dir.x - dir2.x * dir.z;
            // Outside the view angle, the dragon turns at _angleSpeed scaled by RunSpeedScale and
            // returns early. If the target is exactly behind, kv is 0, so there is no turn and the
            // result stays NORMAL.
            if (angle > _viewRangleAngle)
            {
                if (kv > 0)
                {
                    ThisTransform.Rotate(Vector3.up, _angleSpeed * _owner.RunSpeedScale * Time.deltaTime);
                    ers = EW_RUN_STATE.RIGHT;
                }
                else if (kv < 0)
                {
                    ThisTransform.Rotate(Vector3.up, -_angleSpeed * _owner.RunSpeedScale * Time.deltaTime);
                    ers = EW_RUN_STATE.LEFT;
                }
                CommandEvent(COMMAND_TYPE.STICK_PRESS, ThisTransform.forward);
                return ers;
            }

            float distance = (TargetTransform.position - ThisTransform.position).sqrMagnitude;
            int attackIdx = 0;
            int skillIdx = 0;
            // An attack index of -1 presses SKILL1 with no ticket check. A real attack needs a
            // ticket, and it resets ContinuousHurtCount.
            if (GetRightDistance(distance, out attackIdx, out skillIdx))
            {
                if (attackIdx != -1)
                {
                    _owner.CurrentAttackIdx = attackIdx;
                }
                CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);

                if (attackIdx != -1)
                {

                    if (AiManager.Instance.ApplyAttackTicket(this))
                    {
                        ContinuousHurtCount = 0;
                        CommandEvent(COMMAND_TYPE.KEY_PRESS, ButtonInput.BUTTONID.ATTACK);
                    }
                }
                else
                {
                    CommandEvent(COMMAND_TYPE.KEY_PRESS, ButtonInput.BUTTONID.SKILL1);
                }

            }
        }
        else
        {
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
        }
        return ers;
    }

    public void UpdateRotation(float deltaTime)
    {
        CommandEvent(COMMAND_TYPE.STICK_PRESS, Vector3.zero);
		RotateToTarget(deltaTime);
    }

    public override void UpdateAttack(ref float timeCount, float deltaTime)
    {
        if (_inRotate)
        {
            RotateToTarget(deltaTime);
            if (timeCount > _rotateTime && !SeekEveryFrame)
            {
                timeCount = 0f;
				EndToRotateToTarget();
            }

            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
        }

        // Run speed is updated on every attack frame, whether or not the dragon is rotating.
        _owner.UpdateRunSpeed();
    }

    /// <summary>
    /// This always returns FLY_IDLE and does not read deltaTime.
    /// </summary>
    public EW_FLY_STATE UpdateFly(ref float deltaTime)
    {
        return EW_FLY_STATE.FLY_IDLE;
    }

    public void OverrideData(EW_ENEMY_STATE_STAGE bossState)
    {
        var enemyAIStageOverrideDataArr = _enemyAIStageOverrideData._enemyAIStageOverrideDataArr;
        var dragon = (EnemyBossDragon)_owner;

        // Returns with no change when the given stage has no entry.
        if (enemyAIStageOverrideDataArr.Length - 1 < (int)bossState)
            return;

        var overrideData = enemyAIStageOverrideDataArr[(int)bossState];
        _holdTimeInIdleMax = overrideData.IdleMax;
        _holdTimeInIdleMin = overrideData.IdleMin;

        // _attackWeightArray must be at least as long as the override weights.
        for (int i = 0; i < overrideData.AttackWeightArr.Length; i++)
            _attackWeightArray[i] = overrideData.AttackWeightArr[i];

		RestMinAttackAndSkillID();
    }

    public void UpdateBossStageState()
    {
        var enemyAIStageOverrideDataArr = _enemyAIStageOverrideData._enemyAIStageOverrideDataArr;
        var dragon = (EnemyBossDragon)_owner;
        int bossState = (int)dragon.BossState;

        if (enemyAIStageOverrideDataArr.Length - 1 < bossState)
            return;

        // HP is clamped to the threshold before the stage advances. With full HP 1000 and a
        // threshold of 0.7, a dragon at 0.65 is set to 700.
        if (_owner.GetHpPercent() < enemyAIStageOverrideDataArr[bossState].HpPercent)
        {
            _owner.HitPoint = _owner.FullHpValue * enemyAIStageOverrideDataArr[bossState].HpPercent;
            dragon.UpdateBossStage();
        }
    }

    public override void RemoveThreatTarget(ActionController targ)    {
        _threadManager.RemoveThreatTarget(targ);
        // When no target is left after removal, the dragon stops rotating and releases the stick.
        if (TargetTransform == null)
        {
            EndToRotateToTarget();
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
        }
    }

    public override EW_STATE_LIST GetNextState(EW_STATE_LIST currentState, bool hitPlayer)
    {
        EW_STATE_LIST esl = EW_STATE_LIST.STATE_IDLE;

		if (_hasSpecialAction && TargetActor != null)
		{
			if (currentState == EW_STATE_LIST.STATE_ATTACK)
			{
				if (hitPlayer)
				{
					// The weights are read as ascending cumulative bounds. After a hit, the roll
					// is in [0, last), and the search starts at index 1. With {30,60,100}, a roll
					// of 45 gives run and a roll of 75 gives provoke.
					int orientation = Random.Range(0, _specialActionWeight[_specialActionWeight.Length - 1]);
					int provocateOrEvasive = 1;
					for (int i = 1; i < _specialActionWeight.Length; i++)
					{
						if (orientation < _specialActionWeight[i])
						{
							provocateOrEvasive = i;
							break;
						}
					}
					if (provocateOrEvasive == 2)
					{
						esl = EW_STATE_LIST.STATE_PROVOCATE;
					}
					else if (provocateOrEvasive == 1)
					{
						esl = EW_STATE_LIST.STATE_RUN;
					}
				}
				else
				{
					// After a miss, the roll is in [0, second-to-last), and indices 0..length-2
					// are searched. With {30,60,100}, a roll of 20 gives idle and a roll of 45
					// gives run.
					int orientation = Random.Range(0, _specialActionWeight[_specialActionWeight.Length - 2]);
					int idleOrRun = 0;
					for (int i = 0; i < _specialActionWeight.Length - 1; i++)
					{
						if (orientation < _specialActionWeight[i])
						{
							idleOrRun = i;
							break;
						}
					}
					if (idleOrRun == 0)
					{
						esl = EW_STATE_LIST.STATE_IDLE;
					}
					else if (idleOrRun == 1)
					{
						esl = EW_STATE_LIST.STATE_RUN;
					}
				}
			}

            if (currentState == EW_STATE_LIST.STATE_HURT)
            {
                EnemyBossDragon dragon = (EnemyBossDragon)_owner;
                // After a hurt, stages 3 and 6 go to tired, and the other stages go to run.
                if (dragon.BossState == EW_ENEMY_STATE_STAGE.STAGE_3 || dragon.BossState == EW_ENEMY_STATE_STAGE.STAGE_6)
                    esl = EW_STATE_LIST.STATE_TIRED;
                else
					esl = EW_STATE_LIST.STATE_RUN;

                if(ContinuousHurtCount >= _continuousHurtThreshold)
                {
                    // Reaching the hurt threshold forces an attack only in stages 1 and 4. It uses
                    // the first god attack id when any are listed.
                    if (dragon.BossState == EW_ENEMY_STATE_STAGE.STAGE_1 || dragon.BossState == EW_ENEMY_STATE_STAGE.STAGE_4)
                    {
                        ContinuousHurtCount = 0;
                        if (_godAttackIDS.Length > 0)
                            _owner.CurrentAttackIdx = _godAttackIDS[0];
                        esl = EW_STATE_LIST.STATE_ATTACK;
						CommandEvent(COMMAND_TYPE.KEY_PRESS, ButtonInput.BUTTONID.ATTACK);
                    }
                }
            }
		}
        return esl;
    }

    public override void OnEnterState(EW_STATE_LIST esl)
    {
        switch (esl)
        {
            case EW_STATE_LIST.STATE_IDLE:
                {
                    _holdTimeInIdle = Random.Range(_holdTimeInIdleMin, _holdTimeInIdleMax);
                }
                break;
            case EW_STATE_LIST.STATE_ATTACK:
                {
                    for (int i = 0; i < _godAttackIDS.Length; i++)
                    {
                        if (_owner.CurrentAttackIdx == _godAttackIDS[i])
                        {
                            _isGodAttacking = true;
                            _owner.SetActionSwitchFlag(1);
                            // The god flag is sent to other peers only by the owning instance with
                            // switch flag 20, through whichever network backend is in use.
                            if (_owner.HasActionSwitchFlag(20) && _owner.IsMine)
                            {
                                if (VALMELORNetworkManager.UsingVALMELOR)
                                {
                                    _owner.SendRPC(_owner.name, _owner.GetComponent<ActionController>().GetType().FullName, "OnRPCSetBossIsGod", RPCMode.Others, true);
                                }
                                else
                                {
                                    _owner.SendRPC("OnRPCSetBossIsGod", RPCMode.Others, true);
                                }
                            }
                            break;
                        }
                    }
                    // A ticket is taken on every attack entry, god attack or not. OnLeaveState
                    // returns it.
                    AiManager.Instance.AddAttackTicket(this);
                }
                break;
        }
    }

    public override void OnLeaveState(EW_STATE_LIST esl)
    {
        switch (esl)
        {
            case EW_STATE_LIST.STATE_IDLE:
                break;
            case EW_STATE_LIST.STATE_ATTACK:
                SeekEveryFrame = false;
				EndToRotateToTarget();
                AiManager.Instance.RemoveAttackTicket(this);

                int attackIdx = 0;
                int skillIdx = 0;
                if (TargetTransform != null)
                {
                    float distance = (TargetTransform.position - ThisTransform.position).sqrMagnitude;
                    GetRightDistance(distance, out attackIdx, out skillIdx);
                    if(attackIdx != -1)
                    {
                        _owner.CurrentAttackIdx = attackIdx;
                    }
                }

                // God state is cleared only if this attack set it, and the continuous-hurt count
                // restarts from zero.
                if(_godAttackIDS.Length > 0 && _isGodAttacking)
                {
                    _isGodAttacking = false;
                    _owner.ClearActionSwitchFlag(1);
                    if (_owner.HasActionSwitchFlag(20) && _owner.IsMine)
                    {
                        if (VALMELORNetworkManager.UsingVALMELOR)
                        {
                            _owner.SendRPC(_owner.name, _owner.GetComponent<ActionController>().GetType().FullName, "OnRPCSetBossIsGod", RPCMode.Others, false);
                            ContinuousHurtCount = 0;
                        }
                        else
                        {
                            _owner.SendRPC("OnRPCSetBossIsGod", RPCMode.Others, false);
                        }
                    }
                    ContinuousHurtCount = 0;
                }
                break;
        }
    }
}
