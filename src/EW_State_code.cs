/// <summary>
/// Wraps one int array; copies of the struct share that array.
/// </summary>
public struct EW_State_code
{
	public int[] code;
};
