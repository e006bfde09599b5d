/*
 * Marks the object type as player before the base Awake runs.
 */
using UnityEngine;

public class Player : ActionController {
	
	protected override void Awake ()
	{
			ObjectType = EW_OBJECT_TYPE.OBJ_PLAYER;
			base.Awake ();
	}
}
