/*
 * Connects a networked game object to one of two sync backends, Photon or Unity networking,
 * depending on NetworkManager.Instance.IsPhotonEnabled. Start deactivates the sync object of the
 * backend that is not in use. Each Bind method attaches this controller under the observer object
 * and links the two. It then restarts every child NetworkSyncController through Reset and finally
 * calls the observer's OnNetworkInstance.
 */
using UnityEngine;

[AddComponentMenu("Network Sync/Component Controller")]
public class NetworkComponentController : MonoBehaviour
{
	protected Transform _transform;
	
	public GameObject _photonSyncCom;
	public GameObject _networkSyncCom;
	
	public PhotonView _thisPhotonViewRPC;
	public PhotonView _thisPhotonViewReliable;
	public PhotonView _thisPhotonViewUnreliable;
	
	public NetworkView _thisNetworkViewRPC;
	public NetworkView _thisNetworkViewReliable;
	public NetworkView _thisNetworkViewUnreliable;

	NetworkSyncController[] syncControllers;
	
	static int instanceCount = 0;
	
	public string ownerID;
	public string guid;
	/// <summary>
	/// Depends on syncControllers filled in Awake and calls each controller's Start again to
	/// reinitialise it.
	/// </summary>
	public void Reset()
	{
		foreach(NetworkSyncController sc in syncControllers)
		{
			sc.Start();
		}
	}
	
	public string strViewID
	{
		get{
		  // Reads the RPC view of whichever backend is active.
		  if(NetworkManager.Instance.IsPhotonEnabled)
		  {
			  return _thisPhotonViewRPC.viewID.ToString();
		  }
		  else
		  {
			  return _thisNetworkViewRPC.viewID.ToString();
		  }
		}
	}
	
	private IObjectEW _observer;
	
	public IObjectEW Observer
	{
		get
		{
			return _observer;
		}
	}
	
	void Awake()
	{
		_transform = transform;
		
		// Awake runs before Start, so this list is gathered before Start deactivates either sync
		// object; objects that are already inactive are skipped.
		syncControllers = gameObject.GetComponentsInChildren<NetworkSyncController>();
	}
	
	void Start()
	{
		if(NetworkManager.Instance.IsPhotonEnabled)
		{
			_networkSyncCom.SetActive(false);
		}
		else
		{
			_photonSyncCom.SetActive(false);
		}	
	}
	
	public bool lerpEnabled = false;
	
	public void SetSyncUpdateLerpEnabled(bool isEnabled)
	{
		foreach(NetworkSyncController sc in syncControllers)
		{
			sc.IsSyncUpdateLerpEnabled = isEnabled;
		}
		
		lerpEnabled = isEnabled;
	}

	public void BindNetworkViewByPhoton(IObjectEW obj, int reliable_ID, int UnReliable_ID, int RPC_ID)
	{
		_observer = obj;
		// The cast requires the IObjectEW implementation to be a Component.
		_transform.parent = ((Component)obj).gameObject.transform;
		
		obj.Networkcontroller = this;
		
		_thisPhotonViewReliable.viewID = reliable_ID;
		_thisPhotonViewUnreliable.viewID = UnReliable_ID;
		_thisPhotonViewRPC.viewID = RPC_ID;

		// Runs after the view IDs are set, so restarted controllers see the new IDs before the
		// observer is notified.
		Reset();
		
		_observer.OnNetworkInstance();
	}
	
	public void BindNetworkViewByUnity(IObjectEW obj, NetworkViewID reliable_ID, NetworkViewID UnReliable_ID, NetworkViewID RPC_ID)
	{
		_observer = obj;
		_transform.parent = ((Component)obj).gameObject.transform;
		
		obj.Networkcontroller = this;
		
		_thisNetworkViewReliable.viewID = reliable_ID;
		_thisNetworkViewUnreliable.viewID = UnReliable_ID;
		_thisNetworkViewRPC.viewID = RPC_ID;

		Reset();
		
		_observer.OnNetworkInstance();
	}
	
	public void BindNetworkObject(IObjectEW obj)
	{
		_observer = obj;
		_transform.parent = ((Component)obj).gameObject.transform;
		
		obj.Networkcontroller = this;

		Reset();
		
		_observer.OnNetworkInstance();	
	}
}
