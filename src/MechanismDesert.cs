/*
 * A desert mechanism that replaces the base attack state with one that also plays two particle
 * effects. Awake creates an idle and an attack particle player at their anchors, and marks both so
 * they are kept after they finish playing. STATE_ATTACK sets up the attack animation and action
 * flags, then replays the idle effect at once and the attack effect after _timeToShowAttackPP
 * seconds. While it is in the state, it lets the AI drive the attack each frame. When _inState
 * drops, it unhooks the animation events and moves to _nextState. OnDestroy removes both particle
 * objects itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MechanismDesert : Mechanism
	{
	    public GameObject _idleParticle;
        public GameObject _attackParticle;

        public Transform _idleParticleAnchor;
        public Transform _attackParticleAnchor;

        private ParticlePlayer _idleParticlePP;
        private ParticlePlayer _attackParticlePP;

        public float _timeToShowAttackPP = 1.5f;

        protected override void Awake()
        {
            base.Awake();
            // also create pp here
            GameObject prefab = Instantiate(_idleParticle, _idleParticleAnchor.position, Quaternion.identity) as GameObject;
            _idleParticlePP = prefab.GetComponent<ParticlePlayer>();
            _idleParticlePP.Init(-1, null, -1, null, _idleParticleAnchor);
            // Both players are replayed on every attack and are destroyed only in OnDestroy, so
            // they must survive their first play.
            _idleParticlePP._dontDestroyWhenDone = true;

            prefab = Instantiate(_attackParticle, _attackParticleAnchor.position, Quaternion.identity) as GameObject;
            _attackParticlePP = prefab.GetComponent<ParticlePlayer>();
            _attackParticlePP.Init(-1, null, -1, null, _attackParticleAnchor);

            _attackParticlePP._dontDestroyWhenDone = true;
        }
        /// <summary>
        /// The desert BF state is called [STATE_ATTACK]
        /// this function is attack logic
        /// </summary>
        protected override IEnumerator STATE_ATTACK()
        {
            // Damage scale is reset to 1 at the start of every attack.
            _hit_params[(int)EW_HIT_PARAMS.DAMAGE_SCALE] = 1.0f;
            foreach (GameObject unseenObj in MightUnseenObjects)
                unseenObj.renderer.enabled = true;

            _currentState = EW_STATE_LIST.STATE_ATTACK;
            int stateIdx = (int)_currentState;

            // The animation code comes from the current attack entry. InitStateAni fills
            // _stateCode and _aniViewer by ref before they are used below.
            CurrentAniCodeIdx = _allAttack[_currentAttackIdx].AniCodeIdx;
            _allAttack[_currentAttackIdx].InitStateAni(ref _stateCode, ref _aniViewer);
            // The offset is the distance of the attack node along local z, whatever its sign.
            _attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);

            if (AniViewer)
            {
                AniViewer.OnChangeState(_stateCode[stateIdx].code[CurrentAniCodeIdx], true, 1);
                // The handlers connected here are disconnected after the loop.
                AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, AttackAniOver);
                AniViewer.ConnectFuntion(ref AniViewer.AttackIsStart, AttackStart);
                AniViewer.ConnectFuntion(ref AniViewer.AttackIsEnd, AttackEnd);
            }

            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK);
            SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE);

            _moveSpeed = Vector3.zero;
            // This is the default next state. Code running during the loop can overwrite it before
            // ChangeState reads it.
            _nextState = EW_STATE_LIST.STATE_THREADHOLD;

            _inState = true;
            // Starts the attack directly, without waiting for the animation's start event.
            AttackStart(0);
            _idleParticlePP.RePlay();
            float timeCount = 0;
            // A local copy keeps the field unchanged between attacks. With 1.5, the attack effect
            // replays once, on the frame where the count first reaches zero or below.
            float timeToPlayAttack = _timeToShowAttackPP;
            while (_inState)
            {
                if(timeToPlayAttack > 0)
                {
                    timeToPlayAttack -= Time.deltaTime;
                    if(timeToPlayAttack <= 0)
                        _attackParticlePP.RePlay();
                }
                if (_AI)
                {
                    // Restarts the attack whenever it has ended while the state is still running.
                    if (!InAttack)
                        AttackStart(0);

                    timeCount += Time.deltaTime;
                    // timeCount accumulates frame time and is passed by ref, so the AI can read it
                    // and reset it.
                    _AI.UpdateAttack(ref timeCount, Time.deltaTime);
                }
                yield return null;
            }

            _attackIsPress = false;
            // CANT_MOVE is not cleared here, unlike the other two flags.
            ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
            ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK);
            if (AniViewer)
            {
                AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, AttackAniOver);
                AniViewer.DisconnectFuntion(ref AniViewer.AttackIsStart, AttackStart);
                AniViewer.DisconnectFuntion(ref AniViewer.AttackIsEnd, AttackEnd);
            }
            // Called directly after the event handlers are unhooked, so the attack ends even if no
            // end event arrived.
            AttackEnd(0);

            ChangeState(_nextState);
        }

        public override void OnDestroy()
        {
            // The base cleanup runs first. Both particle objects are then destroyed here because
            // they were created in Awake and were flagged to be kept.
            base.OnDestroy();
            if(_attackParticlePP != null)
            {
                DestroyObject(_attackParticlePP.gameObject);
                _attackParticlePP = null;
            }
            if(_idleParticlePP != null)
            {
                DestroyObject(_idleParticlePP.gameObject);
                _idleParticlePP = null;
            }
        }
	}
