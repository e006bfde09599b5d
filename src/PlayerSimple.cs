/*
 * Drives a player character that builds and attaches its equipment models, moves its body between
 * a shown and a hidden position, and cycles between idle animations. Start captures the original
 * position, initializes, loads equipment from inspector prefabs or from the profile through
 * GameManager, hooks animation events and enters the first state. Equipment loading goes from
 * InitEquips to ForecUpdateAllEquipsAndData, which destroys the old instances before creating and
 * applying the new set. EquitWeaponAndArmorModule parents each model to a skeleton node. Idle
 * states are coroutines, and each one ends by passing _nextState to ChangeState.
 */
using System.Collections;
using UnityEngine;

public class PlayerSimple : ActionController
{
	public static bool equipmentFormPrefab = false;
	
	private bool _isShow = true;
	
	public GameObject _levelUpEffect;
	public GameObject _reviveEffect;
	public GameObject _rageEffect;
	public Camera _menuCamera;
	
	public Transform _player;
	
	public Transform _hidePlayerTrans;
	public Vector3 _dualWeaponScale;
	public Vector3 _heavyWeaponScale;
	
	private Vector3 _playerOriginPos;
	
	public bool IsShow
	{
		get{return _isShow;}
		set{_isShow = value;}
	}
	
	private static PlayerSimple _instance;
	public static PlayerSimple Instance
	{
    	get 
		{
        	// Finds the scene object lazily. Unity's object check also catches a destroyed
        	// instance, and OnDestroy clears the cache.
        	if(_instance == null || !_instance)
        	{
				_instance = FindObjectOfType(typeof(PlayerSimple)) as PlayerSimple;
            }
        	return _instance;
    	}
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		_instance = null;
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		ObjectType			= EW_OBJECT_TYPE.OBJ_PLAYER;
		_canAccetInput 		= true;
		_nextState 			= EW_STATE_LIST.STATE_IDLE;
		_currentWeaponSet		= 0;
		_attackColliLayer		= EW_CONST.LAYER_PLAYER_WEAPON;
		_attackNoneLayer		= EW_CONST.LAYER_NONE;
		
		// Start later clears or sets flag 7 again, depending on _noHurtAction.
		SetActionSwitchFlag(7);
		
		IsPlayerSelf	= true;
	}
	
	public void Show(bool showAll)
	{
		if(showAll)
		{
			IsShow = true;
			// Restores the position captured in Start; before Start runs this is the zero vector.
			_player.position = _playerOriginPos;
		}
		else
		{	
			_player.position = _hidePlayerTrans.position;
			IsShow = false;
		}
	}
	
	protected override void DestoryEquips(GameObject[] equipList)
	{
		if(equipList != null)
		{
			for(int i=0;i<equipList.Length;i++)
			{
				if(equipList[i] != null)
				{
					EquipList e = equipList[i].GetComponent<EquipList>();
					
					if(e != null && e._modelList != null)
					{
						for(int j = 0;j<e._modelList.Length;j++)
						{
							// Models are moved back under the equipment root before it is
							// destroyed, because Destroy removes a GameObject together with its
							// children. Models left on skeleton nodes would otherwise remain.
							if(e._modelList[j]._name.Length > 0 && e._modelList[j]._model != null)
							{
								e._modelList[j]._model.transform.parent			= e.transform;
								e._modelList[j]._model.transform.localPosition	= Vector3.zero;
								e._modelList[j]._model.transform.localRotation	= Quaternion.identity;
								e._modelList[j]._model.transform.localScale		= e.transform.localScale;
							}
						}
					}
					
					IObjectEW	tempEwObj = _equiptInstance[i].GetComponent<IObjectEW>();
					
					// Weapons also leave the active weapon list, and their hit object is switched
					// to _attackNoneLayer.
					if(tempEwObj != null && tempEwObj.ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
					{
						Attacker attacker	= _equip[i] as Attacker;
						_currentWeapon.Remove(attacker);
						attacker._hitObject.layer = _attackNoneLayer;
					}
					
					equipList[i].transform.parent			= null;
					equipList[i].transform.localPosition 	= Vector3.zero;
					
					Destroy(equipList[i]);
					equipList[i]	= null;
				}
			}
		}
	}
	
	protected override void ForecUpdateAllEquipsAndData(GameObject[] equipments)
	{
		// Every stat slot is cleared so nothing from the previous equipment remains. Slot 0 then
		// starts from the profile's level HP, which Start copies into HitPoint.
		for(int i=0;i<_hit_params.Length;i++)
		{
			_hit_params[i]	= 0.0f;
		}
		
		_hit_params[0]	= GameManager.Instance.PlayerProfile.GetCurrentLevelHp();
		
		_hit_params[6]	= 0.0f;
		_hit_params[5]	= 0.0f;
		
		// Slots 5 and 6 hold the two first-set weapons in InitEquips. Having both means dual
		// wielding, which also selects the dual scale and dual idle clips.
		if(equipments[5] != null && equipments[6] != null)
		{
			GameManager.Instance._playerWithDual	= true;
			_useDual				 				= true;
		}
		else
		{
			GameManager.Instance._playerWithDual	= false;
			_useDual								= false;
		}
		
		DestoryEquips(_equiptInstance);
		
		EquipAllIntance(equipments);
		
		EquitWeaponAndArmorData();
	}
	
	protected override void EquitWeaponAndArmorModule()
	{
		bool		_leftHandUse	= false;
		
		// Covers all ten equipment slots. Inactive instances are only parented to the player.
		for(int i=0;i<10;i++)
		{
			if(_equiptInstance[i] != null && _equiptInstance[i].activeInHierarchy)
			{
				Vector3	rootScale = new Vector3(1,1,1);
				
				_equip[i]			= _equiptInstance[i].GetComponent<IObjectEW>();
				
				
				
				if(_equip[i] != null && _equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
				{
					string	nodePath	= string.Empty;
					
					Attacker attacker	= _equip[i] as Attacker;
					
					attacker.Owner		= this;
					
					_currentWeapon.Add(attacker);
					
					attacker._hitObject.layer = _attackNoneLayer;
					
					if(_useDual)
					{
						 rootScale = _dualWeaponScale;
					}
					else
					{
						 rootScale = _heavyWeaponScale;
					}
					
					switch(attacker.WeaponType)
					{
						case EW_WEAPON_TYPE.WEAPON_MAIN:
						{
							// The first main weapon goes to the left-hand node. A second main
							// weapon is relabelled secondary and goes to the right-hand node, so a
							// pair never shares a node.
							if(!_leftHandUse)
							{
								_leftHandUse		= true;
								nodePath			= "node_left_weapon";
							}
							else
							{
								nodePath			= "node_right_weapon";
								attacker.WeaponType	= EW_WEAPON_TYPE.WEAPON_SECONDARY;
							}
							break;
						}
						case EW_WEAPON_TYPE.WEAPON_SECONDARY:
							break;
						case EW_WEAPON_TYPE.HEAD:
							break;
						case EW_WEAPON_TYPE.SHOULDER_LEFT:
							break;
						case EW_WEAPON_TYPE.SHOULDER_RIGHT:
							break;
					}
					
					EquipList		eList = _equiptInstance[i].GetComponent<EquipList>();
					
					if(eList != null && eList._modelList != null)
					{
						for(int j = 0;j<eList._modelList.Length;j++)
						{
							if(eList._modelList[j]._name.Length > 0 && eList._modelList[j]._model != null)
							{
								// Without a weapon node, each model attaches to the skeleton node
								// named by its own _name entry.
								if(nodePath.Length != 0)
								{
									eList._modelList[j]._model.transform.parent			= Utils.GetNode(nodePath,thisObject).transform;
								}
								else
								{
									eList._modelList[j]._model.transform.parent			= Utils.GetNode(eList._modelList[j]._name,thisObject).transform;
								}
								
								eList._modelList[j]._model.transform.localPosition	= Vector3.zero;
								eList._modelList[j]._model.transform.localRotation	= Quaternion.identity;
								
								// In dual mode weapon models take _dualWeaponScale; otherwise they
								// copy their node's local scale.
								if(_useDual)
								{
									eList._modelList[j]._model.transform.localScale		= rootScale;
								}
								else
								{
									eList._modelList[j]._model.transform.localScale		
										= eList._modelList[j]._model.transform.parent.localScale;
								}
								
							}
						}
					}
				}
				else
				{
					EquipList		eList = _equiptInstance[i].GetComponent<EquipList>();
					
					if(eList != null && eList._modelList != null)
					{
						for(int j = 0;j<eList._modelList.Length;j++)
						{
							if(eList._modelList[j]._name.Length > 0 && eList._modelList[j]._model != null)
							{
								eList._modelList[j]._model.transform.parent			= Utils.GetNode(eList._modelList[j]._name,thisObject).transform;
								eList._modelList[j]._model.transform.localPosition	= Vector3.zero;
								eList._modelList[j]._model.transform.localRotation	= Quaternion.identity;
								
								eList._modelList[j]._model.transform.localScale		
									= eList._modelList[j]._model.transform.parent.localScale;
							}
						}
					}
				}
				
				_equiptInstance[i].transform.parent 		= thisTransform;
				_equiptInstance[i].transform.localPosition 	= Vector3.zero;
				
				// Queue 2000 is Unity's geometry render queue.
				SetRenderQueue(_equiptInstance[i].transform, 2000);
			}
			else if(_equiptInstance[i] != null && !_equiptInstance[i].activeInHierarchy)
			{
				_equiptInstance[i].transform.parent			= thisTransform;
			}
		}
		
		// The trail array always matches the weapon count; its entries are null when blade effects
		// are off.
		if(BladeSlide.isEffectOn)
		{
			_weaponTrail = new BladeSlide[_currentWeapon.Count];
			for(int i=0;i<_currentWeapon.Count;i++)
			{
				_weaponTrail[i]	= (_currentWeapon[i] as Attacker)._weaponTrail;
			}
		}
		else
		{
			_weaponTrail = new BladeSlide[_currentWeapon.Count];
			for(int i=0;i<_currentWeapon.Count;i++)
			{
				_weaponTrail[i]	= null;
			}
		}
	}
	
	public void UpdateEquips() 
	{
		InitEquips();
		
		// Flips visibility: a shown player is hidden, and a hidden one is shown.
		if(IsShow)
		{
			Show(false);
		}
		else
		{
			Show(true);
		}
		
		SetNextState(EW_STATE_LIST.STATE_IDLE);
	}
	
	protected override void InitEquips()
	{
		//------------------------------------------------
		// test init equipment from current prefabs
		//	
		// inti templeEquipment[]
		if(equipmentFormPrefab)
		{
			GameObject[] templeEquipint	= new GameObject[10];
			
			templeEquipint[3]			= _arm;
			templeEquipint[0]			= _helm;
			templeEquipint[2]			= _breast;
			templeEquipint[1]			= _shoulder;
			templeEquipint[4]			= _leg;
			templeEquipint[5]			= _weapon11;
			templeEquipint[6]			= _weapon12;
			templeEquipint[7]			= _weapon21;
			templeEquipint[8]			= _weapon22;
			templeEquipint[9]			= _weaponSp;
	
			GameObject[] tempEquipDest	= new GameObject[10];
			
			for(int i=0;i<templeEquipint.Length;i++)
			{
				if(templeEquipint[i] != null)
				{
					GameObject	tempObj = Instantiate(templeEquipint[i]) as GameObject;
					
					AttackerSet	attackSet = tempObj.GetComponent<AttackerSet>();

					if(attackSet != null && attackSet._attackerSet != null)
					{
						// An attacker set expands into consecutive slots starting at i, and a set
						// found at slot 6 is stepped back to 5. For example, a two-attacker set at
						// slot 5 fills slots 5 and 6 and leaves i at 7, so the loop resumes at 8.
						if(i == 6)
						{
							i--;
						}
						
						for(int j =0;j<attackSet._attackerSet.Length;j++)
						{
							tempEquipDest[i] = Instantiate(attackSet._attackerSet[j]) as GameObject;
							tempEquipDest[i].transform.parent	= null;
							
							attackSet._attackerSet[j]	= null;
							
							Attacker attackTemp			= tempEquipDest[i].GetComponent<Attacker>();
							attackTemp._isSingle		= true;
							
							i++;
						}
						Destroy(tempObj);
					}
					else
					{
						tempEquipDest[i]	= tempObj;
					}
				}
			}
			
			ForecUpdateAllEquipsAndData(tempEquipDest);
		}
		else if(GameManager.Instance != null)
		{
		//----------------------------------------------
		// get equipments form the serves's data
		//
			GameObject[]	equipments	= new GameObject[10];
			
			GameManager.Instance.PlayerProfile.GetEquipmentInstance(equipments);
			
			ForecUpdateAllEquipsAndData(equipments);
		}
		
		// Material registration runs even when neither equipment source was used.
		MaterialManager material = MaterialManager.Instance;
		
		material.UnregisterMaterial(thisObject);
		
		MaterialAnimUtil.RegisterActor(material, this);
		
		MaterialAnimUtil.EnableActor(material, thisObject, null, null, false);
		
		for(int i = 0;i<_equiptInstance.Length;i++)
		{	
			if(_equiptInstance[i] != null)
			{
				Attacker	attacker = _equiptInstance[i].GetComponent<Attacker>();
				
				if(attacker != null)
				{
					// Only hand weapons get a craft-level material; armour pieces are skipped.
					if((attacker.WeaponType == EW_WEAPON_TYPE.WEAPON_MAIN) ||
						(attacker.WeaponType == EW_WEAPON_TYPE.WEAPON_SECONDARY))
					{
						MaterialAnimUtil.SetWeaponLevel(material, attacker.WeaponCraftLvl,attacker);
					}
				}
			}
		}
	}
	
	protected override void Start()
	{
		// Captured before equipment loading so that Show(true) can return the body here.
		_playerOriginPos = new Vector3(_player.position.x,_player.position.y,_player.position.z);
		
		Initialize();
		
		InitEquips();
		
		// Routes AniViewer's animation events to this object's particle, attack and bullet
		// handlers.
		AniViewer.ConnectFuntion(ref AniViewer.PlayParticleEffect, 		new AnimationViewer.EventHandle(PlayParticleEffect));
		AniViewer.ConnectFuntion(ref AniViewer.AttackIsStart, 			new AnimationViewer.EventHandle(AttackStart));
		AniViewer.ConnectFuntion(ref AniViewer.AttackIsEnd, 			new AnimationViewer.EventHandle(AttackEnd));
		AniViewer.ConnectFuntion(ref AniViewer.FireBullet,				new AnimationViewer.EventHandle3(FireBullet));
		
		HitPoint		= _hit_params[0];

		// Power is reset to 100 both here and in ResetData.
		_hit_params[18]	= 100;
		
		PowerPoint		= _hit_params[18];
		
		// used to init something not very important, call only once.
		if(!_noHurtAction)
		{
			ClearActionSwitchFlag(7);
		}
		else
		{
			SetActionSwitchFlag(7);
		}

		ChangeState((int)_nextState);
	}
	
	System.Collections.IEnumerator SetDefaultMaterial()
	{
		// Counts about three seconds of frame time before restoring the default shader.
		float	timer	= 3f;
		
		while(timer>0)
		{
			timer		-= Time.deltaTime;
			
			yield return null;
		}
		
		MaterialManager.Instance.SetMaterial(thisObject,EWShaderType.EWShaderType_Default);
	}
	
	
	public override void ResetData()
	{
		// There is nothing to restore while the stats array is null.
		if(_hit_params == null)
		{
			return;
		}
		
		HitPoint		= _hit_params[0];

		_hit_params[18]	= 100;
		
		PowerPoint		= _hit_params[18];
		
		thisObject.layer		= EW_CONST.LAYER_PLAYER;
		
		_lockStateChange	= false;
	}
	
	// Update is called once per frame
	protected override void Update () 
	{
	}

	// state function:idle
	protected override IEnumerator STATE_IDLE( )
	{
		_currentState		= EW_STATE_LIST.STATE_IDLE;
		_beHitType			= EW_HIT_TYPE.NORMAL;
		
		int		rr	= (int)_currentState;
		
		if(_useDual)
		{
			CurrentAniCodeIdx	= 1;
		}
		else
		{
			CurrentAniCodeIdx	= 0;
		}
		
		if((bool)AniViewer)	AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
		
		_moveSpeed			= Vector3.zero;
		// _nextState stays STATE_THREADHOLD until the timer below picks an idle variant.
		_nextState			= EW_STATE_LIST.STATE_THREADHOLD;
		
		_inState			= true;
		
		// Random.Range with integers excludes its upper bound, so the factor is always 1 and the
		// idle lasts one clip length.
		float	timeCount	= AniViewer.GetCurrentAniLength() * Random.Range(1,2);

		while(_inState)
		{
			timeCount	-= Time.deltaTime;

			// Once the timer is negative, the variant is requested again on every frame the loop
			// still runs.
			if(timeCount<0)
			{
				if(_useDual)
				{
					SetNextState(EW_STATE_LIST.STATE_IDLE_DUAL1);
				}
				else
				{
					SetNextState(EW_STATE_LIST.STATE_IDLE_1);
				}
			}
						
			yield return null;
		}
		
		ChangeState(_nextState);
	}
	
	// state function:idle
	protected IEnumerator STATE_IDLE_1( )
	{
		_currentState		= EW_STATE_LIST.STATE_IDLE_1;
		_beHitType			= EW_HIT_TYPE.NORMAL;
		
		int		rr	= (int)_currentState;
		
			// Picks any clip listed for this state at random.
			CurrentAniCodeIdx	= Random.Range(0,_stateCode[rr].code.Length);
		
		if((bool)AniViewer)	AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
		
		_moveSpeed			= Vector3.zero;
		_nextState			= EW_STATE_LIST.STATE_IDLE;
		
		_inState			= true;

		while(_inState)
		{
			// Requests a return to the plain idle once every clip has finished.
			if(AniViewer.AllOver())
			{
				SetNextState(EW_STATE_LIST.STATE_IDLE);
			}
			
			yield return null;
		}
		
		ChangeState(_nextState);
	}
	
	// state function:idle
	protected IEnumerator STATE_IDLE_DUAL1( )
	{
		_currentState		= EW_STATE_LIST.STATE_IDLE_DUAL1;
		_beHitType			= EW_HIT_TYPE.NORMAL;
		
		int		rr	= (int)_currentState;
		
		CurrentAniCodeIdx	= Random.Range(0,_stateCode[rr].code.Length);
		if((bool)AniViewer)	AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);
		
		_moveSpeed			= Vector3.zero;
		_nextState			= EW_STATE_LIST.STATE_IDLE;
		
		_inState			= true;

		while(_inState)
		{
			if(AniViewer.AllOver())
			{
				SetNextState(EW_STATE_LIST.STATE_IDLE);
			}
			
			yield return null;
		}
		
		ChangeState(_nextState);
	}
	
	
	// state function managr
	protected override void ChangeState(EW_STATE_LIST Function)
	{
		switch (Function)
		{
		case EW_STATE_LIST.STATE_IDLE:
			StartCoroutine(STATE_IDLE());
			break;
		case EW_STATE_LIST.STATE_IDLE_DUAL1:	
			StartCoroutine(STATE_IDLE_DUAL1());
			break;
		case EW_STATE_LIST.STATE_IDLE_1:
			StartCoroutine(STATE_IDLE_1());
			break;

		// Unhandled states are logged and fall back to the plain idle.
		default:
			Debug.LogError("miss state function");
			StartCoroutine(STATE_IDLE());
			break;
		}
	}
	
	public void Rotate(float angle)
	{
		// Rotates about the local Y axis by angle degrees.
		transform.Rotate(new Vector3(0, angle, 0));
	}
}
