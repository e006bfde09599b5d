/*
 * Plays named particle effects through a fixed pool of 100 ParticlePlayer slots. ParticleList
 * entries, set in the inspector, pair a name with a prefab, an anchor and follow flags.
 * ParticleListArray finds entries by name, plays them through the ParticleManager singleton and
 * keeps the returned slot index in Pid for later stop or status checks. ParticleManager fills the
 * slot at _currentPoint with a pooled object, initializes it with its own index, and then rescans
 * for a free slot. Stopping only marks a player done; a slot becomes free again only when RemoveAt
 * clears it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ParticleList
{
	public string _name;
	public GameObject _particle;
	public bool _followPlayer;
	public bool _followPlayerAll;
	/// <summary>
	/// Slot index in ParticleManager, or -1 when nothing tracked is playing.
	/// </summary>
	private int _pid = -1;  
	
	[Anchor("Prefab/Anchors")]
	public Transform _pos;

	public int Pid {
		get { return _pid; }
		set { _pid = value; }
	}
}

public class ParticleListArray : MonoBehaviour
{
	public ParticleList[] _particleList;
	
	/// <summary>
	/// Only the first entry whose name matches is used. Pid is reset to -1 first, so if the anchor
	/// is missing, or the effect is played without a slot index, the entry reports nothing playing.
	/// </summary>
	public void PlayParticle(string name)
	{
		for (int i = 0; i < _particleList.Length; i++)
		{
			if (_particleList[i]._name.Equals(name))
			{
                int pid = -1;
				_particleList[i].Pid = -1;
				
				if (_particleList[i]._pos == null)
				{
					return;
				}
				Vector3 position = _particleList[i]._pos.position;
				if (_particleList[i]._followPlayerAll)
				{
					// Follow-all entries also turn on FollowTransform for their slot once the
					// effect has started.
					ParticleManager.Instance.PlayDirectly(_particleList[i]._particle, -1, ref position, out pid, _particleList[i]._pos);
					ParticleManager.Instance.SetFollowTransform(pid, true);
				} 
				else if (_particleList[i]._followPlayer)
				{
					ParticleManager.Instance.PlayDirectly(_particleList[i]._particle, -1, ref position, out pid, _particleList[i]._pos);
				}
				else
				{
					// Non-following entries get no slot index back, so their Pid stays -1 and
					// StopParticle and IsParticlePlaying cannot reach them.
					ParticleManager.Instance.PlayDirectly(_particleList[i]._particle, -1, ref position);
				}
                _particleList[i].Pid = pid;
				break;
			}
		}
	}
	
	
	public bool IsParticlePlaying(string name)
	{
		for (int i = 0; i < _particleList.Length; i++)
		{
			if (_particleList[i]._name.Equals(name))
			{
				return ParticleManager.Instance.IsElemPlaying(_particleList[i].Pid);
			}
		}
		return false;
	}
	
	public void StopParticle(string name)
	{
		for (int i = 0; i < _particleList.Length; i++)
		{
			if (_particleList[i]._name.Equals(name))
			{
				// With a Pid of -1 the manager's range check ignores the call.
				ParticleManager.Instance.StopParticle(_particleList[i].Pid, 0);
				_particleList[i].Pid = -1;
				break;
			}
		}
	}
}

public class ParticleManager : MonoBehaviour
{
	/// <summary>
	/// Fixed size of the player array. Every index check and slot scan uses this value.
	/// </summary>
	private const int ParticleMax = 100;

	// Singleton instance for this class
	private static ParticleManager _instance = null;
	public static ParticleManager Instance 
	{
		get {
			return _instance; 
		}
	}
	
	ParticlePlayer[] _playerArray;

	/// <summary>
	/// When true, InitPlayer and PlayDirectly do nothing. Setting it through DisableAll also marks
	/// every running player done.
	/// </summary>
	public bool _disableAll = false;
	
	public bool DisableAll
	{
		get { return _disableAll; }
		set {
			_disableAll = value;
			if (_playerArray != null && _playerArray.Length > 0)
			{
				for (int i = 0; i < ParticleMax; i++)
				{
					if (_playerArray[i] != null && false == _playerArray[i].IsDone)
					{
						_playerArray[i].IsDone = true;
					}
				}
			}
		}
	}
	
	
	private void OnDestroy()
	{
		RemoveAllElem();
		_instance = null;
	}
	void Awake()
	{
		_instance = this;
		// The slot array is created here, so the Init and Play calls below need this component to
		// have been awake first.
		_playerArray = new ParticlePlayer[ParticleMax];
	}
	
	private int _currentPoint = 0;
	
	/// <summary>
	/// A player is created only when the manager is enabled and a free slot is known; otherwise pid
	/// stays -1 and pp stays null. The player is given its own index so that RemoveAt can free this
	/// slot later.
	/// </summary>
	public void InitPlayer(GameObject source, float lifeTime, ref Vector3 pos, out ParticlePlayer pp, ParticlePlayer.ParticleOnOver pov, out int pid, Transform anchor)
	{
		pid = -1; 
		pp = null;
		if ( !_disableAll && _currentPoint >= 0 )
		{
			GameObject newPlayer = GameObjectPool.Instance.AcquireLocal(source, pos, Quaternion.identity);
			
			_playerArray[_currentPoint] = newPlayer.GetComponent<ParticlePlayer>();
			_playerArray[_currentPoint].IsDone = false;	
			_playerArray[_currentPoint].Init( lifeTime, this, _currentPoint, pov, anchor);
			pp = _playerArray[_currentPoint];
			pid = _currentPoint;

			_currentPoint = -1;
			// The scan keeps the last empty index it finds, so the next slot is the highest free
			// one. For example, with slots 0 to 2 taken it becomes 99, and with every slot taken
			// it becomes -1, which blocks new effects until RemoveAt frees one.
			for (int i = 0; i < ParticleMax; i++)
			{
				if (_playerArray[i] == null)
				{
					_currentPoint = i;
				}
			}
		}
	}
	
	public void InitPlayer(GameObject source, float lifeTime, ref Vector3 pos, out ParticlePlayer pp, ParticlePlayer.ParticleOnOver pov, out int pid, Transform anchor, int layer)
	{
		pid = -1; 
		pp = null;
		if ( !_disableAll && _currentPoint >= 0 )
		{
			GameObject newPlayer = GameObjectPool.Instance.AcquireLocal(source, pos, Quaternion.identity);
			// Moves the pooled object and all its children onto the requested layer before the
			// player is set up.
			Utils.ChangeLayerAll(newPlayer, layer);
			
			_playerArray[_currentPoint] = newPlayer.GetComponent<ParticlePlayer>();
			_playerArray[_currentPoint].IsDone = false;	
			_playerArray[_currentPoint].Init(lifeTime, this, _currentPoint, pov, anchor);
			pp = _playerArray[_currentPoint];
			pid = _currentPoint;

			_currentPoint = -1;
			for (int i = 0; i < ParticleMax; i++)
			{
				if (_playerArray[i] == null)
				{
					_currentPoint = i;
				}
			}
		}
	}
	
	public void InitPlayer(GameObject source, float lifeTime, ref Vector3 pos, out ParticlePlayer pp, ParticlePlayer.ParticleOnOver pov, out int pid, Transform anchor, ref GameObject go)
	{
		pid = -1; 
		pp = null;
		if ( !_disableAll && _currentPoint >= 0 )
		{
			GameObject newPlayer = GameObjectPool.Instance.AcquireLocal(source, pos, Quaternion.identity);
			// Also returns the pooled GameObject itself to the caller.
			go = newPlayer;
			
			_playerArray[_currentPoint] = newPlayer.GetComponent<ParticlePlayer>();
			_playerArray[_currentPoint].IsDone = false;	
			_playerArray[_currentPoint].Init( lifeTime,  this, _currentPoint, pov, anchor);
			pp = _playerArray[_currentPoint];
			pid = _currentPoint;

			_currentPoint = -1;
			for (int i = 0; i < ParticleMax; i++)
			{
				if (_playerArray[i] == null)
				{
					_currentPoint = i;
				}
			}
		}
	}

	public void InitPlayer(GameObject source, float lifeTime, ref Vector3 pos, out int pid, int layer)
	{
		ParticlePlayer pp;
		InitPlayer(source, lifeTime, ref pos, out pp, null, out pid, null, layer);
	}
	public void InitPlayer(GameObject source, float lifeTime, ref Vector3 pos, out int pid, ref GameObject go)
	{
		ParticlePlayer pp;
		InitPlayer(source, lifeTime, ref pos, out pp, null, out pid, null, ref go);
	}
	
	public void InitPlayer(GameObject source, float lifeTime, ref Vector3 pos, out ParticlePlayer pp)
	{
		int pid = 0;
		InitPlayer(source, lifeTime, ref pos, out pp, null, out pid, null);
	}
	
	public void InitPlayer(GameObject source, float lifeTime, ref Vector3 pos, out int pid)
	{
		ParticlePlayer pp;
		InitPlayer(source, lifeTime, ref pos, out pp, null, out pid, null);
	}
	
	public void InitPlayer(GameObject source, float lifeTime, ref Vector3 pos, out int pid, Transform anchor)
	{
		ParticlePlayer pp;
		InitPlayer(source, lifeTime, ref pos, out pp, null, out pid, anchor);
	}

	public void PlayDirectly(GameObject source, float lifeTime, ref Vector3 pos, ParticlePlayer.ParticleOnOver pov)
	{
		int pid = 0;
		ParticlePlayer pp;
		InitPlayer(source, lifeTime, ref pos, out pp, pov, out pid, null);
		PlayDirectly(pid);
	}
	
	public void PlayDirectly(GameObject source, float lifeTime, ref Vector3 pos)
	{
		int pid = 0;
		InitPlayer(source, lifeTime, ref pos, out pid);
		PlayDirectly(pid);
	}
	
	public void PlayDirectly(GameObject source, float lifeTime, ref Vector3 pos, Transform anchor)
	{
		int pid = 0;
		InitPlayer(source, lifeTime, ref pos, out pid, anchor);
		PlayDirectly(pid);
	}
	
	public void PlayDirectly(GameObject source, float lifeTime, ref Vector3 pos, out int pid, Transform anchor)
	{
		InitPlayer(source, lifeTime, ref pos, out pid, anchor);
		PlayDirectly(pid);
	}
	
	/// <summary>
	/// A pid of -1 from a failed InitPlayer, or an emptied slot, is ignored.
	/// </summary>
	public void PlayDirectly(int pid)
	{
		if (!_disableAll)
		{
			if (pid >= 0 && _playerArray[pid] != null)
			{
				_playerArray[pid].Play();
			}
		}
	}
	
	public void RemoveAllElem()
	{
		if (_playerArray != null && _playerArray.Length > 0)
		{
			for (int i = 0; i < _playerArray.Length; i++)
			{
				if (_playerArray[i] != null)
				{
					_playerArray[i].ForceRemove();
				}
			}
		}
		// The array is dropped rather than cleared, so InitPlayer, RemoveElem and RemoveAt must
		// not be called on this instance afterwards.
		_playerArray = null;
	}

	/// <summary>
	/// Sets the delay on the player and then marks it done. The slot stays occupied until RemoveAt
	/// clears it.
	/// </summary>
	public void StopParticle(int idx, float timeDead = 0f)
	{
		if (idx >= 0 && idx < ParticleMax)
		{
			if (_playerArray[idx] != null && !_playerArray[idx].IsDone)
			{
				_playerArray[idx].DeadTime = timeDead;
				RemoveElem(idx);
			}
		}
	}
	
	public void SetScale(int idx, Vector3 scaleV)
	{
		if (idx >= 0 && idx < ParticleMax)
		{
			if (_playerArray[idx] != null && false == _playerArray[idx].IsDone)
			{
				_playerArray[idx].ThisTransform.localScale = scaleV;
			}
		}
	}
	
	public void SetFollowTransform(int idx, bool ft)
	{
		if (idx >= 0 && idx < ParticleMax)
		{
			if (false == _playerArray[idx].IsDone)
			{
				_playerArray[idx].FollowTransform = ft;
			}
		}
	}
	
	public bool IsElemPlaying(int idx)
	{
		if (idx >= 0 && idx < ParticleMax && _playerArray[idx])
		{
			return !_playerArray[idx].IsDone;
		}
		
		return false;
	}

	public void RemoveElem(int idx)
	{
		if (idx >= 0 && idx < ParticleMax)
		{
			if (false == _playerArray[idx].IsDone)
			{
				_playerArray[idx].IsDone = true;
			}
		}
	}
	
	/// <summary>
	/// Frees the slot and makes it the next one used, even if the rescan had picked a higher index.
	/// </summary>
	public void RemoveAt(int idx)
	{
		if (idx >= 0 && idx < ParticleMax)
		{
			_playerArray[idx] = null;
			_currentPoint = idx;
		}
	}
}
