using UnityEngine;

/// <summary>
/// Star thresholds of equipment. An item's star count is its level plus its natural attributes
/// beyond the base one, plus BASESTARNUMBER; reaching MIDDLE, HIGH and MAX (each plus
/// BASESTARNUMBER) gives one, two and three stars.
/// </summary>
public class STARRATINGCONSTVALUE
{
	public const int BASESTARNUMBER = 0;
	public const int MIDDLESTARTNUMBER = 2;
	public const int HIGHSTARTNUMBER = 4;
	public const int MAXSTARTNUMBER = 6;
}
