/*
 * Enemy controller that, after the base setup, marks itself as an enemy that takes no direct input
 * and finds its attack_offset node. It also sets weapon collision layers, starts an empty weapon
 * list and takes the enemy tag under VALMELOR networking.
 */
using UnityEngine;
using System.Collections;

public class EnemySkeleton : ActionController
{
	#region Class Function ---------------------
	protected override void Awake()
	{
		base.Awake();
		ObjectType = EW_OBJECT_TYPE.OBJ_ENEMY;
		_canAccetInput = false;		
		_nextState = EW_STATE_LIST.STATE_THREADHOLD;
		_currentWeaponSet = 0;
		_attackNodeTransform = Utils.GetNode("attack_offset", thisObject).transform;
		_attackColliLayer = EW_CONST.LAYER_ENEMY_WEAPON;
		_attackNoneLayer = EW_CONST.LAYER_NONE;
		_currentWeapon = new System.Collections.ArrayList();
		
		if (VALMELORNetworkManager.UsingVALMELOR)
		{
			if (gameObject.tag == "Untagged")
			{
				gameObject.tag = "enemy";
			}
		}
	}
	
	public override void OnNetworkInstance()
	{
		base.OnNetworkInstance();
	}
	#endregion
}
