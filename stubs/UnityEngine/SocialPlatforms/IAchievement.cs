// Stand-in for UnityEngine.SocialPlatforms' IAchievement (the engine is not on this machine): one achievement's progress.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        void ReportProgress(Action<bool> callback);
    }
}
