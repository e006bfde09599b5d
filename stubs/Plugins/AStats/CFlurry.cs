// Stand-in for the Flurry SDK's settings class: settings are kept only as calls recorded, nothing is sent.
public static class CFlurry
{
    public static void SetDebugLogEnabled(bool enabled)
    {
    }

    public static void SetAppVersion(string version)
    {
        PluginCalls.Record("CFlurry.SetAppVersion", version);
    }
}
