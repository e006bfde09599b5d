// Stand-in for UnityEngine's CameraClearFlags (the engine is not on this machine): what a camera clears to.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Nothing = 4
    }
}
