// Stand-in for UnityEngine's Flare (the engine is not on this machine): an asset type, no content.
namespace UnityEngine
{
    public class Flare : Object
    {
    }
}
