/*
 * Controller for level mechanisms such as traps, cures and destroyables, paired with a Trigger on
 * the parent object. Awake does its own setup without calling base.Awake: it locks movement,
 * rotation and gravity, and sets IN_GOD unless the trigger is destroyable. Start builds an
 * attribute list and calls Spawn, which equips weapons, starts the first state and connects the
 * AI's KeyPress to ButtonAction. An attack press moves idle to attack and a release moves it back.
 * A mechanism can hold another in IN_GOD until its own death wakes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Mechanism : ActionController
{
	#region class varient
	private Trigger _trigger;
	
	public Trigger M_Trigger
	{
		get
		{
			return _trigger;
		}
	}
	
	/// <summary>
	/// Particle player id of the consistent effect. It stays -1 until STATE_IDLE starts the effect,
	/// and OnSleep and DestoryObject use it to stop that effect.
	/// </summary>
	private int _ppConsistentPid = -1;
	
	public MechanismType MType;
	
	public string _hitSound;
	public string _destoryedSound;
	
	public GameObject _consistentEffect;
	/// <summary>
	/// Keeps STATE_IDLE from starting the consistent effect again on later idle entries.
	/// </summary>
	private bool _consistentEffectIsPlay = false;
	
	/// <summary>
	/// When assigned, the animated model is hidden at start in favour of the frame animation;
	/// HandleDie hides this model and shows the animated one again.
	/// </summary>
	public GameObject _lightingEnabledModel;
	public FrameAnimation _frameAnimation;
	
	/// <summary>
	/// These renderers are shown during attacks and hidden after Spawn and in idle.
	/// </summary>
	public GameObject[] MightUnseenObjects;
	/// <summary>
	/// Set in Awake; in arena levels STATE_ATTACK overwrites it with whether the arena battle has
	/// started.
	/// </summary>
	public bool _isAttackEnabled;
	
	public enum MechanismType
	{
		TRAP = 0,
		CURE,
		DESTORYABLE_DISAPPEARED,
		DESTORYABLE_STAY,
		RANDOM_BUFF,
	}
	#endregion
	#region Class Function ---------------------
	protected override void Awake()
	{
		thisTransform = transform;
		thisObject = this.gameObject;
		_isAttackEnabled = true;
		
		if(_bodyRender!=null && _bodyMaterial!=null)		
			_bodyRender.material = _bodyMaterial;
		AniViewer = GetComponentInChildren<AnimationViewer>();
		if(AniViewer != null)
		{
			AniViewer._owner = this;
		}
		ObjectType = EW_OBJECT_TYPE.OBJ_MECHANISM;
		_nextState = EW_STATE_LIST.STATE_THREADHOLD;
		_attackNodeTransform = Utils.GetNode("attack_offset", thisObject).transform;
		_attackColliLayer = EW_CONST.LAYER_ENEMY_WEAPON;
		_attackNoneLayer = EW_CONST.LAYER_NONE;
		_currentWeapon = new System.Collections.ArrayList();	
		_lootTrigger = thisObject.GetComponent<LootTrigger>();
		// The Trigger must sit on the parent object, because Start and the type checks elsewhere
		// read it directly.
		_trigger = transform.parent.GetComponent<Trigger>();
		if(_trigger)
		{
			// Destroyable mechanisms become static targets. All other types get IN_GOD.
			if(_trigger.Type != Trigger.TYPE.MECHANISM_DESTROYABLE)
			{
				SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
			}else
			{
				SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_RIGIDBODY2);
			}
		}
		SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE);
		SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
		SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.NO_GRAVITY);
		
		// The cast requires _AI to be null or a MechanismAI; any other AI type throws here.
		_AI = (MechanismAI)_AI;
		for(int i=0; i<_dotID.Length; i++)
			_dotID[i] = -1;
		_charInfo = new CharInfo();
	}
	
	/// <summary>
	/// Builds a fresh attribute list. An empty id is replaced by the object's name, and a
	/// destroyable mechanism with an id loads enemy data for it. The first CURE_POINT entry in the
	/// trigger's override list is copied in before spawning.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		AttributeList abl = ScriptableObject.CreateInstance<AttributeList>();
		abl.name = "AttributeList_Mechanism";
		if (_id.Length == 0)
		{
			_id = this.gameObject.name;
		}
		else if (	_trigger.Type == Trigger.TYPE.MECHANISM_DESTROYABLE &&
					GameManager.Instance != null)
		{
			EnemyData ed = GameManager.Instance.EnemyDataManager[_id];
			abl.setData(ed);
		}
		if (_trigger.AttributeListOverride != null)
		{
			for (int i = 0; i < _trigger.AttributeListOverride._equipAttributes.Length; i++ )
			{
				EW_HIT_PARAMS index = _trigger.AttributeListOverride._equipAttributes[i].HitParames;
				if (index == EW_HIT_PARAMS.CURE_POINT)
				{
					abl._attribute[(int)index] = _trigger.AttributeListOverride._equipAttributes[i].HitValues;
					break;
				}
			}
		}
		// Raises attribute 0 to 1 when it is below 0.01, so a list with no data, where the value
		// is 0, spawns with 1.0.
		if(abl._attribute[0] < 0.01f)
			abl._attribute[0] = 1.0f;
		Spawn(abl, _id);
		
		// Auto-active triggers loop attacks from the start without waiting for OnActive.
		if (_trigger.Type == Trigger.TYPE.MECHANISM_AUTO_ACTIVE)
		{
			((MechanismAI)_AI)._isAttackAutoLoop = true;
		}
		
		DeactiveNoLightingModel();
		
		// Puts the referenced mechanism to sleep under IN_GOD; this mechanism's death wakes it
		// through ActiveRefMechanism.
		if(referenceMechanism)
		{
			ActiveRefMechanism += referenceMechanism.OnActiveRefMechanism;
			referenceMechanism.OnSleepRefMechanism();
		}
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		if(referenceMechanism)
		{
			ActiveRefMechanism = null;
		}
		ActiveRefMechanism = null;
	}
	
	public void DeactiveNoLightingModel()
	{
		if(_lightingEnabledModel)
		{
			if(AniViewer!=null)
				AniViewer.gameObject.SetActive(false);
			if(_frameAnimation!=null)
				_frameAnimation.gameObject.SetActive(true);
		}
		// Ends the state coroutine that Spawn already started, so only the idle loop started next
		// runs.
		StopAllCoroutines();
		ChangeState(EW_STATE_LIST.STATE_IDLE);
	}
	
	public void EnabledLightingMeshRenderObjs()
	{
		if(_lightingEnabledModel)
			_lightingEnabledModel.SetActive(true);
	}
	
	/// <summary>
	/// Walks the ten equipment slots and skips empty or inactive ones. Attackers take the trigger's
	/// override attributes, move their hit object to the none layer and add into _hit_params, while
	/// armour adds into _baseDefence.
	/// </summary>
	public override void EquitWeaponAndArmorData()
	{
		
		int i = 0;
		for (i = 0; i < 10; i++)
		{
			if(_equip[i] != null && _equiptInstance[i] != null && _equiptInstance[i].activeInHierarchy)
			{
				if (_equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
				{
					float len = 0.0f;
					Attacker attacker = _equip[i] as Attacker;
					attacker._attributeList = _trigger.AttributeListOverride;
					attacker._hitObject.layer = _attackNoneLayer;
					attacker.AddToTarget(ref _hit_params, ref len);
					if (attacker.WeaponType != EW_WEAPON_TYPE.WEAPON_MAIN && attacker.WeaponType != EW_WEAPON_TYPE.WEAPON_SECONDARY)
					{
						// Melee damage per hit is a quarter of the first weapon's base value, so
						// 40 gives 10. Main and secondary weapons keep their own value.
						attacker.BaseValue = (_currentWeapon[0] as Attacker).BaseValue / 4;
						_charInfo._damagePerHit = attacker.BaseValue;
					}
				}else if (_equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ARMOR)
				{
					Defender defender = _equip[i] as Defender;
					defender.AddToTarget(ref _hit_params, ref _baseDefence);
				}
			}
		}
	}
	
	public override void Spawn(AttributeList abl, string id)
	{
		_attributeList = abl;
		// Copies as many values as _hit_params holds, so the attribute array must be at least that
		// long.
		System.Array.Copy(_attributeList._attribute, _hit_params, _hit_params.Length);
		EquitWeaponAndArmorData();
		ResetData();
		_id = id;
		
		// The first state starts before the AI's KeyPress is connected, so that state's entry code
		// runs without it.
		if (_needBorn)
			ChangeState(EW_STATE_LIST.STATE_BORN);
		else
		{
			ChangeState(EW_STATE_LIST.STATE_IDLE);
		}
		
		if (_AI)
		{
			_targetTransform = _AI.TargetTransform;
			_currentAttackIdx = 0;
			_AI.ConnectFuntion(ref _AI.KeyPress, ButtonAction);
			_AI._owner = this;
			_AI.InitAttackModule(ref _allAttack);
		}
		
		foreach(GameObject go in MightUnseenObjects)
			go.renderer.enabled = false;
		_isSpawned = true;
	}
	
	/// <summary>
	/// Requests an attack only from idle. For once-autoloop and loop triggers it also turns on the
	/// AI's auto loop, which OnDeactive turns off again only for loop triggers.
	/// </summary>
	public void OnActive()
	{
		if(_currentState == EW_STATE_LIST.STATE_IDLE)
			SetNextState(EW_STATE_LIST.STATE_ATTACK);
		if(	_trigger.Type == Trigger.TYPE.MECHANISM_ONCE_AUTOLOOP ||
			_trigger.Type == Trigger.TYPE.MECHANISM_LOOP)
		{
			((MechanismAI)_AI)._isAttackAutoLoop = true;
		}
	}
	public void OnDeactive()
	{
		if(_trigger.Type == Trigger.TYPE.MECHANISM_LOOP)
			((MechanismAI)_AI)._isAttackAutoLoop = false;
	}
	/// <summary>
	/// Requests idle on every release, whatever the button or current state.
	/// </summary>
	protected void AttackButtonAction(
	bool isPress, 
	ButtonInput.BUTTONID buttonId)
	{
		if(!isPress)
			SetNextState(EW_STATE_LIST.STATE_IDLE);		
	}
	/// <summary>
	/// Reads only ATTACK and MAX. A press in idle requests attack, a release during attack requests
	/// idle, and other states ignore input.
	/// </summary>
	public override void ButtonAction(
	bool isPress, 
	ButtonInput.BUTTONID buttonId)
	{
		
		switch (buttonId)
		{
			case ButtonInput.BUTTONID.ATTACK:
				_attackIsPress = isPress;
				break;
			case ButtonInput.BUTTONID.MAX:
				_attackIsPress = isPress;
				break;
		}
		
		switch (_currentState)
		{
			case EW_STATE_LIST.STATE_IDLE:
				if (_attackIsPress)
				{
					SetNextState(EW_STATE_LIST.STATE_ATTACK);
				}
				break;
			case EW_STATE_LIST.STATE_ATTACK:
				if (!_attackIsPress)
				{
					SetNextState(EW_STATE_LIST.STATE_IDLE);
				}
				break;
		}
		
		_actionKeyIsPress = _attackIsPress;
	}
	#endregion
	
	#region State Function ---------------------
	protected override IEnumerator STATE_ATTACK( )
	{
		// In arena levels the attack runs only once the arena battle has started; otherwise the
		// state returns straight to idle.
		if( CombatController.Instance != null && CombatController.Instance.IsArenaLevel() )
		{
			_isAttackEnabled = CombatController.Instance.IsArenaBattleStart;
		}
		if(!_isAttackEnabled)
		{
			_nextState = EW_STATE_LIST.STATE_IDLE;
			ChangeState(_nextState);
			yield break;
		}
		_hit_params[17] = 1f;
		
		foreach(GameObject go in MightUnseenObjects)
			go.renderer.enabled = true;
		
		 _currentState = EW_STATE_LIST.STATE_ATTACK;
		int rr = (int)_currentState;
		CurrentAniCodeIdx = _allAttack[_currentAttackIdx].AniCodeIdx;
		_allAttack[_currentAttackIdx].InitStateAni(ref _stateCode, ref _aniViewer);
		_attackOffset = Mathf.Abs(_attackNodeTransform.localPosition.z);

		if (AniViewer)
		{
			AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true, 1f);
			AniViewer.ConnectFuntion(ref AniViewer.AnimationOver, AttackAniOver);
			AniViewer.ConnectFuntion(ref AniViewer.AttackIsStart, AttackStart);
			AniViewer.ConnectFuntion(ref AniViewer.AttackIsEnd, AttackEnd);
		}
		SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK);
		SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
		SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_MOVE);
		_moveSpeed = Vector3.zero;
		_nextState = EW_STATE_LIST.STATE_THREADHOLD;
		_inState = true;		
		// Starts the first hit at once; with an AI attached, the loop starts a new hit whenever
		// InAttack turns false again.
		AttackStart(0);
		float timeCount = 0;
		while (_inState)
		{
			if (_AI)
			{
				if (!InAttack)
				{
					AttackStart(0);
				}
				timeCount += Time.deltaTime;
				_AI.UpdateAttack(ref timeCount, Time.deltaTime);
			}
			yield return null;
		}
		_attackIsPress = false;
		// CANT_MOVE is left set, as Awake set it.
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_ATTACK);
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.CANT_ROTATE);
		if (AniViewer)
		{
			AniViewer.DisconnectFuntion(ref AniViewer.AnimationOver, AttackAniOver);
			AniViewer.DisconnectFuntion(ref AniViewer.AttackIsStart, AttackStart);
			AniViewer.DisconnectFuntion(ref AniViewer.AttackIsEnd, AttackEnd);
		}
		// Ends any hit still active before the next state begins.
		AttackEnd(0);
		ChangeState(_nextState);
	}
	
	public override void DestoryObject()
	{
		_inState = false;
		// Disappearing destroyables hide their model, and the consistent effect is stopped before
		// the base destruction runs.
		if(MType == MechanismType.DESTORYABLE_DISAPPEARED && AniViewer != null)
			AniViewer.gameObject.SetActive(false);
		if(ParticleManager.Instance && _consistentEffect)
			ParticleManager.Instance.StopParticle(_ppConsistentPid, 0.01f);
		base.DestoryObject();
		_consistentEffect = null;
	}
	
	protected override void AttackStart(int param)
	{
		base.AttackStart(param);
		if(_hitSound.Length > 0 && SoundManager.Instance)
		{
			SoundManager.Instance.PlaySoundEffect(_hitSound, thisTransform.position );
		}
		// Each hit start also fires the first bullet of the first attack entry, when that entry
		// has one.
		if (_allAttack[0] != null && _allAttack[0]._bulletInfo.Length > 0)
		{
			FireBullet(0, EW_ANI_EVENT_TYPE.FIRE_BULLET, _allAttack[0]._bulletInfo[0]);
		}
	}
	
	protected override void AttackEnd(int param)
	{
		base.AttackEnd(param);
		// Loop triggers are re-enabled at the end of each hit so they can fire again.
		if(_trigger.Type == Trigger.TYPE.MECHANISM_LOOP)
		{
			_trigger.IsTriggerEnabled = true;
		}
	}
	
	public void OnSleep()
	{
		ParticleManager.Instance.StopParticle(_ppConsistentPid, 1f);
	}
	
	protected override void HandleDie()
	{
		if(_destoryedSound.Length > 0)
		{
			SoundManager.Instance.PlaySoundEffect(_destoryedSound, thisTransform.position );
		}
		
		base.HandleDie();
		
		if(_lightingEnabledModel)
		{
			_lightingEnabledModel.SetActive(false);
			AniViewer.gameObject.SetActive(true);
			// Clearing the field stops DeactiveNoLightingModel from swapping the models back
			// later.
			_lightingEnabledModel = null;
		}
		
		// Destroying an object of type "chest" notifies the tutorial and marks the box as opened.
		if (_type.Equals("chest"))
		{
			TutorialManager.Instance.OnDestroyChest();
			CombatController.Instance.BoxIsOpen = true;
		}
		
		if(referenceMechanism)
		{
			// Wakes the linked mechanism, which leaves IN_GOD half a second later.
			ActiveRefMechanism();
		}
	}
	
	/// <summary>
	/// Filled in Start with the linked mechanism's OnActiveRefMechanism and cleared in OnDestroy.
	/// </summary>
	public System.Action ActiveRefMechanism;
	
	public void OnActiveRefMechanism()
	{
		StartCoroutine(DoActiveRefMechanism());
	}
	
	public IEnumerator DoActiveRefMechanism()
	{
		// The linked mechanism clears IN_GOD 0.5 s after the wake signal. Sleeping sets the
		// flag again.
		yield return new WaitForSeconds(0.5f);
		ClearActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
	}
	
	public void OnSleepRefMechanism()
	{
		SetActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_GOD);
	}
	
	public Mechanism referenceMechanism;
	
	/// <summary>
	/// Hides MightUnseenObjects, plays the idle clip where allowed, releases all buttons and lets
	/// the AI count idle time. The consistent effect starts on the first frame where it and the
	/// particle manager exist, and only once.
	/// </summary>
	protected override IEnumerator STATE_IDLE( )
	{
		_currentState = EW_STATE_LIST.STATE_IDLE;
		_beHitType = EW_HIT_TYPE.NORMAL;
		foreach(GameObject go in MightUnseenObjects)
				go.renderer.enabled = false;
		int rr = (int)_currentState;
		CurrentAniCodeIdx = 0;
		if (AniViewer)
		{
			// Multiplayer enemies play no idle clip on clients. The server and every other
			// object type do.
			if (VALMELORNetworkManager.UsingVALMELOR)
            {
                if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY 
					&& HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_MULTIPLAYER) 
					&& !VALMELORNetworkManager.Instance.IsServer)
                {
                }
                else
                {
					AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
				}
            }
            else
            {
                if (ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY && HasActionSwitchFlag((int)EW_ACTION_SWITCH_FLAG.IN_MULTIPLAYER) && 
                    !NetworkManager.Instance._isServer)
                {
                }
                else
                {
					AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
				}
            }
		}
		_moveSpeed = Vector3.zero;
		_nextState = EW_STATE_LIST.STATE_THREADHOLD;
		_inState = true;
		
		_runSpeedScale = 0.0f;
		float timeCount = 0;
			
		if (_AI)
		{
			_AI.EnterIdle(ref timeCount);			
			// Releasing every button clears an attack press held over from the attack state.
			ButtonAction(false, ButtonInput.BUTTONID.MAX);
		}
		
		while (_inState)
		{
			if (_AI)
			{
				// The AI sees the time before this frame's delta is added.
				_AI.UpdateIdle(ref timeCount);
				timeCount += Time.deltaTime;
			}
			
			if(_consistentEffect && !_consistentEffectIsPlay && ParticleManager.Instance != null)
			{
				Vector3 pos = thisTransform.position;
				ParticleManager.Instance.InitPlayer(_consistentEffect, -1, ref pos, out _ppConsistentPid);
				ParticleManager.Instance.PlayDirectly(_ppConsistentPid);
				_consistentEffectIsPlay = true;
			}
			
			yield return null;
		}
		// Restores the run speed scale that was zeroed on entry.
		_runSpeedScale = 1.0f;
		ChangeState(_nextState);		
	}
	#endregion
}
