/// <summary>
/// A news item of the inbox and whether the player has read it.
/// </summary>
public class IMNews
{
	public string id;
	public bool isRead;
}
