// Stand-in for UnityEngine's iPhoneSettings (the engine is not on this machine): its network state follows
// Application.internetReachability (a local network reads as Wi-Fi).
namespace UnityEngine
{
    public class iPhoneSettings
    {
        public static iPhoneNetworkReachability internetReachability
        {
            get
            {
                switch (Application.internetReachability)
                {
                    case NetworkReachability.NotReachable: return iPhoneNetworkReachability.NotReachable;
                    case NetworkReachability.ReachableViaCarrierDataNetwork: return iPhoneNetworkReachability.ReachableViaCarrierDataNetwork;
                    default: return iPhoneNetworkReachability.ReachableViaWiFiNetwork;
                }
            }
        }
    }
}
