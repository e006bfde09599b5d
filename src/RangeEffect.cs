/// <summary>
/// An area effect of the attack region system.
/// </summary>
public class RangeEffect
{
}
