// Stand-in for UnityEngine's GUILayoutOption (the engine is not on this machine): a layout hint; nothing is laid out.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }
}
