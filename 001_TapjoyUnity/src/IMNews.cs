/// <summary>
/// A news item of the inbox (its title and text) and whether the player has read it.
/// </summary>
public class IMNews
{
	public string id;
	public string title;
	public string message;
	public bool isRead;
}
