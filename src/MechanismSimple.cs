/*
 * Drives a door. Start shows the lit model if one is assigned. OnDoorActive switches to the normal
 * model and runs the opening sequence: it stops the wave timer, disables the door collider, points
 * the arrow at the door, plays the sound, animation and message, and then hands over to the
 * feature camera. OnDoorClose re-enables the collider and removes the arrow.
 */
using UnityEngine;
using System.Collections;

public class MechanismSimple : MonoBehaviour {
	
	public Animation anim;
	public Animation animDoorVortex;
	
	public float cameraInterval;
	
	public GameObject _lightingEnabledModel = null;
	public GameObject _normalModel = null;
	
	// Use this for initialization
	void Start () {
		// _normalModel must be assigned whenever _lightingEnabledModel is.
		if(_lightingEnabledModel)
		{
			_lightingEnabledModel.SetActive(true);
			_normalModel.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnDoorActive()
	{
		if(_lightingEnabledModel)
		{
			_lightingEnabledModel.SetActive(false);
			_normalModel.SetActive(true);
		}
		StartCoroutine( OnDoorOpen() );
	}
	
	void OnDoorClose()
	{
		ChangeDoorState(false);
	}
	
	IEnumerator OnDoorOpen()
	{
		ChangeDoorState(true);
		
		SoundManager.Instance.PlaySoundEffect("door_open");
		anim.Play("open");
		string message = LanguageTextManager.GetString("IDS_DOOR_OPEN");
        MessageController.Instance.AddMessage(message, MessageController.Instance.SHOW_INTERVAL , true);
		
		float animationDuraction = anim.GetClip("open").length;
		// With a 2 s "open" clip, the feature camera starts 3 s after opening.
		yield return new WaitForSeconds(animationDuraction + 1);
		
		CameraController.Inst().SetFeatureCamera(null, cameraInterval, null, string.Empty);
		yield return new WaitForSeconds(cameraInterval);
	}
	
	/// <summary>
	/// Sets the state of the door.
	/// </summary>
	/// <param name="open">If set to <c>true</c> open.</param>
	void ChangeDoorState(bool open)
	{
		// Both states use the "doorMesh" child of _normalModel.
		GameObject doorControl = _normalModel.transform.FindChild("doorMesh").gameObject;
		
		if(open)
		{
			CombatController.Instance.StopTimer(EW_Timer.WAVE_LIMITED);
			// The HUD timer is set to -1 once the wave timer has been stopped.
			CombatController.Instance._hud.SetTimer(-1);
			
			doorControl.collider.enabled = false;
			CombatController.Instance.SetDoorArrow(doorControl.transform);
		}
		else
		{
			doorControl.collider.enabled = true;
			CombatController.Instance.RemoveDoorArrow();
		}
	}
}
