// Stand-in for the Facebook SDK's entry class: no Facebook app is here, so nobody is signed in; Init is recorded.
public static class Facebook
{
    public static void Init()
    {
        PluginCalls.Record("Facebook.Init");
    }
}
