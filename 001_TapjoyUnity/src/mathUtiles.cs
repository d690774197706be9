/// <summary>
/// Number helpers.
/// </summary>
public class mathUtiles
{
	// Drops the fraction (toward zero); callers that want rounding add 0.5 first.
	public static int ToInt(float value)
	{
		return (int)value;
	}
}
