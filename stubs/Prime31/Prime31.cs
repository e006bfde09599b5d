// Stand-in for Prime31's namespace (src imports it; no type of it is used): an empty marker makes it exist.
namespace Prime31
{
    internal static class NamespaceMarker
    {
    }
}
