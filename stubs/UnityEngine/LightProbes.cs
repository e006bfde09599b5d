// Stand-in for UnityEngine's LightProbes (the engine is not on this machine): an asset type, no content.
namespace UnityEngine
{
    public class LightProbes : Object
    {
    }
}
