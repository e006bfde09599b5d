/*
 * Runs the base transform sync over Photon only while NetworkManager's _isRealiableEnabled flag is
 * false, the opposite of the reliable variant.
 */
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class NetworkSyncBase_Unreliable : NetworkSyncController
{
	public override void Update()
	{
		if( NetworkManager.Instance._isRealiableEnabled == true )
			return;
	}
	
	protected override void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
	{
		if( NetworkManager.Instance._isRealiableEnabled == true )
			return;
	
		base.OnPhotonSerializeView( stream, info );
	}
}
