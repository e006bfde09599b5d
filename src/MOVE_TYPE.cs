/// <summary>
/// Indexes of the level select panel's moves in its UIMove.
/// </summary>
public enum MOVE_TYPE
{
	FADE_IN = 0,
	FADE_OUT = 1,
}
