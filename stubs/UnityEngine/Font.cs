// Stand-in for UnityEngine's Font (the engine is not on this machine): an asset type, no content.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
