// Stand-in for UnityEngine.SocialPlatforms' ISocialPlatform (the engine is not on this machine): the active platform.
namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
    }
}
