using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps released instances of prefabs and hands them out again before it makes new ones.
/// Released instances are deactivated until they are acquired again. While _disable is set the
/// pool keeps nothing: every acquire instantiates and every release destroys.
/// </summary>
public class GameObjectPool : MonoBehaviour
{
	public static bool _disable = false;

	private static GameObjectPool _instance = null;
	public static GameObjectPool Instance
	{
		get
		{
			return _instance;
		}
	}

	// Released instances of each prefab, ready to be handed out again.
	private Dictionary<GameObject, Stack<GameObject>> _free = new Dictionary<GameObject, Stack<GameObject>>();
	// The prefab of every instance the pool has made and not destroyed.
	private Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public GameObject Acquire(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return AcquireLocal(prefab, position, rotation, true);
	}

	public GameObject Acquire(GameObject prefab, Vector3 position, Quaternion rotation, bool isNeedCache)
	{
		return AcquireLocal(prefab, position, rotation, isNeedCache);
	}

	public GameObject AcquireLocal(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return AcquireLocal(prefab, position, rotation, true);
	}

	/// <summary>
	/// A released instance of prefab placed at position and rotation and activated, or a new
	/// instance when none is waiting. Instances destroyed meanwhile (e.g. by a level load) are
	/// skipped. isNeedCache false marks an instance that is destroyed, not kept, on release.
	/// </summary>
	public GameObject AcquireLocal(GameObject prefab, Vector3 position, Quaternion rotation, bool isNeedCache)
	{
		if (!_disable && isNeedCache)
		{
			Stack<GameObject> free;
			if (_free.TryGetValue(prefab, out free))
			{
				while (free.Count > 0)
				{
					GameObject go = free.Pop();
					if (go == null)
					{
						_prefabOf.Remove(go);
						continue;
					}
					go.transform.position = position;
					go.transform.rotation = rotation;
					go.SetActive(true);
					return go;
				}
			}
		}

		GameObject created = Instantiate(prefab, position, rotation) as GameObject;
		if (!_disable && isNeedCache)
		{
			_prefabOf[created] = prefab;
		}
		return created;
	}

	public void Release(GameObject go)
	{
		Release(go, true);
	}

	/// <summary>
	/// Deactivates go and keeps it for the next acquire of its prefab. Objects the pool did not
	/// make, releases with isNeedCache false and all releases while the pool is disabled destroy
	/// the object instead. Releasing an object already released does nothing.
	/// </summary>
	public void Release(GameObject go, bool isNeedCache)
	{
		GameObject prefab;
		if (_disable || !isNeedCache || !_prefabOf.TryGetValue(go, out prefab))
		{
			_prefabOf.Remove(go);
			Destroy(go);
			return;
		}

		Stack<GameObject> free;
		if (!_free.TryGetValue(prefab, out free))
		{
			free = new Stack<GameObject>();
			_free[prefab] = free;
		}
		if (free.Contains(go))
		{
			return;
		}
		go.SetActive(false);
		free.Push(go);
	}

	/// <summary>
	/// Destroys every released instance; instances still in use stay theirs.
	/// </summary>
	public void ClearCache()
	{
		foreach (Stack<GameObject> free in _free.Values)
		{
			foreach (GameObject go in free)
			{
				_prefabOf.Remove(go);
				if (go != null)
				{
					Destroy(go);
				}
			}
		}
		_free.Clear();
	}
}
