/// <summary>
/// Game Center data passed in from the native side. GameManager.GCInviteState holds one of these
/// states; the default means no invite is waiting.
/// </summary>
public class GCDataPasser
{
	public enum GCInviteState_t
	{
		GCInviteDefault = 0,
	}
}
