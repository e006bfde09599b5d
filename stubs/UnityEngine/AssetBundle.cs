// Stand-in for UnityEngine's AssetBundle (the engine is not on this machine): no bundle is ever loaded here, so it holds no asset.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public Object mainAsset;

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
