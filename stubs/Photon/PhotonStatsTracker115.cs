// Stand-in for Photon PUN's statistics overlay (PUN is not on this machine): only its switch for the statistics
// button is kept; nothing is drawn.
using UnityEngine;

public class PhotonStatsTracker115 : MonoBehaviour
{
    public static bool StatisticsButton;
}
