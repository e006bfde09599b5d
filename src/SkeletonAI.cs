/*
 * Drives an enemy through idle, run, random-run and attack states by turning positions relative to
 * its target into stick and button commands sent through CommandEvent. The NavMeshAgent only
 * supplies destinations and paths, because Awake stops it from moving or turning the transform.
 * Attacks are gated by AiManager tickets: one is added on entering the attack state, requested
 * before each ATTACK press, and removed on leaving that state.
 */
using UnityEngine;
using System;

public class SkeletonAI : AI
{
    /// <summary>
    /// Found on the parent object. It plans paths only, because Awake turns off its position and
    /// rotation updates.
    /// </summary>
    UnityEngine.NavMeshAgent _navAgent;

    public override void Awake()
    {
        // This component sits on a child, so all movement and distance checks use the parent's
        // transform.
        ThisTransform = transform.parent.transform;
        _threadManager = new THREAT_ACTOR();
        _navAgent = ThisTransform.GetComponent<UnityEngine.NavMeshAgent>();
        // The agent is stopped and may not move or rotate the transform, so all motion comes from
        // the stick commands.
        _navAgent.Stop(true);
        _navAgent.updatePosition = false;
        _navAgent.updateRotation = false;
    }

    public override void EnterRun(ref float timeCount)
    {
        // Starts the run timer at _holdTimeInRun. The direction is flattened onto the ground plane
        // and normalized, and it falls back to the facing direction when there is no target.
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
        dir.y = 0;
        dir.Normalize();
        CommandEvent(COMMAND_TYPE.STICK_PRESS, dir);

        if (TargetTransform != null)
        {
            _navAgent.destination = TargetTransform.position;
        }
    }


    public override void EnterRunRandom(ref float timeCount)
    {
        // Rolls a run duration between the configured bounds. UpdateRandomRun counts this field
        // down using Time.deltaTime.
        _holdTimeInRunRandom = UnityEngine.Random.Range(_holdTimeInRunRandomMin, _holdTimeInRunRandomMax);
        timeCount = _holdTimeInRunRandom;
    }

    public override void EnterIdle(ref float timeCount)
    {
        base.EnterIdle(ref timeCount);
        // Each idle period gets a new random length.
        _holdTimeInIdle = UnityEngine.Random.Range(_holdTimeInIdleMin, _holdTimeInIdleMax);
    }
    public override void UpdateIdle(ref float timeCount)
    {
        // Subtracting the hold time keeps any overshoot: a hold of 2.0 with timeCount 2.3 leaves
        // 0.3 toward the next check. Without a target nothing is sent.
        if (timeCount >= _holdTimeInIdle)
        {
            timeCount -= _holdTimeInIdle;
            if (TargetTransform)
            {
                _navAgent.destination = TargetTransform.position;
                CommandEvent(COMMAND_TYPE.STICK_PRESS, ThisTransform.forward);
            }
        }
    }
    public override EW_RUN_STATE UpdateRun(ref float timeCount)
    {
        EW_RUN_STATE returnStatus = EW_RUN_STATE.NORMAL;

        if (TargetTransform)
        {
            // The squared distance is passed on, so GetRightDistance must compare against squared
            // ranges.
            float distance = (TargetTransform.position - ThisTransform.position).sqrMagnitude;
            int kind = 0;
            int lock_attack_range = 0;
            if (!GetRightDistance(distance, out kind, out lock_attack_range))
            {
                if (timeCount > 0.2f)
                {
                    timeCount = timeCount - 0.2f;
                }

                Vector3 dir = TargetTransform.position - ThisTransform.position;
                dir.y = 0;
                dir.Normalize();
                // The path goal is one unit in front of the target. GetNavWay receives dir by
                // reference and may change it before the stick press.
                _navAgent.destination = TargetTransform.position + TargetTransform.forward;

                GetNavWay(ref dir, _navAgent);

                CommandEvent(COMMAND_TYPE.STICK_PRESS, dir);
            }
            else
            {
                // A kind of -1 from GetRightDistance means there is no attack index, and SKILL1 is
                // pressed instead. Otherwise the index is stored, and ATTACK is pressed only if
                // AiManager grants a ticket.
                if (kind != -1)
                {
                    _owner.CurrentAttackIdx = kind;
                }

                Vector3 dir = TargetTransform.position - ThisTransform.position;
                dir.y = 0;
                dir.Normalize();

                CommandEvent(COMMAND_TYPE.STICK_RELEASE, dir);

                if (kind != -1)
                {
                    if (AiManager.Instance.ApplyAttackTicket(this))
                    {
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

        // UpdateRun always returns NORMAL.
        return returnStatus;
    }

    public override EW_RUN_STATE UpdateRandomRun(ref float timeCount)
    {
        EW_RUN_STATE returnStatus = EW_RUN_STATE.FORWARD;
        if (TargetTransform)
        {
            // The hold time counts down in frame time. The caller's timeCount sets how often a new
            // random destination is chosen.
            _holdTimeInRunRandom -= Time.deltaTime;
            if (_holdTimeInRunRandom > 0)
            {
                Vector3 coreDir = TargetTransform.position - ThisTransform.position;
                coreDir.y = 0;
                // The agent faces the target before the vector is normalized, because only the
                // direction matters to the forward setter.
                ThisTransform.forward = coreDir;
                coreDir.Normalize();
                
                // Every 2 seconds of timeCount, picks a ground-level point offset from the target
                // on both x and z by between _runInnerRaduis and _runOuterRaduis, each with a
                // random sign. Example: a target at (10, 0, 5) with radii 2 and 4 could give (13,
                // 0, 2.5).
                if (timeCount > 2.0f)
                {
                    timeCount = timeCount - 2.0f;
                    Vector3 randomTarget = TargetTransform.position;
                    
                    randomTarget.y = 0;

                    // The integer Range(0, 2) returns 0 or 1, acting as a coin flip for the sign.
                    int sign = UnityEngine.Random.Range(0, 2);
                    if (sign > 0)
                    {
                        randomTarget.x += UnityEngine.Random.Range(_runInnerRaduis, _runOuterRaduis);
                    }
                    else
                    {
                        randomTarget.x -= UnityEngine.Random.Range(_runInnerRaduis, _runOuterRaduis);
                    }

                    sign = UnityEngine.Random.Range(0, 2);
                    if (sign > 0)
                    {
                        randomTarget.z += UnityEngine.Random.Range(_runInnerRaduis, _runOuterRaduis);
                    }
                    else
                    {
                        randomTarget.z -= UnityEngine.Random.Range(_runInnerRaduis, _runOuterRaduis);
                    }
                    
                    _navAgent.destination = randomTarget;
                }

                Vector3 dir = coreDir;
                // When GetNavWay returns false, dir stays the direction to the target and the
                // status stays FORWARD.
                if (GetNavWay(ref dir, _navAgent))
                {
                    // Vector3.Angle is unsigned (0 to 180), so LEFT and RIGHT depend on how far
                    // the path turns away, not on which side. Under 25 is forward, 25 up to 90 is
                    // left, 90 to 100 is right, and above 100 is back. Example: 95 degrees gives
                    // RIGHT.
                    float angle = UnityEngine.Vector3.Angle(dir, coreDir);

                    if (angle < 25.0f)
                    {
                        returnStatus = EW_RUN_STATE.FORWARD;
                    }
                    else if (angle > 100.0f)
                    {
                        returnStatus = EW_RUN_STATE.BACK;
                    }
                    else if (angle < 90.0f)
                    {
                        returnStatus = EW_RUN_STATE.LEFT;
                    }
                    else
                    {
                        returnStatus = EW_RUN_STATE.RIGHT;
                    }
                }

                CommandEvent(COMMAND_TYPE.STICK_PRESS, dir);
            }
            else
            {
                // Once the random run time is used up, the stick is released toward the target.
                Vector3 coreDir = TargetTransform.position - ThisTransform.position;
                coreDir.y = 0;
                coreDir.Normalize();
                
                CommandEvent(COMMAND_TYPE.STICK_RELEASE, coreDir);
            }
        }
        else
        {
            CommandEvent(COMMAND_TYPE.STICK_RELEASE, ThisTransform.forward);
        }
        
        return returnStatus;
    }

    public override void UpdateAttack(ref float timeCount, float deltaTime)
    {
        // While rotating, the agent turns toward the target every frame. After _rotateTime the
        // rotation ends, unless SeekEveryFrame keeps it going.
        if (_inRotate)
        {
            RotateToTarget(deltaTime);
            if (timeCount > _rotateTime && !SeekEveryFrame)
            {
                timeCount = 0;
                EndToRotateToTarget();
            }
        }
    }

    public override void OnEnterState(EW_STATE_LIST esl)
    {
        switch (esl)
        {
            case EW_STATE_LIST.STATE_IDLE:
                _holdTimeInIdle = UnityEngine.Random.Range(_holdTimeInIdleMin, _holdTimeInIdleMax);
                break;

            case EW_STATE_LIST.STATE_ATTACK:
                // Entering the attack state registers this AI with AiManager's tickets, and
                // OnLeaveState removes it.
                AiManager.Instance.AddAttackTicket(this);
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
                // Leaving the attack state stops seeking and rotation, returns the ticket, and
                // chooses the attack index for the current distance so that the next attack is
                // ready.
                SeekEveryFrame = false;
                EndToRotateToTarget();
                AiManager.Instance.RemoveAttackTicket(this);
                int kind = 0;
                int lock_attack_range = 0;
                if (TargetTransform != null)
                {
                    float distance = (TargetTransform.position - ThisTransform.position).sqrMagnitude;
                    GetRightDistance(distance, out kind, out lock_attack_range);
                    if (kind != -1)
                    {
                        _owner.CurrentAttackIdx = kind;
                    }
                }
                break;
        }
    }
}
