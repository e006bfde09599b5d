/*
 * Keeps a threat table of attackers for one actor and picks the current target from it. SetThreat
 * adds damage to a target's entry, creating the entry if needed, and switches the current target
 * only when another entry clearly leads. RemoveThreatTarget drops an entry and chooses a new
 * target if the current one was removed.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// * Class to handle threat
/// </summary>
public class THREAT
{
	public ActionController Target;
	public int Threat;
	
	public THREAT(int tt, ActionController ac) 
	{
		this.Target = ac;
		this.Threat = tt;
	}
}

public class THREAT_ACTOR
{
	
	private THREAT _currentThreatTarget;

	public List<THREAT> _threatList = new List<THREAT>();
	
	public void SetThreat(float damage, ActionController targ)
	{
		// Damage is truncated, and any result at or below zero still adds 1; for example, 0.7
		// becomes 0 and then 1.
		int threat = (int)damage;
		if(threat<=0) threat = 1;
		
		int index = _threatList.FindIndex(delegate(THREAT tt)
       	{ return tt.Target == targ; });
		if(index >= 0)
		{
			_threatList[index].Threat += threat;
		}
		else
		{
			THREAT newThreat =  new THREAT(threat,targ);			
			index = _threatList.Count;
			_threatList.Add(newThreat);			
		}
		
		if(_threatList.Count == 1)
		{
			_currentThreatTarget = _threatList[0];
		}
		else if(_threatList[index].Threat > _currentThreatTarget.Threat + _currentThreatTarget.Threat * 0.1)
		{
			// A challenger needs more than 110% of the current threat, so against 100 it must
			// reach 111. The current target's own entry can never beat itself.
			_currentThreatTarget = _threatList[index];
		}
	}
	
	public void Clear()
	{
		_threatList.Clear();
		_currentThreatTarget = null;
	}

	public void RemoveThreatTarget(ActionController targ)
	{
		if(_threatList.Count == 0)
		{
			_currentThreatTarget = null;
			return;
		}
		int index = _threatList.FindIndex(delegate(THREAT tt)
       	{ return tt.Target == targ; });		
		if(index >= 0)
		{
			_threatList.RemoveAt(index);
		}
		if(_threatList.Count == 0)
		{
			_currentThreatTarget = null;
		}
		else if(_threatList.Count == 1)
		{
			_currentThreatTarget = _threatList[0];
		}
		else if(targ == _currentThreatTarget.Target)
		{
			// Runs only when the removed entry was the current target and at least two entries
			// remain.
			int ttValue = 0;
			// Finds the entry with the highest threat.
			index = -1;
			// On a tie the earliest entry wins, and if no threat is above zero the first entry is
			// used.
			for(int i = 0; i < _threatList.Count; i++)
			{
				if(_threatList[i].Threat > ttValue)
				{
					ttValue = _threatList[i].Threat;
					index = i;
				}
			}
			if(index >= 0)
			{
				_currentThreatTarget = _threatList[index];
			}
			else
			{
				_currentThreatTarget = _threatList[0];
			}
		}
		
	}

	public Transform CurrentTarget
	{
		get { 
			if(_currentThreatTarget != null)
				return _currentThreatTarget.Target.thisTransform;
			return null; 
		}
	}
	public ActionController CurrentActor {
		get {
			if(_currentThreatTarget != null)
				return _currentThreatTarget.Target;
			return null;
		}
	}
}
