// Stand-in for Prime31's Game Center plugin classes (iOS Game Center sign-in and matches): Game Center is not on
// this machine, so nobody is signed in and no match is connected.
public static class GameCenterBinding
{
    public static bool isGameCenterAvailable()
    {
        return false;
    }

    public static string playerAlias()
    {
        return null;
    }

    public static string playerIdentifier()
    {
        return null;
    }
}

public static class GameCenterMultiplayerBinding
{
    public static string GetFirstMatchPlayId()
    {
        return null;
    }

    public static void disconnectFromMatch()
    {
    }
}

public static class GameCenterMultiplayerManager
{
    public static bool IsConnneted
    {
        get { return false; }
    }
}

public class GameCenterPlayer
{
    public string playerId;
    public string alias;
}
