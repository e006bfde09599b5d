/*
 * Runs the base transform sync over Photon only while NetworkManager's _isRealiableEnabled flag is
 * true; otherwise nothing is written or read.
 */
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class NetworkSyncBase_Reliable : NetworkSyncController
{
	public override void Update()
	{
		if( NetworkManager.Instance._isRealiableEnabled == false )
			return;
	}
	
	protected override void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
	{
		if( NetworkManager.Instance._isRealiableEnabled == false )
			return;
	
		base.OnPhotonSerializeView( stream, info );
	}
}
