// Stand-in for the app's native interface (textures the native side draws: a player's name as text and a player's
// avatar): no native side is here, so both are null and the callers show their text fallback.
using UnityEngine;

public class AppInterface
{
	public static Texture2D GetTextTexture(string nickName)
	{
		return null;
	}

	public static Texture2D GetAvatarTextrueWithName(string nickName)
	{
		return null;
	}
}
