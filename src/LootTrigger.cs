/*
 * Prepares launch velocities for a loot drop at this object's position and hands them to
 * LootManager.Loot.
 */
using System;
using UnityEngine;

public class LootTrigger  : MonoBehaviour 
{
	public LootFireAnchor[]	_lootFireAnchors;
	
	public MoneyLootPosControl _moneyLootPosControl;
	
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	public void Loot(String id, int lootType, float hitPercent, int rollTime)
	{
		
		Vector3 moneyMoveSpeed = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3[] anchors = null;
		// Needs both a money target and at least one fire anchor. Otherwise money stays still and
		// anchors stay null, so item drops fall back to LootManager's default forces.
		if (_moneyLootPosControl != null && _moneyLootPosControl._endPos != null && _moneyLootPosControl._timeSeconds >= 0.0001f 
		&& _lootFireAnchors != null && _lootFireAnchors.Length > 0)
		{
			// Money speed is displacement over time with height dropped, e.g. 10 units away over 2
			// s gives 5 per second.
			Vector3 speed = _moneyLootPosControl._endPos.position - this.transform.position;
			speed /= _moneyLootPosControl._timeSeconds;
			moneyMoveSpeed = new Vector3(speed.x, 0.0f, speed.z);
			
			anchors = new Vector3[_lootFireAnchors.Length];
			
			for (int index = 0; index < _lootFireAnchors.Length; ++index)
			{
				Vector3 temp = _lootFireAnchors[index]._anchorPos.position - this.transform.position;
				temp.Normalize();
				anchors[index] = temp * _lootFireAnchors[index]._fireSpeed;
			}
		}
		LootManager.Loot(id, lootType, hitPercent, rollTime, this.transform.position, anchors, moneyMoveSpeed);
	}
}
