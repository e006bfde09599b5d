using UnityEngine;

/// <summary>
/// State of a connected gamepad: whether pad control is on, the left stick's direction and
/// whether the stick is pressed, and whether the button overlay has been shown at home and in
/// combat. The device's input layer fills these in; without a gamepad the pad stays off.
/// </summary>
public class GamePadManager : MonoBehaviour
{
	private static GamePadManager _instance = null;
	public static GamePadManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public bool GamePadEnabled = false;
	/// <summary>
	/// Stick direction in camera space, zero when the stick is centred.
	/// </summary>
	public Vector3 _position = Vector3.zero;
	public bool stickPressed = false;
	public bool mmShowed = false;
	public bool combatShowed = false;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}
}
