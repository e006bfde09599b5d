// Stand-in for UnityEngine's AnimationClip (the engine is not on this machine): a named clip with a length in
// seconds (0 for the placeholder art of this machine); nothing is animated.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
    }
}
