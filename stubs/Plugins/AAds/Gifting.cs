// Stand-in for the vendor's AAds gifting plugin (rewards granted by a partner service): the service is not
// here, so it reports itself unsupported and RewardsReceived is never raised.
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AAds
{
    public static class Gifting
    {
        public static event EventHandler<RewardsReceivedEventArgs> RewardsReceived;

        public static bool Initialized { get; private set; }

        public static bool Supported
        {
            get { return false; }
        }

        public static void Init()
        {
            Initialized = true;
        }

        public static void Launch()
        {
            PluginCalls.Record("Gifting.Launch");
        }
    }

    public class RewardsReceivedEventArgs : EventArgs
    {
        public bool Successful;
        public IList<GiftingReward> Rewards = new List<GiftingReward>();
    }

    public class GiftingReward
    {
        public string Type;
        public float Amount;
    }
}
