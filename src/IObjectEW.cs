/*
 * Base component for networked game objects that decides ownership and sends remote calls over
 * whichever transport is active: Photon views, a VALMELOR packet layer, or Unity network views.
 * Awake caches the transform and game object. SendRPC and SendRPCToPlayer dereference the network
 * controller, so it has to be assigned first, while IsMine treats a missing one as local. The
 * SendRPC overload that takes names builds VALMELOR packets and, for modes that include the local
 * side, also runs the target method here through reflection via InvokeMethod. UpdateRender
 * reapplies stored materials to renderers.
 */
using LitJson;
using Zenmetor.Plugins.ASocial;
using System;
using System.Reflection;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;
using System.Collections;

/// <summary>
/// Base class for networked game objects; it routes RPCs through Photon, VALMELOR or Unity networking.
/// </summary>
public class IObjectEW : MonoBehaviour
{
	EW_OBJECT_TYPE _objectType;
	public float Mass = 0;
	protected AnimationViewer _aniViewer;
	protected bool AniIsOver = false;
	
	[HideInInspector]
	public Transform thisTransform;
    [HideInInspector]
    public GameObject thisObject;
	
    protected NetworkComponentController _networkcontroller;
    
    public Material _bodyMaterial;
    public Renderer _bodyRender;
    public Material[] _bodyMaterials;
    public Renderer[] _bodyRenders;
    

	public EW_OBJECT_TYPE ObjectType
	{
		get {return _objectType;}
		set {_objectType = value;}	
	}

	public AnimationViewer AniViewer
	{
		get { return _aniViewer;}
		set { _aniViewer = value;}
	}

	public NetworkComponentController Networkcontroller {
		get {		
			return _networkcontroller;
		
		}
		set {
			_networkcontroller = value;
		
		}
	}
	
	/// <summary>
	/// Ownership is settled in this order. With no GameManager, in single-player mode, or with no
	/// controller, the object counts as owned. Under VALMELOR the controller's owner id is compared
	/// with the local participant. Otherwise the Photon view decides, and the Unity network view is
	/// the last fallback.
	/// </summary>
	public bool IsMine
	{		
		get
		{
			if (GameManager.Instance == null || GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay)
				return true;

			if (_networkcontroller == null)
				return true;
			
			if( VALMELORNetworkManager.UsingVALMELOR )
			{
				if( _networkcontroller.ownerID == VALMELORNetworkManager.Instance.LocalParticipant.ParticipantID )
					return true;
				else
					return false;
			}
			else if (NetworkManager.Instance.IsPhotonEnabled)
			{	
				return _networkcontroller._thisPhotonViewRPC.isMine;
			}
			
			return _networkcontroller._thisNetworkViewRPC.isMine;
					
		}
	}
	
	/// <summary>
	/// Under VALMELOR, sync is reported as on regardless of the controller; otherwise at least one
	/// of the two RPC views must be present.
	/// </summary>
	public bool IsNetworkSyncEnabled
	{
		get
		{
			if( VALMELORNetworkManager.UsingVALMELOR )
				return true;
			
			return _networkcontroller != null 
			&& (_networkcontroller._thisPhotonViewRPC != null || _networkcontroller._thisNetworkViewRPC != null);
		}
	}
	
	
	
	protected virtual void Awake ()
	{
		thisTransform 	= transform;
		thisObject		= gameObject;
	}
	
	/// <summary>
	/// A non-null array replaces the stored renderers, and a null argument keeps the previous ones.
	/// Renderer i gets material i, so the materials array has to be at least as long as the
	/// renderers array.
	/// </summary>
	protected void UpdateRender( Renderer[] rd )
    {
		if( rd != null )
			_bodyRenders = rd;
		
		if( _bodyRender != null && _bodyMaterial != null)
			_bodyRender.material = _bodyMaterial;
		
		// update model material
		if( _bodyRenders != null && _bodyMaterials != null )
		if(_bodyMaterials.Length > 0 && _bodyRenders.Length > 0)
		{
            for (int i = 0; i < _bodyRenders.Length; ++i)
            {
                _bodyRenders[i].material = _bodyMaterials[i];
            }
		}
    }
    
	protected virtual void Start ()
	{
	}
	
	public virtual void Spawn(AttributeList abl, string id)
	{
	}

	
	public virtual void OnNetworkInstance ()
	{
	}
	
	//////////////////////////// RPC /////////////////////////
	
	public void SendRPC(string methodName, UnityEngine.RPCMode mode, params object[] args)
	{
		// Photon is checked first, so its target mapping wins even when VALMELOR is also active.
		if ( NetworkManager.Instance.IsPhotonEnabled)
		{ 
			// Maps Unity RPC modes onto Photon targets: Server goes to the master client, and
			// unlisted modes fall back to All.
			PhotonTargets target = PhotonTargets.All;
			
			switch(mode)
			{
			case RPCMode.Others:
				target = PhotonTargets.Others;
				break;
			case RPCMode.OthersBuffered:
				target = PhotonTargets.OthersBuffered;
				break;
			case RPCMode.All:
				target = PhotonTargets.All;
				break;
			case RPCMode.AllBuffered:
				target = PhotonTargets.AllBuffered;
				break;
			case RPCMode.Server:
				target = PhotonTargets.MasterClient;
				break;
			default:
				target = PhotonTargets.All;
				break;
			}
			_networkcontroller._thisPhotonViewRPC.RPC(methodName,target,args);
		}
		else if( VALMELORNetworkManager.UsingVALMELOR )
		{
			Logger.logError(LOG_TYPE.Normal,"TODO TODO TODO... IObjectEW.SendMessage() methodName " + methodName
			                + " for gameobject = " + gameObject.name );	
		}
		else
			_networkcontroller._thisNetworkViewRPC.RPC(methodName,mode,args);
	}
	
	/// <summary>
	/// This overload acts only when VALMELOR is in use. The game object and component names travel
	/// in the packet so the receiving side can locate the method.
	/// </summary>
	public void SendRPC(string gameObjectName, string componentName, string methodName, UnityEngine.RPCMode mode, params object[] args)
	{
		if( VALMELORNetworkManager.UsingVALMELOR )
		{
			Zenmetor.Plugins.ASocial.Packet p;
			// Methods listed as network-sync get a packet that carries the controller's guid; all
			// other methods use the plain packet.
			if( VALMELORNetworkManager.NetworkSync_Methods.Contains(methodName) )
			{
				p = Zenmetor.Plugins.ASocial.Packet.BuildPacketToWriteForNetworkSyncObject(PlayGameServices.ParticipantID,gameObjectName,componentName,methodName,Networkcontroller.guid,args);							
			}
			else
			{	
				p = Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(PlayGameServices.ParticipantID,gameObjectName,componentName,methodName,args);				
			}	
			
			bool reliable = false;
			// Only these four method names are sent reliably, and every other call goes out
			// unreliable.
			if( methodName == "OnRPCBind" || methodName == "OnRPCRebindEquip" || methodName == "OnRPCGetPlayerInfo"
			   || methodName == "OnRPCRevive")
				reliable = true;
		
			Type t = this.GetType();
			MethodInfo methodInfo = t.GetMethod(methodName);
			
			switch(mode)
			{
			// The All modes send the packet and also run the method locally, because the local
			// side is one of the targets; the Others modes only send.
			case RPCMode.All:
			case RPCMode.AllBuffered:
				
				p.SendPacket(reliable);
				if( !InvokeMethod(p) )
				{
					Logger.logError(LOG_TYPE.Normal,"IObjectEW.SendMessage() Unable to invoke method " + methodName
						+ " for gameobject = " + gameObjectName  + " ComponentName = " + componentName );	
		}
				break;
				
			case RPCMode.Others:
			case RPCMode.OthersBuffered:
				
				p.SendPacket(reliable);
		break;
				
			case RPCMode.Server:
					
				 
				// The VALMELOR server runs server calls locally, while other clients send them on.
				if( VALMELORNetworkManager.Instance.IsServer )
				{
					
					if( !InvokeMethod(p) )
					{
					Logger.logError(LOG_TYPE.Normal,"IObjectEW.SendMessage() Unable to invoke method " + methodName
					                + " for gameobject = " + gameObjectName + " ComponentName = " + componentName  );	
					}
				}
				else
				{
					p.SendPacket(reliable);
				}
				break;
			}	
		}
	}
	
	private bool InvokeMethod(Zenmetor.Plugins.ASocial.Packet p)
	{
		// Looks the component up by the name in the packet and invokes only when the found type's
		// full name matches that name exactly. Both public and non-public instance methods are
		// reachable. An exception from the call is logged and reported as false.
		MonoBehaviour obj = (MonoBehaviour) gameObject.GetComponent(p.GetComponentName());
		Type t = obj.GetType();
		if( t != null && t.FullName == p.GetComponentName() )
		{
			try
			{
				t.InvokeMember(p.GetMethodName(),
				               BindingFlags.InvokeMethod | 
				               BindingFlags.Instance | 
				               BindingFlags.Public | 
				               BindingFlags.NonPublic, 
				               Type.DefaultBinder, obj, p.GetParameters());
				
				return true;
			}
			catch(Exception e)
			{
				Logger.log(LOG_TYPE.Normal,e.ToString());	
			}	
		}
		return false;
	}
	
	
	
	
	/// <summary>
	/// Direct-to-player calls use the Photon view for a PhotonPlayer and the Unity network view for
	/// a NetworkPlayer, with no check of which transport is active.
	/// </summary>
	public void SendRPCToPlayer(string methodName, PhotonPlayer player, params object[] args)
	{
		_networkcontroller._thisPhotonViewRPC.RPC(methodName,player,args);
	}
	
	public void SendRPCToPlayer(string methodName, NetworkPlayer player, params object[] args)
	{
		_networkcontroller._thisNetworkViewRPC.RPC(methodName,player,args);
	}
}
