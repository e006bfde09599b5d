// Stand-in for the vendor plugin namespaces that src imports without using a type of them: empty markers make
// them exist.
namespace Zenmetor.IAP
{
    internal static class NamespaceMarker
    {
    }
}

namespace Zenmetor.Localization
{
    internal static class NamespaceMarker
    {
    }
}

namespace Zenmetor.Plugins.ABackend
{
    internal static class NamespaceMarker
    {
    }
}

namespace Zenmetor.Plugins.AMiscUtils
{
    internal static class NamespaceMarker
    {
    }
}

namespace Zenmetor.Plugins.ASocial.ZenmetorMISC
{
    internal static class NamespaceMarker
    {
    }
}
