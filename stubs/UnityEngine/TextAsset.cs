// Stand-in for UnityEngine's TextAsset (the engine is not on this machine): an asset type, no content.
namespace UnityEngine
{
    public class TextAsset : Object
    {
    }
}
