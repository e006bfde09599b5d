/// <summary>
/// Receiver of TimerManager's timers. id is the id the timer was registered with; passTime is how
/// late the call is, in seconds past the time the timer was due.
/// </summary>
public interface TimerCallBack
{
	void onTimeUp(int id, float passTime);
}
