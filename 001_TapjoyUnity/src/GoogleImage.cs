/// <summary>
/// The server's reply with a player's picture address.
/// </summary>
public class GoogleImage
{
	public class Image
	{
		public string url;
	}

	public Image image;
}
