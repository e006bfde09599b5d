/*
 * Runs a crystal actor tied to the dragon boss. Spawn finds the object tagged "dragon", its
 * EnemyBossDragon component, the dragon's breast node and the crystal's own centre node. After the
 * birth animation, the crystal enters idle, shows its line renderer and starts a looping sound.
 * LateUpdate then stretches the line from the breast node to the centre node each frame. The
 * overridden idle and hurt coroutines run the state loops, and ReduceHp adds damage taken as
 * threat on the dragon's AI against the crystal's current target.
 */
using UnityEngine;
using System.Collections;

public class Crystal : ActionController
{
    private LineRenderer _lineEffect;
    private Transform _centerNode;
    private Transform _lineToTargetTransfrom;
    private EnemyBossDragon bossDragon;

    protected override void Start()
    {
        base.Start();
        // Spawn uses _lineEffect, so it depends on Start having run first.
        _lineEffect = GetComponent<LineRenderer>();
    }

    public override void Spawn(AttributeList abl, string id)
    {
        base.Spawn(abl, id);
        SetActionSwitchFlag(8);

        _dotTransform = thisTransform;

        // Spawn needs an object tagged "dragon" in the scene, with an EnemyBossDragon component
        // among its children.
        GameObject obj = GameObject.FindGameObjectWithTag("dragon");
        bossDragon = obj.GetComponentInChildren<EnemyBossDragon>();

        _lineToTargetTransfrom = Utils.GetNode("node_breast", obj).transform;
        _centerNode = Utils.GetNode("Dragon_crystal_center", thisObject).transform;

        _lineEffect.enabled = false;
    }

    public override void BornAniOver(int param)
    {
        SetNextState(EW_STATE_LIST.STATE_IDLE);
        _isBornOver = true;
        _lineEffect.enabled = true;
        // The looping source is kept so HandleDie can stop it.
        audioSource = SoundManager.Instance.PlaySoundEffect("crystal_idle", true);
    }

    void LateUpdate()
    {
        if (_lineEffect && _lineToTargetTransfrom)
        {
            // This runs in LateUpdate, so both ends follow the nodes after this frame's animation
            // has moved them.
            _lineEffect.SetPosition(0, _lineToTargetTransfrom.position);
            _lineEffect.SetPosition(1, _centerNode.position);
        }
    }

    AudioSource audioSource = null;

    protected override void HandleDie()
    {
        base.HandleDie();
        if (audioSource)
        {
            audioSource.Stop();
            audioSource.clip = null;
            audioSource = null;
        }
    }

    protected override IEnumerator STATE_IDLE()
    {
        ClearActionSwitchFlag(0);
        _currentState = EW_STATE_LIST.STATE_IDLE;
        _beHitType = EW_HIT_TYPE.NORMAL;
        int stateValue = (int)_currentState;

        CurrentAniCodeIdx = 0;
        if (AniViewer)
        {
            // Both network paths apply the same rule. An enemy with switch flag 19, on a peer that
            // is not the server, does not start the idle animation here.
            if (VALMELORNetworkManager.UsingVALMELOR)
            {
                if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && HasActionSwitchFlag(19) && !VALMELORNetworkManager.Instance.IsServer)
                {
                }
                else
                {
                    AniViewer.OnChangeState(_stateCode[stateValue].code[CurrentAniCodeIdx], true);
                }
            }
            else
            {
                if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && HasActionSwitchFlag(19) && !NetworkManager.Instance._isServer)
                {
                }
                else
                {
                    AniViewer.OnChangeState(_stateCode[stateValue].code[CurrentAniCodeIdx], true);
                }
            }
        }

        _moveSpeed = Vector3.zero;

        // The loop runs until _inState is cleared. It then changes to whatever _nextState holds by
        // that time.
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;
        _runSpeedScale = 0f;
        float timeCount = 0f;
        if (_AI)
        {
            _AI.EnterIdle(ref timeCount);
            ButtonAction(false, ButtonInput.BUTTONID.MAX);
        }

        while (_inState)
        {
            if (_AI)
            {
                _AI.UpdateIdle(ref timeCount);
                // timeCount is advanced after UpdateIdle, so on the first frame UpdateIdle sees
                // the value set by EnterIdle.
                timeCount += Time.deltaTime;
            }
            yield return null;
        }
        _runSpeedScale = 1f;

        ChangeState(_nextState);
    }

    protected override IEnumerator STATE_HURT()
    {
        _currentState = EW_STATE_LIST.STATE_HURT;
        int stateValue = (int)_currentState;

        ResetAttackCombo();
        float speedUp = 0;
        float speedBack = 0;

        _hurtAniOver = false;

        SetActionSwitchFlag(16);
        SetActionSwitchFlag(15);
        AniViewer.ConnectFuntion(ref AniViewer.AnimationOver,
                                            new AnimationViewer.EventHandle(HurtAniOver));

        Vector3 speedDirection = Vector3.zero;
        if (_hurtBase != null)
        {
            // Any hit type other than NORMAL or FORCE_HURT is changed to FORCE_HURT before
            // CountHit works out the reaction.
            if (_hurtBase.AttackHitInfo.BeHitType != EW_HIT_TYPE.NORMAL &&
                _hurtBase.AttackHitInfo.BeHitType != EW_HIT_TYPE.FORCE_HURT)
            {
                _hurtBase.AttackHitInfo.BeHitType = EW_HIT_TYPE.FORCE_HURT;
            }

            // CountHit fills in the push speeds and chooses the hurt animation index used on the
            // next line.
            _hurtBase.CountHit(Mass, ref speedDirection, ref speedUp, ref speedBack, ref _currentAniCodeIdx, ref _threshold);
            AniViewer.OnChangeState(_stateCode[stateValue].code[_currentAniCodeIdx]);
            _nextState = EW_STATE_LIST.STATE_THREADHOLD;
            _inState = true;
        }
        else
        {
            // With no hurt source, the next state is set to idle and _inState keeps its current
            // value.
            _nextState = EW_STATE_LIST.STATE_IDLE;
        }

        float orgY = thisTransform.position.y;

        if (_beHitType == EW_HIT_TYPE.FORCE_HURT || _beHitType == EW_HIT_TYPE.FORCE_KNOCK)
        {
            _beHitType = EW_HIT_TYPE.NORMAL;
        }

        while (_inState)
        {
            if (AniViewer.AllOver())
            {
                _hurtAniOver = true;
            }

            if (_hurtAniOver)
            {
                // The state only moves on once the animation is over, the backward speed has
                // reached zero and the character is grounded.
                if (speedBack <= 0 && _charController.isGrounded())
                {
                    if (!IsAlive)
                    {
                        SetNextState(EW_STATE_LIST.STATE_DIE);
                    }
                    else if (_AI)
                    {
                        if (SetNextState(_AI.GetNextState(EW_STATE_LIST.STATE_HURT, _isHitPlayer)))
                        {
                        }
                    }
                    else
                    {
                        ConsiderNextState(EW_STATE_LIST.STATE_IDLE, true);
                    }
                }
            }

            // Falling more than 50 units below the starting height destroys the crystal.
            if (orgY - thisTransform.position.y > 50f)
            {
                SetNextState(EW_STATE_LIST.STATE_DESTORY);
            }

            yield return null;
        }

        ClearActionSwitchFlag(0);
        ClearActionSwitchFlag(16);
        ClearActionSwitchFlag(15);
        ClearActionSwitchFlag(7);

        AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver,
                                            new AnimationViewer.EventHandle(HurtAniOver));

        // Movement speed is kept only when going into run or stand.
        if (_nextState != EW_STATE_LIST.STATE_RUN
            && _nextState != EW_STATE_LIST.STATE_STAND)
        {
            _moveSpeed = Vector3.zero;
        }

        ChangeState(_nextState);
    }

    public override void ReduceHp(float changeValue, string killer, bool isCriticalHit, EW_HIT_DOT_TYPE_SET ehdt)
    {

        // The threat goes to the dragon before the base call lowers HP. It needs a target actor
        // and the dragon's AI_NPC.
        if(_AI && bossDragon.AI_NPC && _AI.TargetActor)
            bossDragon.AI_NPC.SetThreat(changeValue, _AI.TargetActor);
        base.ReduceHp(changeValue, killer, isCriticalHit, ehdt);
    }
}
