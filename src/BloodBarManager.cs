/*
 * Scene singleton that hands out bar objects by index, and returns null for a missing array or an
 * index outside 0 to Length-1.
 */
using UnityEngine;

public class BloodBarManager : MonoBehaviour
{
	public GameObject[] bars;
	
	private static BloodBarManager _instance;
	
	public static BloodBarManager Instance
	{
		get 
		{
			if (_instance==null || !_instance)
			{
				_instance = FindObjectOfType(typeof(BloodBarManager)) as BloodBarManager;
			}
			return _instance;
		}
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	void OnDestroy()
	{
		_instance = null;	
	}
	
	public GameObject GetBloodBar(int index)
	{
		if (bars == null) return null;
		if (index<0 || index>(bars.Length-1))
		{
			return null;
		}
		return bars[index];
	}	
}
