/*
 * Wires three buttons to rotate the PlayerSimple instance by 45 either way and to refresh its
 * equipment. Awake points each button at a method of this class by name, and Start shows the
 * buttons on stage builds according to PlayerSimple.equipmentFormPrefab, hiding them otherwise.
 */
using UnityEngine;

public class EquipCheat : MonoBehaviour 
{
	public UIButton _left = null;
	public UIButton _right = null;
	public UIButton _equip = null;

	private static EquipCheat	_instance	= null;	
	public static EquipCheat Instance
	{
		get 
		{
			if (_instance == null || _instance == false)
			{
				_instance = FindObjectOfType( typeof( EquipCheat ) ) as EquipCheat;
			}
			return _instance;
		}
	}
	
	void Awake()
	{
		// The strings must match the method names below, since the buttons call them by name.
		_left.scriptWithMethodToInvoke = this;
		_left.methodToInvoke = "LeftButtonTapped";
		
		_right.scriptWithMethodToInvoke = this;
		_right.methodToInvoke = "RightButtonTapped";
		
		_equip.scriptWithMethodToInvoke = this;
		_equip.methodToInvoke = "EquipButtonTapped";
	}
	
	void Start () 
	{
		if(AppManager._isStageBuild)
		ActiveCheatUI(PlayerSimple.equipmentFormPrefab);
		else
		ActiveCheatUI(false);
	}
	
	/// <summary>
	/// Showing is refused when no PlayerSimple instance exists; hiding always proceeds.
	/// </summary>
	public void ActiveCheatUI(bool state)
	{
		if (state == true && PlayerSimple.Instance == null) return;
		
		_left.gameObject.SetActive(state);
		_right.gameObject.SetActive(state);
		_equip.gameObject.SetActive(state);
	}
	
	void LeftButtonTapped()
	{
		if(PlayerSimple.Instance != null)
		PlayerSimple.Instance.Rotate( 45.0f );
	}
	
	void RightButtonTapped()
	{
		if(PlayerSimple.Instance != null)
		PlayerSimple.Instance.Rotate( -45.0f );
	}
	
	void EquipButtonTapped()
	{
		if(PlayerSimple.Instance != null)
		PlayerSimple.Instance.UpdateEquips();
	}
}
