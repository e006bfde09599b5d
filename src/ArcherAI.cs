/*
 * Drives an archer enemy by sending stick and button commands through CommandEvent, called from
 * its owner's idle, run, random-run and attack states. The NavMeshAgent does not move the body;
 * its destination is set so GetNavWay can give a path direction, and that direction is sent as a
 * stick press. In run, the archer closes in until GetRightDistance accepts the squared distance,
 * then turns to the target and attacks if AiManager allows. In random run it strafes around the
 * target for a random hold time. Entering and leaving the attack state take and return an
 * AiManager ticket, and GetNextState chooses what follows an attack or a hurt.
 */
using UnityEngine;

public class ArcherAI : AI {

    private NavMeshAgent _navAgent;

    public override void Awake()
    {
        // The AI component sits on a child object; ThisTransform is the parent body that is moved
        // and turned.
        ThisTransform = transform.parent.transform;
        _threadManager = new THREAT_ACTOR();
        _navAgent = ThisTransform.GetComponent<NavMeshAgent>();
        // The agent is stopped and may not move or rotate the transform, so setting its
        // destination only prepares a path. Movement in this class goes through CommandEvent.
        _navAgent.Stop(true);
        _navAgent.updatePosition = false;
        _navAgent.updateRotation = false;

        // Stored squared so it can be compared with sqrMagnitude without a square root; for
        // example, a safe distance of 5 gives 25.
        _attackSafeDistanceSqrt = _attackSafeDistance * _attackSafeDistance;
    }

    public override void EnterRun(ref float timeCount)
    {
        timeCount = _holdTimeInRun;
        _inAttackPre = false;
        Vector3 dir;
        if (TargetTransform != null)
        {
            dir = TargetTransform.position - ThisTransform.position;
        }
        else
        {
            dir = ThisTransform.forward;
        }
        
        // Flattened to the horizontal plane so a height difference does not tilt the stick
        // direction.
        dir.y = 0.0f;
        dir.Normalize();

        CommandEvent(COMMAND_TYPE.STICK_PRESS, dir);
        if (TargetTransform != null)
        {
            _navAgent.destination = TargetTransform.position;
        }
    }

    public override void EnterRunRandom(ref float timeCount)
    {
        // A new hold time is drawn on each entry. UpdateRandomRun counts this field down with
        // Time.deltaTime, separately from timeCount.
        _holdTimeInRunRandom = Random.Range(_holdTimeInRunRandomMin, _holdTimeInRunRandomMax);
        timeCount = _holdTimeInRunRandom;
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
            // Subtracting instead of zeroing keeps the extra time. For example, with a hold of 2
            // and timeCount 2.3, the next interval starts at 0.3.
            timeCount -= _holdTimeInIdle;
            if ( TargetTransform )
            {
                _navAgent.destination = TargetTransform.position;
                CommandEvent(COMMAND_TYPE.STICK_PRESS, ThisTransform.forward);
            }
        }
    }

    public override EW_RUN_STATE UpdateRun(ref float timeCount)
    {
        EW_RUN_STATE ers = EW_RUN_STATE.NORMAL;
        if (TargetTransform)
        {
            float distance = (TargetTransform.position - ThisTransform.position).sqrMagnitude;
            int attackIdx = 0;
            int skillIdx = 0;
            if (GetRightDistance(distance, out attackIdx, out skillIdx))
            {
                // The ticket is only checked here. It is taken in OnEnterState when the attack
                // state actually begins.
                _owner.CurrentAttackIdx = attackIdx;
                Vector3 dir = TargetTransform.position - ThisTransform.position;    //send update rotation command
                dir.y = 0;
                dir.Normalize();

                CommandEvent(COMMAND_TYPE.STICK_RELEASE, dir);
                if (AiManager.Instance.ApplyAttackTicket(this))
                {
                    CommandEvent(COMMAND_TYPE.KEY_PRESS, ButtonInput.BUTTONID.ATTACK);
                }
            }
            else
            {
                if (timeCount > 0.2f)
                {
                    timeCount -= 0.2f;
                }
                Vector3 dir = TargetTransform.position - ThisTransform.position;
                dir.y = 0;
                dir.Normalize();
                // The destination is one unit ahead of the target along its forward. dir is passed
                // by ref so GetNavWay can replace it before the stick press.
                _navAgent.destination = TargetTransform.position + TargetTransform.forward;
                GetNavWay(ref dir, _navAgent);
                CommandEvent(COMMAND_TYPE.STICK_PRESS, dir);
            }
            
        }
        else
        {
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
        }
        
        return ers;
    }

    public override EW_RUN_STATE UpdateRandomRun(ref float timeCount)
    {
        EW_RUN_STATE ers = EW_RUN_STATE.FORWARD;
        if (TargetTransform)
        {
            // When this countdown reaches zero, the else branch below releases the stick so the
            // archer stands facing the target.
            _holdTimeInRunRandom -= Time.deltaTime;
            if (_holdTimeInRunRandom > 0.00f)
            {
                Vector3 targetDir = TargetTransform.position - ThisTransform.position;
                targetDir.y = 0;
                // The archer snaps to face the target every frame. The new strafe point is chosen
                // at most once per second of timeCount.
                ThisTransform.forward = targetDir;
                targetDir.Normalize();
                if (timeCount > 1.0f)
                {
                    timeCount -= 1.0f;
                    // This is the angle between the target's backward direction and the
                    // archer-to-target direction. It is the base for the random strafe angle
                    // below.
                    float angle = Vector3.Angle(-TargetTransform.forward, targetDir);

                    Vector3 currentTargetPos = Vector3.zero;

                    // When the archer is beyond the safe distance, or GetNavWay returns false, it
                    // stops and faces the target. Otherwise it strafes around the target.
                    if ((TargetTransform.position - ThisTransform.position).sqrMagnitude > _attackSafeDistanceSqrt ||
                        !GetNavWay(ref currentTargetPos, _navAgent))
                    {
                        Vector3 dir = TargetTransform.position - ThisTransform.position;
                        dir.y = 0f;
                        dir.Normalize();
                        CommandEvent(COMMAND_TYPE.STICK_RELEASE, dir);
                    }
                    else
                    {
                        Vector3 targetPos = TargetTransform.position;
                        targetPos.y = 0;
                        // The integer Random.Range excludes its maximum, so the angle falls from
                        // base+45 to base+314 and is then wrapped below 360. For example, with
                        // base 100 the range is 145..414, and a roll of 400 becomes 40.
                        int randomAngle = Random.Range(((int)angle + 45), ((int)angle + 360 - 45));
                        if (randomAngle >= 360)
                        {
                            randomAngle -= 360;
                        }
                        float randomRaduis = Random.Range(_runInnerRaduis, _runOuterRaduis);
                        // Sine goes on x and cosine on z, so 0 degrees points along world +z from
                        // the target.
                        targetPos.x += randomRaduis * Mathf.Sin(randomAngle * Mathf.Deg2Rad);
                        targetPos.z += randomRaduis * Mathf.Cos(randomAngle * Mathf.Deg2Rad);
                        _navAgent.destination = targetPos;
                        // The angle between the path direction and the target direction sets the
                        // run animation: under 25 gives forward, over 100 gives back, 25 up to 90
                        // gives left, and 90 to 100 gives right.
                        angle = Vector3.Angle(currentTargetPos, targetDir);
                        if (angle < 25)
                        {
                            ers = EW_RUN_STATE.FORWARD;
                        }
                        else if (angle > 100)
                        {
                            ers = EW_RUN_STATE.BACK;
                        }
                        else if (angle < 90)
                        {
                            ers = EW_RUN_STATE.LEFT;
                        }
                        else
                        {
                            ers = EW_RUN_STATE.RIGHT;
                        }
                        CommandEvent(COMMAND_TYPE.STICK_PRESS, currentTargetPos);
                    }
                }
            }
            else
            {
                Vector3 dir = TargetTransform.position - ThisTransform.position;
                dir.y = 0f;
                dir.Normalize();
                CommandEvent(COMMAND_TYPE.STICK_RELEASE, dir);
            }
        }
        else
        {
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
        }
        return ers;
    }

    public override void UpdateAttack(ref float timeCount, float deltaTime)
    {
        if (_inRotate)
        {
            RotateToTarget(deltaTime);
            // Rotation stops after _rotateTime unless SeekEveryFrame keeps it tracking for the
            // whole attack.
            if (timeCount > _rotateTime && !SeekEveryFrame)
            {
                timeCount = 0f;
                EndToRotateToTarget();
            }
        }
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
                    AiManager.Instance.AddAttackTicket(this);
                }
                break;
        }
    }

    public override EW_STATE_LIST GetNextState(EW_STATE_LIST currentState, bool hitPlayer)
    {
        // Without _hasSpecialAction or a target actor, the result is always idle.
        EW_STATE_LIST esl = EW_STATE_LIST.STATE_IDLE;

        if (_hasSpecialAction && TargetActor != null)
        {
            if (currentState == EW_STATE_LIST.STATE_ATTACK)
            {
                if (hitPlayer)
                {
                    // Both hitPlayer branches use the same rule. With a safe distance of 5 (25
                    // squared) and the target 4 away, 16 - 25 < 0, so the result is RUNRANDOM. At
                    // 6 away, 36 - 25 > 0, so the result is IDLE.
                    float distance = (TargetTransform.position - ThisTransform.position).sqrMagnitude - _attackSafeDistanceSqrt;
                    if (distance > 0)
                    {
                        esl = EW_STATE_LIST.STATE_IDLE;
                    }
                    else
                    {
                        esl = EW_STATE_LIST.STATE_RUNRANDOM;
                    }
                }
                else
                {
                    float distance = (TargetTransform.position - ThisTransform.position).sqrMagnitude - _attackSafeDistanceSqrt;
                    if (distance > 0)
                    {
                        esl = EW_STATE_LIST.STATE_IDLE;
                    }
                    else
                    {
                        esl = EW_STATE_LIST.STATE_RUNRANDOM;
                    }
                }
            }

            if (currentState == EW_STATE_LIST.STATE_HURT)
            {
                esl = EW_STATE_LIST.STATE_RUN;
            }
        }
        return esl;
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
                // This returns the ticket taken in OnEnterState, which keeps the shared AiManager
                // count balanced.
                AiManager.Instance.RemoveAttackTicket(this);

                int attackIdx = 0;
                int skillIdx = 0;
                if (TargetTransform != null)
                {
                    float distance = (TargetTransform.position - ThisTransform.position).sqrMagnitude;
                    // The return value is not used. Any index other than -1 is stored in advance
                    // for the next attack.
                    GetRightDistance(distance, out attackIdx, out skillIdx);
                    if (attackIdx != -1)
                    {
                        _owner.CurrentAttackIdx = attackIdx;
                    }
                }
                break;
        }
    }
}
