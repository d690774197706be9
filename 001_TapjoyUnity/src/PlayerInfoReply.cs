/// <summary>
/// The server's reply with a player's public information.
/// </summary>
public class PlayerInfoReply
{
	public string error;
	public string avatar_url;
	public string country_code;
}
