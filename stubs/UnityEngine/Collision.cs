// Stand-in for UnityEngine's Collision (the engine is not on this machine): no physics runs, so none is reported.
namespace UnityEngine
{
    public class Collision
    {
    }
}
