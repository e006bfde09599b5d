using UnityEngine;

/// <summary>
/// catch send message from another [GameObject]
/// </summary>
public class MechanismEventListener : MonoBehaviour {
	
	GameObject obj;
	
	// Use this for initialization
	void Awake () {
		obj = this.gameObject;
	}
	
	/// <summary>
	/// Answers a SendMessage call by hiding this object.
	/// </summary>
	void OnObjDesappear()
	{
		obj.SetActive(false);
	}
	
}
