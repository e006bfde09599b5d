// Stand-in for Photon PUN's PhotonMessageInfo (PUN is not on this machine): who sent an RPC or a serialized view and
// when (on PhotonNetwork.time's clock).
public class PhotonMessageInfo
{
    public PhotonPlayer sender;
    public double timestamp;

    public PhotonMessageInfo(PhotonPlayer sender, double timestamp)
    {
        this.sender = sender;
        this.timestamp = timestamp;
    }
}
