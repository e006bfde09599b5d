/*
 * A flying money effect. Start plays the particle effect at this position with OnOver as its end
 * callback, and Update moves both this object and the particle player by MoveSpeed each frame.
 * When the effect ends, the real loot object is spawned here with the money count and this object
 * is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleLoot   : MonoBehaviour 
{
	public GameObject 		_particleEffect;
	public GameObject 		_lootObject;
	
	private int				_moneyCount;
	public int MoneyCount
	{
		set { _moneyCount	= value; }
		get { return _moneyCount; }
	}
	
	private Vector3			_moveSpeed;
	public Vector3 MoveSpeed
	{
		set { _moveSpeed = value; }
	}
	
	private ParticlePlayer 		_player;
	
	void Start()
	{
		Vector3 position = this.transform.position;
		int particleIndex = 0;
		
		ParticleManager.Instance.InitPlayer(_particleEffect, -1, 
		ref position, out _player, new ParticlePlayer.ParticleOnOver(OnOver), out particleIndex,null);
		
		ParticleManager.Instance.PlayDirectly(particleIndex);
	}
	
	void OnOver()
	{
		
		if (null != _lootObject)
		{
			
			GameObject go = GameManager.Instance.InstanceObject(_lootObject, this.transform.position, Quaternion.identity);
			LootObject ls = go.GetComponent<LootObject>();
			if (null != ls)
			{
				ls.LootObjCount = _moneyCount;
			}
			
			Destroy(this.gameObject);
		}
	}
	
	void Update()
	{
		this.transform.position += Time.deltaTime * _moveSpeed;
		_player.ThisTransform.position += Time.deltaTime * _moveSpeed;
	}
	
	IEnumerator Emit()
	{
	    yield return null;
	}
}
