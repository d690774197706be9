/// <summary>
/// How often a script refreshes what it controls; None is never.
/// </summary>
public enum UpdateType
{
	None,
}
