/// <summary>
/// Access to players' profile pictures.
/// </summary>
public class GoogleAvatar
{
	// The key of the picture service; none is set here.
	public static string APIKey = string.Empty;
}
