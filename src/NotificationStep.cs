/// <summary>
/// Steps of the in-game notice: idle, showing, and waiting for the dismiss to finish.
/// </summary>
public enum NotificationStep
{
	E_IDLE_NS,
	E_SHOW_NS,
	E_WAIT_NS,
}
