// Stand-in for UnityEngine's iPhoneNetworkReachability (the engine is not on this machine): the old iOS name of
// the network's state.
namespace UnityEngine
{
    public enum iPhoneNetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaWiFiNetwork = 2
    }
}
