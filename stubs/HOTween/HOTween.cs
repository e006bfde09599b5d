// Stand-in for the HOTween tweening library's namespaces (src imports them; no type of them is used): empty
// markers make them exist.
namespace Holoville.HOTween
{
    internal static class NamespaceMarker
    {
    }
}

namespace Holoville.HOTween.Plugins
{
    internal static class NamespaceMarker
    {
    }
}
