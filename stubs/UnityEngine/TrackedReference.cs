// Stand-in for UnityEngine's TrackedReference (the engine is not on this machine): the base of AnimationState;
// converts to bool as "is not null".
namespace UnityEngine
{
    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference exists)
        {
            return (object)exists != null;
        }
    }
}
