/// <summary>
/// An inbox message between the player and a friend, as the game server lists it; time is in
/// milliseconds of server time, as text.
/// </summary>
public class IMMessage
{
	const int ShortLength = 30;

	public string userID;
	public string name;
	public string toID;
	public string message;
	public string time;

	// The start of the message, for a friend list row.
	public string shortMessage
	{
		get
		{
			if (string.IsNullOrEmpty(message) || message.Length <= ShortLength)
				return message;
			return message.Substring(0, ShortLength) + "...";
		}
	}
}
