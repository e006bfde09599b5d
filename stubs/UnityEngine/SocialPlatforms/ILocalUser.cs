// Stand-in for UnityEngine.SocialPlatforms' ILocalUser (the engine is not on this machine): the signed-in player.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
