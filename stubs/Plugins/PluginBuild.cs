// Stand-in support for the vendor plugins: the version the native side reports for this copy (no package here).
internal static class PluginBuild
{
    internal const string Version = "1.0";
}
