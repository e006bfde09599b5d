// Stand-in for the vendor's AAds video-ads plugin: no video ad plays here, so VideoAdsAwarded is never raised.
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AAds
{
    public static class VideoAds
    {
        public static event EventHandler<VideoAdsAwardEventArgs> VideoAdsAwarded;

        public static void Init()
        {
            PluginCalls.Record("VideoAds.Init");
        }
    }

    public class VideoAdsAwardEventArgs : EventArgs
    {
        public int Sum;
        public IList<VideoAdsReward> Rewards = new List<VideoAdsReward>();
    }

    public class VideoAdsReward
    {
        public string Network;
        public string Currency;
        public int Amount;
    }
}
