using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Boot object of the inbox: every few seconds it fetches the player's friends, friend requests,
/// blocked users, private messages and news from the game server, counts what is unread and tells
/// the inbox rows. The player's actions (send, accept, delete, unblock, read) go to the server,
/// which is fetched again after each.
/// </summary>
public class InboxManager : MonoBehaviour
{
	public static InboxManager instance;

	public delegate void _OnReceiveIMFriendOnline(IMFriendOnline friendOnline);
	public delegate void _OnNewNotification(int count, bool anim);
	public delegate void _OnReceiveIMFriends(List<IMResponeFriend> friends);
	public static _OnReceiveIMFriendOnline OnReceiveIMFriendOnline;
	public static _OnNewNotification OnNewNotification;
	public static _OnReceiveIMFriends OnReceiveIMFriends;

	// The inbox server's clock, in milliseconds: the local clock moved by the last offset seen.
	static long serverOffset;
	public static long ServerTime
	{
		get { return LocalTime() + serverOffset; }
	}
	public static long ServerTimeInSeconds
	{
		get { return ServerTime / 1000; }
	}

	public float refreshInterval = 10f;
	// The server accepted the player's sign-in.
	public bool authenticated;
	public int pushState;
	public int totalUnreadMsgsCount;
	public int totalRequestsCount;
	public int totalUnreadNewsCount;

	public List<IMResponeFriend> friends = new List<IMResponeFriend>();
	List<IMMessage> messages = new List<IMMessage>();
	public List<IMNews> news = new List<IMNews>();

	static long LocalTime()
	{
		return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		StartCoroutine(poll());
	}

	IEnumerator poll()
	{
		while (true)
		{
			if (!string.IsNullOrEmpty(ConfigFile.UserToken))
				yield return StartCoroutine(sync());
			yield return new WaitForSeconds(refreshInterval);
		}
	}

	static WWWForm NewForm()
	{
		WWWForm form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("accessToken", ConfigFile.UserToken);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		return form;
	}

	IEnumerator sync()
	{
		WWW www = new WWW(ConfigFile.SERVER_URL + "inbox_sync.jsp", NewForm());
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
			yield break;
		InboxSyncReply reply = JsonMapper.ToObject<InboxSyncReply>(www.text);
		authenticated = string.IsNullOrEmpty(reply.error);
		if (!authenticated)
			yield break;
		serverOffset = reply.serverTime - LocalTime();
		pushState = reply.pushState;

		// Avatars, flags and online states loaded for a friend stay with it.
		List<IMResponeFriend> newFriends = reply.friends ?? new List<IMResponeFriend>();
		foreach (IMResponeFriend friend in newFriends)
		{
			IMResponeFriend old = GetFriendById(friend.friendID);
			if (old == null)
				continue;
			friend.country = old.country;
			friend.flagDownloaded = old.flagDownloaded;
			friend.image = old.image;
			friend.bigImage = old.bigImage;
			friend.imageDownloading = old.imageDownloading;
			friend.imageDownloaded = old.imageDownloaded;
			friend.isOnline = old.isOnline;
		}
		friends = newFriends;
		messages = reply.messages ?? new List<IMMessage>();
		news = reply.news ?? new List<IMNews>();

		if (ChatManager.Instance != null && ChatManager.Instance.chatClient != null && ChatManager.Instance.chatClient.CanChat)
			ChatManager.Instance.chatClient.AddFriends(friends.ConvertAll(f => ChatManager.ChatUserId(f.friendID)).ToArray());
		if (OnReceiveIMFriends != null)
			OnReceiveIMFriends(friends);
		int unreadBefore = totalUnreadMsgsCount + totalRequestsCount + totalUnreadNewsCount;
		Count();
		SetInboxNotification(totalUnreadMsgsCount + totalRequestsCount + totalUnreadNewsCount > unreadBefore);
	}

	void Count()
	{
		totalUnreadMsgsCount = 0;
		totalRequestsCount = 0;
		foreach (IMResponeFriend friend in friends)
		{
			if (friend.isRequest)
				totalRequestsCount++;
			else if (!friend.isBlocked)
				totalUnreadMsgsCount += friend.UnReadMessageCount;
		}
		totalUnreadNewsCount = news.FindAll(n => !n.isRead).Count;
	}

	// Sends a change to the server, then fetches the inbox again.
	IEnumerator send(string page, WWWForm form)
	{
		WWW www = new WWW(ConfigFile.SERVER_URL + page, form);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			InboxReply reply = JsonMapper.ToObject<InboxReply>(www.text);
			if (!string.IsNullOrEmpty(reply.error))
				Debug.LogError(page + " : " + reply.error);
		}
		yield return StartCoroutine(sync());
	}

	void Send(string page, string key, string value)
	{
		WWWForm form = NewForm();
		form.AddField(key, value);
		StartCoroutine(send(page, form));
	}

	/// <summary>
	/// Tells the inbox rows the count of unread items; anim when there are new ones.
	/// </summary>
	public void SetInboxNotification(bool anim)
	{
		Count();
		if (OnNewNotification != null)
			OnNewNotification(totalUnreadMsgsCount + totalRequestsCount + totalUnreadNewsCount, anim);
	}

	// The id may be the chat's form of it (ChatManager.ChatUserId).
	public IMResponeFriend GetFriendById(string friendID)
	{
		return friends.Find(f => utiles.GetFirstPartId(f.friendID) == utiles.GetFirstPartId(friendID));
	}

	/// <summary>
	/// The conversation with a friend, oldest first; opening it reads it.
	/// </summary>
	public List<IMMessage> GetUserMessages(string friendID)
	{
		IMResponeFriend friend = GetFriendById(friendID);
		if (friend != null && friend.UnReadMessageCount > 0)
		{
			friend.UnReadMessageCount = 0;
			SetInboxNotification(false);
			Send("inbox_read.jsp", "friendID", friendID);
		}
		List<IMMessage> conversation = messages.FindAll(m => m.userID == friendID || m.toID == friendID);
		conversation.Sort((a, b) => long.Parse(a.time).CompareTo(long.Parse(b.time)));
		return conversation;
	}

	public IMMessage GetUserLastMessage(string friendID)
	{
		List<IMMessage> conversation = messages.FindAll(m => m.userID == friendID || m.toID == friendID);
		conversation.Sort((a, b) => long.Parse(a.time).CompareTo(long.Parse(b.time)));
		return conversation.Count > 0 ? conversation[conversation.Count - 1] : null;
	}

	public void SendIMessage(string toID, string toName, string message)
	{
		if (string.IsNullOrEmpty(message) || message.Trim().Length == 0)
			return;
		IMMessage sent = new IMMessage();
		sent.userID = ConfigFile.UserId;
		sent.name = PlayerPrefsWrapper.GetString("playerName", ConfigFile.UserId);
		sent.toID = toID;
		sent.message = message;
		sent.time = ServerTime.ToString();
		messages.Add(sent);

		WWWForm form = NewForm();
		form.AddField("name", sent.name);
		form.AddField("toID", toID);
		form.AddField("toName", toName);
		form.AddField("message", message);
		StartCoroutine(send("inbox_send.jsp", form));
	}

	/// <summary>
	/// Deletes the conversation with a friend up to the newest message the row showed.
	/// </summary>
	public void DeleteFriendChat(string friendID, string lastNewMsgTime)
	{
		long until = string.IsNullOrEmpty(lastNewMsgTime) ? ServerTime : long.Parse(lastNewMsgTime);
		messages.RemoveAll(m => (m.userID == friendID || m.toID == friendID) && long.Parse(m.time) <= until);
		IMResponeFriend friend = GetFriendById(friendID);
		if (friend != null)
			friend.UnReadMessageCount = 0;

		WWWForm form = NewForm();
		form.AddField("friendID", friendID);
		form.AddField("time", until.ToString());
		StartCoroutine(send("inbox_delete_chat.jsp", form));
	}

	public void AcceptFriendRequest(string friendID)
	{
		IMResponeFriend friend = GetFriendById(friendID);
		if (friend != null)
			friend.isRequest = false;
		SetInboxNotification(false);
		Send("friend_accept.jsp", "friendID", friendID);
		// The friend is saved in the global chat's list, with the private channel to chat in.
		if (FriendsManager.Instance != null)
			FriendsManager.Instance.AddFriend(new AddFriendMessage { Sender = friendID, ChannelName = ChatManager.ChatUserId(ConfigFile.UserId) + ":" + ChatManager.ChatUserId(friendID) });
	}

	public void DeleteFriendRequest(string friendID)
	{
		friends.RemoveAll(f => f.friendID == friendID && f.isRequest);
		SetInboxNotification(false);
		Send("friend_delete_request.jsp", "friendID", friendID);
	}

	public void UnBlockFriend(string friendID)
	{
		IMResponeFriend friend = GetFriendById(friendID);
		if (friend != null)
			friend.isBlocked = false;
		Send("friend_unblock.jsp", "friendID", friendID);
	}

	public void MarkNewsAsRead(IMNews item)
	{
		if (item == null || item.isRead)
			return;
		item.isRead = true;
		SetInboxNotification(false);
		Send("news_read.jsp", "newsID", item.id);
	}

	public void SetPushNotificationState(int state)
	{
		pushState = state;
		Send("push_state.jsp", "state", state.ToString());
	}
}
