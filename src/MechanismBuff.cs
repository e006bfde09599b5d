/*
 * Runs one buff pickup point. Start builds cumulative weight ranges from _buffData and seeds a
 * random pool, and OnActiveByIdx arms the point with one buff and shows its effect. Activation
 * comes either from Update's own countdown or from RndBuffMgr calling OnActiveByIdx by name. When
 * a character touches the point, OnHandleTrigger gives that character the buff and calls
 * OnDeactive, which disables the trigger, stops the effect and may ask the manager to start a new
 * countdown.
 */
using UnityEngine;
using System.Collections;

public class MechanismBuff : MonoBehaviour {
		
		public float _reactiveInterval;
		public GameObject _effect;
		public BuffData[] _buffData;
		
		Transform thisTransform;
		bool _isActive = false;		// 当前是否已触发机关
		float _timeInterval = 0;
		Trigger _trigger;
		
		/// <summary>
		/// Particle player id, or -1 when no effect is playing; OnActiveByIdx only spawns an effect
		/// while it is -1.
		/// </summary>
		private int _ppEffectPid = -1;
		
		// random buff
		RndPool<float> _buffRndPool;
		EW_BUFFER_TYPE[] _buffTypeArr;
		float[] _buffWeightRangeArr;
		
		BuffData _currBuffData;
		
		int _id;
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}
		RndBuffMgr _mgr;
		public RndBuffMgr Mgr {
			set	{ _mgr = value; }
		}
		
		public bool IsAutoReactiveEnabled
		{
			get;
			set;
		}
		
		// buff seed
		int buff_seed;
		
		void Start () {
				thisTransform = this.transform;
				// The Trigger must be on the parent object; it stays disabled until a buff has
				// been armed.
				_trigger = thisTransform.parent.GetComponent<Trigger>();
				_trigger.IsTriggerEnabled = false;
		
				// prepared for generating randombuff data
				_buffWeightRangeArr = new float[_buffData.Length];
				_buffTypeArr = new EW_BUFFER_TYPE[_buffData.Length];
				// Running sums of weights: weights 2, 3, 5 give ranges 2, 5, 10, so a roll of 4
				// falls in the second entry.
				for(int i = 0; i < _buffWeightRangeArr.Length; i++)
				{
						if(i == 0)
								_buffWeightRangeArr[i] = _buffData[i].weight;
						else
								_buffWeightRangeArr[i] = _buffWeightRangeArr[i - 1] + _buffData[i].weight;
		
						_buffTypeArr[i] = _buffData[i].type;
				}
		
				// The pool's range ends at the total weight, and the seed comes from the real time
				// since startup and the instance id, so each instance rolls differently.
				_buffRndPool = new RndPool<float>((long)(Time.realtimeSinceStartup) + GetInstanceID(), 100, 0, _buffWeightRangeArr[_buffWeightRangeArr.Length - 1]);
				_buffRndPool.shuffle();
				buff_seed = (int)_buffRndPool.GetRndPoint();
				
				if(!NetworkManager.Instance.IsPVPEnabled)	IsAutoReactiveEnabled = false;
				else IsAutoReactiveEnabled = false;
		}
		
		void OnDestroy()
		{
				_buffWeightRangeArr = null;
				OnDeactive(false);
		}
	
	
		void Update () {
				if(!CombatController.Instance || !CombatController.Instance.IsLevelStart)
						return;
				
				if(!IsAutoReactiveEnabled)	return;
			
				// Counts down while inactive; once the time left is less than one frame's delta,
				// it is zeroed and a buff is armed.
				if(!_isActive)
				{
						if(_timeInterval < Time.deltaTime) {
								_timeInterval = 0;
								OnActive();
						}	
						else _timeInterval -= Time.deltaTime;
				}
		}
		
		void OnActive()
		{
				int rndValue = GetRandomBuffIdx();
				OnActiveByIdx(rndValue);
		}
		
		void OnActiveByIdx(int idx)
		{
				SoundManager.Instance.PlaySoundEffect("pvp_buff_point");
		
				// Enables the trigger 1.5 s later rather than now.
				StartCoroutine( LaterReActiveTrigger() );
				
				_isActive = true;
		
				Vector3 effectPos = thisTransform.position;
		
				if(ParticleManager.Instance && _ppEffectPid == -1)
				{
					ParticleManager.Instance.InitPlayer(_effect, -1, ref effectPos, out _ppEffectPid);
					ParticleManager.Instance.PlayDirectly(_ppEffectPid);
				}
				
				_currBuffData = _buffData[idx];
			
				ConsoleManager.Instance.OutputToConsole("Generate BuffType = " + _currBuffData.type + " , in pos = " + thisTransform.position, EW_OUTPUT_TYPE.AI);
		}
		
		// 重新开通机关，延时的意义是在于，当前buff失效时再开通
		IEnumerator LaterReActiveTrigger()
		{
				yield return new WaitForSeconds(1.5f);
				_trigger.IsTriggerEnabled = true;
		}
		
		void OnHandleTrigger(Collider other)
		{
				// In PVP, touches before the level starts are ignored.
				if(NetworkManager.Instance.IsPVPEnabled && !CombatController.Instance.IsLevelStart)
						return ;
		
				ActionController actionController = other.gameObject.GetComponent<ActionController>();
				BufferEffect.AddBufferTo(actionController, _currBuffData.data, _currBuffData.duration, _currBuffData.type);
				
				ConsoleManager.Instance.OutputToConsole("Player NID = " + ((PlayerWarrior)actionController)._NID + " get buff = " + _currBuffData.type, EW_OUTPUT_TYPE.AI);
				
				// Only the local player's character sees the gain text, which is looked up by the
				// buff type's index.
				if(actionController.IsMine)
				{
						MessageController.Instance.ShowMessage(GameManager.Instance._buffDataBase._buffList[(int)_currBuffData.type]._gainTextIds);
				}
				OnDeactive(IsAutoReactiveEnabled);
		}
		
		public int GetRandomBuffIdx()
		{
				return (GetRandomBuffIdxBySeed(ref buff_seed));
		}
	
		int GetRandomBuffIdxBySeed(ref int seed) 
		{
				// Next also advances the seed. The roll is cast to int before being compared with
				// the cumulative ranges.
				int rnd = (int)_buffRndPool.Next(ref seed);
				for(int i = 0; i < _buffTypeArr.Length; i++)
				{
					if(rnd < _buffWeightRangeArr[i])
						return i;
				}
			
				// Reached only when the roll is not below the last range, that is, when it is at
				// least the total weight.
				return 0;
		}
		
		void OnDeactive(bool isAutoReactiveEnabled)
		{
			_trigger.IsTriggerEnabled = false;
			
			// The manager is reset only on the master client in multiplayer, or in single play;
			// OnDestroy also comes through here.
			if(VALMELORNetworkManager.Instance.IsMultiplayerMode && NetworkManager.IsMasterClient)
					_mgr.Reset();
			else if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay)
					_mgr.Reset();
			
			if(isAutoReactiveEnabled)
			{
				// With auto-reactivation, the point re-arms itself after _reactiveInterval
				// seconds.
				_isActive = false;
				_timeInterval = _reactiveInterval;
			}
			
			if(ParticleManager.Instance)
			{
				ParticleManager.Instance.StopParticle(_ppEffectPid, 0.01f);
				// Cleared so that the next activation spawns a fresh effect.
				_ppEffectPid = -1;
			}
		}
}
