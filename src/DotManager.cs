/*
 * Runs damage-over-time effects in a fixed pool of 200 DOT_STRUCT slots that owners address by
 * index. AddDot claims or refreshes a slot, stores the owner's tick and end callbacks and attaches
 * a particle. Update fires each live slot's tick once per refresh period, and its end callback
 * once its life runs out. IsAssigned keeps a slot reserved until Release or ResetDotArray, while
 * IsDone marks whether it ticks.
 */
using UnityEngine;


public class DOT_STRUCT
{
    public delegate void DotStartFunction(EW_HIT_DOT_TYPE_SET dotType, int idx, bool needPlayEffect);
	public delegate void DotFunction(EW_HIT_DOT_TYPE_SET dotType, float param1);	//需要什么数值,从外部传入
	public delegate void DotEndFunction(EW_HIT_DOT_TYPE_SET dotType, int idx);
	
	public DotFunction _dotFunction;	//每一个timesPerSecond就会被调用一次
	public DotEndFunction _endFunction;
	
	private bool _isDone;
	private float _lifeTime;
	
	private float _valuePerTimes;		//每秒的生命
	private float _valueTotal;			//当前值是这个效果的总值。

	private int _id;
	private bool _isAssigned;
	public int _particleID;
	
	private EW_HIT_DOT_TYPE_SET _dotType;

	
	private DotManager _pManager;

	public int ID
	{
		get
		{
			return _id;
		}
		set
		{
			_id = value;
		}
	}
	
	public int ParticleID
	{
		get
		{
			return _particleID;
		}
		set
		{
			_particleID = value;
		}
	}
	
	public EW_HIT_DOT_TYPE_SET DotType
	{
		get
		{
			return _dotType;
		}
		set
		{
			_dotType = value;
		}
	}
	
	public bool IsDone
	{
		get
		{
			return _isDone;
		}
		// Marking a slot done also clears its particle id and type, while marking it live changes
		// neither, so AddDot sets the type first.
		set
		{
			_isDone = value;
			
			if (_isDone)
			{
				_particleID = -1;
				DotType = EW_HIT_DOT_TYPE_SET.UNVALID;
			}
			
		}
	}
	
	public bool IsAssigned
	{
		get
		{
			return _isAssigned;
		}
		set
		{
			_isAssigned = value;
		}
	}
	
	public float LifeTime
	{
		get
		{
			return _lifeTime;
		}
		set
		{
			_lifeTime = value;
		}
	}
	
	public float ValuePerTimes
	{
		get
		{
			return _valuePerTimes;
		}
		set
		{
			_valuePerTimes = value;
		}
	}
	
	public float ValueTotal
	{
		get
		{
			return _valueTotal;
		}
		set
		{
			_valueTotal = value;
		}
	}

}

public class DotManager : MonoBehaviour
{
		
	private DOT_STRUCT[] _dotArray;
	
	private float _timeCounter;

	private float _dotRefreshTime = 1.0f;
	
	public GameObject _freezeEffect;
	public GameObject _burningEffect;
	public GameObject _bloodEffect;
	public GameObject _poisonEffect;
	
	private GameObject[] _particleEffect = new GameObject[39];
	
	private static DotManager _instance = null;

	public float DotRefreshTime
	{
		get
		{
			return _dotRefreshTime;
		}
	}
	
	public DOT_STRUCT[] DotArray
	{
		get
		{
			return _dotArray;
		}
	}
	
	void Awake ()
	{
		// AddDot looks these prefabs up by the dot type cast to int, so these slots must match
		// those enum values.
		_particleEffect[20] = _freezeEffect;
		_particleEffect[28] = _burningEffect;
		_particleEffect[30] = _bloodEffect;
		_particleEffect[26] = _poisonEffect;
		
		_dotArray = new DOT_STRUCT[200];
		ResetDotArray();
	}

	// Use this for initialization
	void Start ()
	{	
	
	}
	
	public static DotManager Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(DotManager)) as DotManager;	
			}
			
			return _instance;
		}
		
	}
	
	private void OnDestroy()
	{
		for(int i = 0;i<_dotArray.Length;i++)
		{
			if(_dotArray[i] != null)
			{
				_dotArray[i]._dotFunction = null;
				_dotArray[i]._endFunction = null;
				_dotArray[i] = null;
			}
		}
		_instance = null;
	}
	
	/// <summary>
	/// Replaces every slot with a fresh done, unassigned one. Indexes that owners hold then point
	/// at empty slots, and the old callbacks are dropped without being called.
	/// </summary>
	public void ResetDotArray()
	{
		_dotArray = new DOT_STRUCT[200];
		for (int i = 0; i < _dotArray.Length; ++i)
		{
			_dotArray[i] = new DOT_STRUCT();
			_dotArray[i].IsDone = true;
			_dotArray[i].IsAssigned = false;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// At most one tick runs per frame, and the counter keeps the overshoot, so ticks stay on a
		// _dotRefreshTime beat.
		if (_timeCounter < _dotRefreshTime)
		{
			_timeCounter += Time.deltaTime;
		}        
		else
		{
			_timeCounter -= _dotRefreshTime;
			
			for (int i = 0; i < _dotArray.Length; i++)
			{
				if (_dotArray[i].IsDone == false)
				{
					// Update itself never sets IsDone, so a slot keeps ticking until something
					// such as RemoveAt marks it done.
					_dotArray[i].LifeTime -= _dotRefreshTime;
					 
					_dotArray[i]._dotFunction(_dotArray[i].DotType, _dotArray[i].ValuePerTimes);
					if (_dotArray[i].LifeTime <= 0.0f)
					{						
						_dotArray[i]._endFunction(_dotArray[i].DotType, i);
					}
				}
			}
		}
	}
	
	public void AddDot(EW_HIT_DOT_TYPE_SET dotType, float valueTotal, int timeLast, ActionController ac,
		DOT_STRUCT.DotStartFunction doStart,
		DOT_STRUCT.DotFunction dotUpdate, 
		DOT_STRUCT.DotEndFunction dotEnd, int curIdx, out int idx)
	{
		// Cleared when the caller's slot already runs a DOT of the same type. Lifetime and values
		// are then refreshed, but the callbacks and particle are kept.
		bool transFunc = true;
		
		if(curIdx >= 0)
		{
			idx = curIdx;
			if(_dotArray[idx].IsDone == false)
			{
				if(dotType != _dotArray[idx].DotType)
				{
					ForceRemove(idx);
				}
				else
				{
					transFunc = false;
				}
			}
			else
			{
				ForceRemove(idx);
			}
		}
		else
		{
			idx = -1;
			// With no slot index from the caller, take the first slot that is neither live nor
			// reserved. If none is free, idx stays -1 and nothing is added.
			for (int i = 0; i < _dotArray.Length; ++i)
			{
				if (_dotArray[i].IsDone && !_dotArray[i].IsAssigned)
				{
					idx = i;
					break;
				}
			}
		}
		
		// Dot流程2:当前有空循环，可以使用。
		if (idx >= 0)
		{
			_dotArray[idx].IsAssigned = true;
			_dotArray[idx].LifeTime = timeLast;
			
			_dotArray[idx].DotType = dotType;
			
			//选择对象放特效.
			int playerEffectIdx = -1;
			Vector3 pos = ac.thisTransform.position;
			switch (dotType)
			{
			case EW_HIT_DOT_TYPE_SET.POISON:
			case EW_HIT_DOT_TYPE_SET.FIRE:
			case EW_HIT_DOT_TYPE_SET.BLOOD:
			case EW_HIT_DOT_TYPE_SET.FREEZE:
				if (transFunc)
				{
					ParticleManager.Instance.InitPlayer(_particleEffect[(int)dotType], -1f, ref pos, out playerEffectIdx,ac._dotTransform);
				}
				break;
			}
			
			// timeLast counts whole refresh periods: 30 over 3 gives 10 per tick, three ticks in
			// all.
			_dotArray[idx].ValuePerTimes = valueTotal / timeLast;
			_dotArray[idx].ValueTotal = valueTotal;
			if (transFunc)
			{
				_dotArray[idx]._dotFunction = dotUpdate;
				_dotArray[idx]._endFunction = dotEnd;
				_dotArray[idx]._particleID = playerEffectIdx;
				
			}
			
			// doStart runs before the slot is marked live, so for a new DOT it still reads as
			// done.
			if (doStart != null)
			{
				doStart(dotType, idx, transFunc);
			}
			
			_dotArray[idx].IsDone = false;
		}
	}
	
	//移除并且通知结束.
	public void ForceRemove(int idx)
	{
		// Only a live slot's end callback runs; a done slot, or idx -1, is ignored.
		if(idx >= 0 && _dotArray[idx].IsDone == false)
		{
			_dotArray[idx]._endFunction(_dotArray[idx].DotType, idx);
		}
	}
	
	// For an owner that drops its index: ends the slot's DOT as ForceRemove does and gives the slot back to
	// the free-slot search.
	public void Release(int idx)
	{
		ForceRemove(idx);
		if(idx >= 0)
		{
			_dotArray[idx].IsAssigned = false;
		}
	}
	
	//删除前需要保证特效的效果都终止
	public void RemoveAt(int idx)
	{
		if (idx >= 0 && idx < _dotArray.Length)
		{
			// Leaves IsAssigned set, so the slot stays reserved for its owner's next AddDot, and
			// only Release frees it for the search.
			_dotArray[idx].IsDone = true;
			_dotArray[idx]._dotFunction = null;
			_dotArray[idx]._endFunction = null;
			_dotArray[idx].LifeTime = 0.0f;
		}
	}
	
	public void RemoveAllDot()
	{
		for (int i = 0; i < _dotArray.Length; i++)
		{
			ForceRemove(i);
		}
	}
}
