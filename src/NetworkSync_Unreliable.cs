/*
 * Adds animation speed scale on top of the base controller's serialization. On the Photon path,
 * each side first runs the base method, then the writer appends one float when it has a controller
 * with an AniViewer. The reader consumes that float only when its own controller has an AniViewer,
 * so both sides must agree on having one. On the built-in networking path, nothing extra is
 * written; receiving only turns on IsSyncUpdateLerpEnabled after the base method has read the
 * packet.
 */
using UnityEngine;
using Photon;

[AddComponentMenu("Network Sync/Sync Reliable Component")]
public class NetworkSync_Unreliable : NetworkSyncController
{  
    /// <summary>
    /// The send struct is refreshed from the AniViewer just before each write; the receive struct
    /// keeps the last speed read.
    /// </summary>
    protected SyncData_U _syncDataSend_U;
    protected SyncData_U _syncDataRecv_U;

    protected struct SyncData_U 
    {
        public float animSpeedScale;
    }
   
    public override void Start()
    {
        base.Start();
        //recvData
        _syncDataRecv_U.animSpeedScale = 1;
    }

    void OnEnable()
    {
        this.enabled = true;
    }

    protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Called first so the base fields come before the speed float in the stream on both sides.
        base.OnPhotonSerializeView(stream, info);

        if (stream.isWriting)
        {
            if (_controller && _controller.AniViewer)
            {
                _syncDataSend_U.animSpeedScale = _controller.AniViewer.AniSpeedScale;
                stream.Serialize(ref _syncDataSend_U.animSpeedScale);
            }
        }
        else
        {
            if (_controller)
            {
                if (_controller.AniViewer)
                {
                    // Read and applied in one step, so a copy without an AniViewer neither
                    // consumes the float nor changes speed.
                    stream.Serialize(ref _syncDataRecv_U.animSpeedScale);
                    _controller.AniViewer.SetAniSpeed(_syncDataRecv_U.animSpeedScale);
                }
            }
        }
    }
   
    protected override void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) 
    {
        base.OnSerializeNetworkView(stream, info);

        if (stream.isWriting)
        {
        }
        else
        {
            // Set on every received packet after the base read has finished.
            IsSyncUpdateLerpEnabled = true;        //보간 시작!- 싱크데이터 업데이트 된 시점에서 보간
        }
    }
}
