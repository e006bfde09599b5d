// Stand-in for UnityEngine's TerrainData (the engine is not on this machine): an asset type, no content.
namespace UnityEngine
{
    public class TerrainData : Object
    {
    }
}
