/*
 * Spawns a shield object at this transform and animates its scale. Show grows a fresh instance
 * from zero toward _scale; Hide shrinks it and then destroys it. Each call stops any running
 * animation first, so only one animation runs at a time.
 */
using UnityEngine;
using System.Collections;

public class Shield : MonoBehaviour {
	public float _scale;
	public float _scaleSpeed;
	
	private Vector3 _finalScale;
	
	private bool _isEnable;
	
	[HideInInspector]
	public Transform		thisTransform;
	
	public GameObject	shieldPreb;
	private Transform	shieldTransform;
	
	// Use this for initialization
	void Start ()
	{	
		// Show places the shield at thisTransform, which is assigned here.
		thisTransform = transform;
		
		 _finalScale = Vector3.one * _scale;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Show()
	{
		// Ends any hiding still running and removes the shield it was shrinking.
		StopAllCoroutines();
		if (shieldTransform != null)
			GameManager.Instance.DestoryObject(shieldTransform.gameObject);
		
		GameObject go = GameManager.Instance.InstanceObjectLocal(shieldPreb, thisTransform.position, Quaternion.identity);
		shieldTransform = go.transform;
		
		StartCoroutine(HandleOpen());
	}
	
	IEnumerator HandleOpen()
	{
		shieldTransform.localScale = Vector3.zero;
		
		float scale = 0;
		
		Vector3 scaleVec = Vector3.zero;
		
		// Each frame closes a fixed fraction of the remaining gap. With _scale 2, _scaleSpeed 5
		// and 0.02-second frames, the fraction is 0.1, giving 0.2, 0.38, 0.542 and so on. The loop
		// ends within 0.01 of the target, and the line after it snaps to the exact scale.
		while (scale < _scale && _scale - scale > 0.01f)
		{
			scale = Mathf.Lerp(scale, _scale, _scaleSpeed * Time.deltaTime);
			
			scaleVec.Set(scale, scale, scale);
			
			shieldTransform.localScale = scaleVec;
			
			yield return null;
		}
		
		//make sure it is the right scale!
		shieldTransform.localScale = _finalScale;
	}
	
	public void Hide()
	{
		StopAllCoroutines();
		
		StartCoroutine(HandleHide());
	}
	
	IEnumerator HandleHide()
	{
		if (shieldTransform != null)
		{
			shieldTransform.localScale.Scale(_finalScale);
			
			float scale = _scale;
			
			Vector3 scaleVec = Vector3.zero;
			
			// Shrinks by the same per-frame fraction from _scale until the scale is under 0.01,
			// then removes the instance.
			while (scale > 0.01f)
			{
				scale = Mathf.Lerp(scale, 0, _scaleSpeed * Time.deltaTime);
				scaleVec.Set(scale, scale, scale);
				
				shieldTransform.localScale = scaleVec;

				yield return null;
			}
			
			GameManager.Instance.DestoryObject(shieldTransform.gameObject);
		}
	}
}
