using UnityEngine;

/// <summary>
/// A friend (or a friend request, or a blocked user) of the player's inbox, as the game server
/// lists it, with what the inbox rows have loaded for it (avatars, flag).
/// </summary>
public class IMResponeFriend
{
	public string friendID;
	public string name;
	public bool isRequest;
	public bool isBlocked;
	public bool isMute;
	public bool isOnline;
	public int UnReadMessageCount;
	// Server time in milliseconds, as text, of the newest message from this friend.
	public string lastNewMsgTime;

	public string country;
	public bool flagDownloaded;
	public Texture2D image;
	public Texture2D bigImage;
	public bool imageDownloading;
	public bool imageDownloaded;
}
