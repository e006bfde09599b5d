/*
 * Scene singleton that holds the arrow, door and player-indicator objects for other code to use.
 */
using UnityEngine;

public class ArrowManager : MonoBehaviour
{
	public GameObject _arrowUp;
	public GameObject _door;
	public GameObject[] _playerIndicators = new GameObject[2];
	
	private static ArrowManager _instance;
	
	public GameObject ArrowUp
	{
		get { return _arrowUp; }
	}
	
	public GameObject Door
	{
		get { return _door; }
	}
	
	public GameObject[] PlayerIndicators
	{
		get { return _playerIndicators; }
	}
	
	public static ArrowManager Instance
	{
		get 
		{
			// The !_instance check also catches a destroyed Unity object, so a new lookup runs.
			if (_instance==null || !_instance)
			{
				_instance = FindObjectOfType(typeof(ArrowManager)) as ArrowManager;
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
}
