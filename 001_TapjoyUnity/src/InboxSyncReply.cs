using System.Collections.Generic;

/// <summary>
/// Reply of inbox_sync.jsp: the player's friends, requests and blocked users, the messages with
/// them, the news, the push-notification choice and the server's time in milliseconds.
/// </summary>
public class InboxSyncReply
{
	public string error;
	public long serverTime;
	public int pushState;
	public List<IMResponeFriend> friends;
	public List<IMMessage> messages;
	public List<IMNews> news;
}
