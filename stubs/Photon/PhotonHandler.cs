// Stand-in for Photon PUN's handler object (PUN is not on this machine): the scene object the Photon client lives
// with; each frame it delivers the client's queued callbacks (OnJoinedRoom and the like) while the message queue
// runs.
using UnityEngine;

internal sealed class PhotonHandler : MonoBehaviour
{
    void Update()
    {
        PhotonNetwork.DeliverCallbacks();
    }
}
