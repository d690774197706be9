/// <summary>
/// A friend came online or went offline.
/// </summary>
public class IMFriendOnline
{
	public string friendID;
	public bool isOnline;
}
