/// <summary>
/// Lets a script run a TimerController's ticks in place of TimerManager: it is told when the
/// timer starts and when it is removed, and answers the time that had passed of the current tick.
/// </summary>
public interface TimerDelegate
{
	void onStartTimer(int second, int id, bool useRealTime);

	float onRemoveTimer(int id, bool useRealTime);
}
