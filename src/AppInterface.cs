using UnityEngine;

/// <summary>
/// Textures the native side draws: a player's name as text and a player's avatar. Without the
/// native drawing (on this platform) both are null, and the callers show their text fallback.
/// </summary>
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
