/*
 * Controls the MechanismBuff points below this object. Start gives each point its index and this
 * manager, then starts a countdown. When the countdown ends, it picks a random point and a buff
 * index from that point's seeded roll and arms it. In multiplayer, the master client also sends a
 * packet with the same three values. A point that is collected calls Reset, which starts a new
 * countdown. SendRPC chooses Photon or Unity networking.
 */
using UnityEngine;
using Zenmetor.Plugins.ASocial;

public class RndBuffMgr : MonoBehaviour {

    public int ID;

    public float reactiveIntervalMin;
    public float reactiveIntervalMax;

    bool _isActive = false;		// 当前是否已触发机关
    float _timeInterval = 0;

    MechanismBuff[] rndBuffArr;

    PhotonView _photonView;
    public PhotonView PhotonView
    {
        get
        {
            if(_photonView == null)
                _photonView = this.GetComponent<PhotonView>();
            return _photonView;
        }
    }

    void Awake()
    {
        if (NetworkManager.Instance.IsPhotonEnabled)
        {
            // The view id is 3 plus ID, so managers with different ID values get different view
            // ids.
            PhotonView.viewID = 3 + ID;
            PhotonView.synchronization = ViewSynchronization.Off;
            networkView.enabled = false;
        }
    }

    void Start()
    {
        rndBuffArr = this.GetComponentsInChildren<MechanismBuff>();
        for (int i = 0; i < rndBuffArr.Length; i++)
        {
            rndBuffArr[i].Mgr = this;
            rndBuffArr[i].ID = i;
        }
        if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay && NetworkManager.IsMasterClient)
            Reset();
        else
            Reset();
    }

    void Update()
    {
        if(!CombatController.Instance || !CombatController.Instance.IsLevelStart)
            return;

        if (!_isActive)
        {
            if (_timeInterval < Time.deltaTime)
            {
                _timeInterval = 0;
                OnActive();
            }
            else _timeInterval -= Time.deltaTime;
        }
    }

    void OnActive()
    {
        _isActive = true;
        // The integer Range leaves out its upper bound, so this picks an index from 0 to Length -
        // 1.
        int rndMechIdx = Random.Range(0, rndBuffArr.Length);
        int buffIdx = rndBuffArr[rndMechIdx].GetRandomBuffIdx();
        // In multiplayer, a client that is not the master still rolls and stays marked active, but
        // it neither sends nor applies the result.
        if (VALMELORNetworkManager.Instance.IsMultiplayerMode)
        {
            if (NetworkManager.IsMasterClient)
            {
                // The packet carries this object's name, type, the method name and the manager ID,
                // point index and buff index.
                Packet p = Packet.BuildPacketToWrite(PlayGameServices.ParticipantID, gameObject.name, GetType().FullName, "OnRPCActiveRndBuff", new object[] { ID, rndMechIdx, buffIdx });
                p.SendPacket(true);
                OnRPCActiveRndBuff(ID, rndMechIdx, buffIdx);
            }
        }
        else
            OnRPCActiveRndBuff(ID, rndMechIdx, buffIdx);
    }

    public void Reset()
    {
        // The float Range picks a wait between the minimum and maximum, for example 10 and 20 s.
        _timeInterval = Random.Range(reactiveIntervalMin, reactiveIntervalMax);
        _isActive = false;
    }

    void OnRPCActiveRndBuff(int ownerID, int id, int buff_type_idx)
    {
        // Calls meant for a manager with another ID are ignored.
        if (ID != ownerID)
            return;

        // OnActiveByIdx is private, so it is reached by name through SendMessage.
        rndBuffArr[id].SendMessage("OnActiveByIdx", buff_type_idx);
    }

    public void SendRPC(string methodName, RPCMode mode, params object[] args)
    {
        if (NetworkManager.Instance.IsPhotonEnabled)
        {
            PhotonTargets targets;
            // The RPCMode is mapped to the Photon target. Server goes to the master client, and
            // any other value goes to All.
            switch (mode)
            {
                case RPCMode.Others: targets = PhotonTargets.Others; break;
                case RPCMode.OthersBuffered: targets = PhotonTargets.OthersBuffered; break;
                case RPCMode.All: targets = PhotonTargets.All; break;
                case RPCMode.AllBuffered: targets = PhotonTargets.AllBuffered; break;
                case RPCMode.Server: targets = PhotonTargets.MasterClient; break;
                default: targets = PhotonTargets.All; break;
            }
            PhotonView.RPC(methodName, targets, args);
        }
        else
        {
            networkView.RPC(methodName, mode, args);
        }
        
    }
}
