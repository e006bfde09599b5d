// Stand-in for the vendor's AJavaTools_Private plugin part (licence texts of the plugins packed with the app).
namespace Zenmetor.Plugins.AJavaTools_Private
{
    public static class Licensing
    {
        /// <summary>No plugin is packed on this machine, so there is no licence text to add.</summary>
        public static string GetPluginsLicenses()
        {
            return string.Empty;
        }
    }
}
