/// <summary>
/// Indexes of the level select text's moves in its UIMove.
/// </summary>
public enum MOVE_TEXT
{
	UP = 0,
}
