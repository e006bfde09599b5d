/*
 * Exposes the latest scene's top-view texture and bounds statically, switching its own component
 * off at Awake.
 */
using UnityEngine;

public class TopViewInfo : MonoBehaviour {
	public static TopViewInfo Inst = null;	
	public Bounds bound;
	public Texture topView;
		
	void Awake () {
		Inst = this;
		enabled = false;
	}
	
	void OnDestroy () {
		if(Inst == this)
		{
			Inst = null;
		}
	}	
}
