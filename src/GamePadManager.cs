using UnityEngine;

/// <summary>
/// State of a connected gamepad: whether pad control is on, the left stick's direction and
/// whether the stick is pressed, and whether the button overlay has been shown at home and in
/// combat. Each frame the pad is read from Input: it is on while the engine reports a connected
/// pad, and its pressed buttons go to the current screen at home and to the mapped combat
/// buttons in a fight.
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
	public GamePadInputMappings _inputMappings;

	void Awake()
	{
		_instance = this;
	}

	void Update()
	{
		GamePadEnabled = System.Array.Exists(Input.GetJoystickNames(), name => name != string.Empty);
		Vector3 stick = Vector3.zero;
		if (GamePadEnabled) {
			stick = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
		}
		HandControl screen = IGMPadCtrlManager.Instance.CurPadCtrl;
		bool home = GameManager.Instance.CurrentState == GameManager.State.HOME;
		// At home a fresh push of the stick steps the highlight once, along the axis pushed
		// furthest (a tie goes to vertical).
		if (home && screen != null && !stickPressed && stick != Vector3.zero) {
			if (Mathf.Abs(stick.x) > Mathf.Abs(stick.z)) {
				IGMPadCtrlManager.Instance.moveLeft = stick.x < 0f;
				IGMPadCtrlManager.Instance.moveRight = stick.x > 0f;
			} else {
				IGMPadCtrlManager.Instance.moveDown = stick.z < 0f;
				IGMPadCtrlManager.Instance.moveUp = stick.z > 0f;
			}
		}
		_position = stick;
		stickPressed = stick != Vector3.zero;
		if (home && screen != null) {
			for (GCBTNINPUT btn = GCBTNINPUT.A; btn <= GCBTNINPUT.PAUSE; btn++) {
				if (Input.GetKeyDown(Key(btn))) {
					screen.ClickBtn(btn);
				}
			}
		}
		if (GameManager.Instance.CurrentState == GameManager.State.COMBAT && CombatController.Instance != null) {
			foreach (GamePadMapping mapping in _inputMappings.mappings) {
				if (Input.GetKeyDown(Key(mapping.input))) {
					CombatController.Instance._buttonInput.ButtonAction(true, mapping.button);
				}
				if (Input.GetKeyUp(Key(mapping.input))) {
					CombatController.Instance._buttonInput.ButtonAction(false, mapping.button);
				}
			}
		}
	}

	/// <summary>
	/// The pad's buttons A to PAUSE are joystick buttons 0 to 6.
	/// </summary>
	static KeyCode Key(GCBTNINPUT btn)
	{
		return KeyCode.JoystickButton0 + (int)btn - 1;
	}

	void OnDestroy()
	{
		_instance = null;
	}
}
