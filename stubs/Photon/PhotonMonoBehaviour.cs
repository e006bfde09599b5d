// Stand-in for Photon PUN's Photon.MonoBehaviour (PUN is not on this machine): the base of PUN's own components.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
    }
}
