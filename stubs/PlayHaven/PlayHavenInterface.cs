// Stand-in for the PlayHaven SDK's content requests (ads never show here): the request is recorded only.
public static class PlayHavenInterface
{
    public static void StartPublisherContentRequest(string placement, bool showsOverlay, bool delay)
    {
        PluginCalls.Record("PlayHavenInterface.StartPublisherContentRequest", placement, showsOverlay, delay);
    }
}
