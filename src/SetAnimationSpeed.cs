/*
 * Sets every state of the assigned Animation to one speed, once, in Awake.
 */
using UnityEngine;

public class SetAnimationSpeed : MonoBehaviour {
	
	public Animation _src;
	public float _aniSpeed;
	
	void Awake () {
		if (_src != null)
		{
			foreach (AnimationState anistate in _src)
			{
				anistate.speed = _aniSpeed;
			}
		}
	}
}
