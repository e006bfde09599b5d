/// <summary>
/// Addresses that depend on the build: the page where players rate the game.
/// </summary>
public class LocalizationHelper
{
	public static string getRateGameURL = "http://127.0.0.1/rate";
}
