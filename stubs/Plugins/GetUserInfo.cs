// Stand-in for the native device-info bridge (app version, MAC address, OpenUDID) that the game calls into; no
// device is here: the version is this copy's, the MAC address is the fixed value that current phones report to
// apps, and the OpenUDID is an id made once for this install and kept.
public static class GetUserInfo
{
    public static string GetCurrentVersionString()
    {
        return PluginBuild.Version;
    }

    public static string GetMacaddress()
    {
        return "02:00:00:00:00:00";
    }

    public static string GetOpenUDID()
    {
        return PluginFiles.StableId("openudid");
    }
}
