/// <summary>
/// Button and hold-direction codes; NONE is 0 for buttons but -1 for directions.
/// </summary>
public enum GCBTNINPUT
{
	NONE = 0,
	A,
	B,
	X,
	Y,
	LT,
	RT,
	PAUSE,
};


public enum HOLDDIR
{		
	NONE = -1,
	RELEASE,
	LEFT,
	RIGHT,
	UP,
	DOWN,	
};
