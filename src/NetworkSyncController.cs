/*
 * Streams an object's position and rotation through Photon's or Unity's network serialization
 * callbacks, using separate send and receive pairs. When writing, the send pair is first filled
 * from the observed ActionController's transform. When reading, incoming values land in the
 * receive pair. Start resets both pairs to zero and identity, which Update treats as nothing
 * received yet.
 */
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class NetworkSyncController : MonoBehaviour
{
	protected const int _smooth = 5;
	
	protected bool _isSyncUpdateLerpEnabled;
	
	public bool IsSyncUpdateLerpEnabled
	{
		set{ _isSyncUpdateLerpEnabled = value; }
	}
	
	protected struct SyncData
		{
			public Vector3 		pos;
			public Quaternion 	rotation;
		};

	protected SyncData			_syncDataSend;
	protected SyncData			_syncDataRecv;
	
	protected Transform			_transform;
	
	public NetworkComponentController networkController;
	
	protected IObjectEW _obj
	{
		get{ return networkController.Observer; }
	}
	
	protected ActionController _controller
    {
        // The cast throws InvalidCastException if Observer is not an ActionController, so every
        // serialize path below depends on it being one.
        get{ return (ActionController)networkController.Observer; }
    }
	
	public virtual void Awake()
	{		
		_transform = transform;
		
		_syncDataSend = new SyncData();
		_syncDataRecv = new SyncData();
	}

	public virtual void Start()
	{
		_isSyncUpdateLerpEnabled = true;
		
		_syncDataSend.pos = Vector3.zero;
		_syncDataSend.rotation = Quaternion.identity;
		
		_syncDataRecv.pos = Vector3.zero;
		_syncDataRecv.rotation = Quaternion.identity;
	}
	
	public void bind()
	{	
	}
	
	public virtual void Update()
	{
		if( _syncDataRecv.pos == Vector3.zero	||
		    _syncDataRecv.rotation == Quaternion.identity )
			return;
	}

	 protected virtual void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info ) {
		if( stream.isWriting ) {
			_syncDataSend.pos = _controller.thisTransform.position;
			_syncDataSend.rotation = _controller.thisTransform.rotation;
			//輸送資料可以明確劃分為透過rpc送或透過sync送

			if( _controller.IsNeedSyncTransfrom() ) {
				stream.Serialize(ref _syncDataSend.pos);
				stream.Serialize(ref _syncDataSend.rotation);
			}
		} else {
			//我們是client端接收
			if( _controller.IsNeedSyncTransfrom() ) {
				stream.Serialize(ref _syncDataRecv.pos);
				stream.Serialize(ref _syncDataRecv.rotation);
			}
		}
	}
	
	// SendMessagesTo Set.
	protected virtual void OnSerializeNetworkView( BitStream stream, NetworkMessageInfo info )
	{
		
		
		if( stream.isWriting == true )
		{
			// update the send param and write it
			// send the current transform info 
			_syncDataSend.pos = _controller.thisTransform.position;
			_syncDataSend.rotation = _controller.thisTransform.rotation;
			
			stream.Serialize( ref _syncDataSend.pos );
			stream.Serialize( ref _syncDataSend.rotation );
		}else{
			
			stream.Serialize( ref _syncDataRecv.pos );
			stream.Serialize( ref _syncDataRecv.rotation );
			
			// Each received update turns lerping back on, even if the IsSyncUpdateLerpEnabled
			// setter switched it off.
			_isSyncUpdateLerpEnabled = true;
		}
		
		return;	
	}
}
