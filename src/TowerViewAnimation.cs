/*
 * Slides this object toward positive, or negative for a negative distance, capped at what is left,
 * and sets featureCamera.Translation so that Translation plus position stays at its Start value.
 */
using UnityEngine;

public class TowerViewAnimation : MonoBehaviour {	
	public Transform negative;
	public Transform positive;
	public FeatureCamera featureCamera;
	
	Vector3 originPosition;
	Vector3 originTranslation;
	Vector3 cameraPosition;
	
	// Use this for initialization
	void Start () {
		originPosition = gameObject.transform.position;
		originTranslation = featureCamera.Translation;
		cameraPosition = featureCamera.Translation + originPosition;
	}

	public void ResetPosition()
	{
		gameObject.transform.position = originPosition;
		featureCamera.Translation = originTranslation;
	}
	
	public void Move (float distance)
	{
		Vector3 posTarget = positive.position;
		Vector3 posCur = gameObject.transform.position;
		if(distance < 0)
		{
			distance = -distance;
			posTarget = negative.position;	
		}	
		Vector3 moveDir = posTarget - posCur;
		distance = Mathf.Min(distance, moveDir.magnitude);
		// Near an endpoint a step under 0.01 is dropped, which also keeps normalized off a zero
		// vector.
		if(distance >= 0.01f)
		{	
			Vector3 posNew = posCur + moveDir.normalized * distance;
			gameObject.transform.position = posNew;
			featureCamera.Translation = cameraPosition - posNew;
		}	
	}
}
