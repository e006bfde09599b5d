// Stand-in for UnityEngine's PhysicMaterial (the engine is not on this machine): an asset type, no content.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
    }
}
