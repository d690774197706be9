using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.Chat;
using LitJson;
using UnityEngine;

/// <summary>
/// Boot object of the chat: the Photon Chat client of the signed-in player. It keeps the messages
/// of each channel, the online state of the players it follows, the muted players, and tells the
/// chat views of new messages. In an online room the player shows as playing there and says so in
/// the global channel, so others can join, and chats in the room's channel.
/// </summary>
public class ChatManager : MonoBehaviour, IChatClientListener
{
	const string AppId = "DriftChat";
	const string GlobalChannel = "Global";
	const int HistoryLength = 20;

	public static ChatManager Instance;

	// Off in single-player free roam: the chat is not serviced, and views get no new messages.
	public static bool enableChat = true;
	public static bool showChat = true;

	public delegate void _OnReceiveChatMessage(string channelName, string[] senders, object[] messages);
	public delegate void _OnSubscribeChannel(string[] channels, bool[] results);
	public static event _OnReceiveChatMessage OnReceiveChatMessage;
	public static event _OnSubscribeChannel OnSubscribeChannel;

	public ChatClient chatClient;
	public Dictionary<string, List<object>> chatMsgs = new Dictionary<string, List<object>>();
	public Dictionary<string, MemberStatus> playingOnline = new Dictionary<string, MemberStatus>();
	public List<string> MutedFriends = new List<string>();
	public bool doingPrivateChat;

	string privateChannel;
	string roomChannel;

	void Awake()
	{
		Instance = this;
		string muted = PlayerPrefsWrapper.GetString("MutedFriends", string.Empty);
		if (muted.Length > 0)
			MutedFriends.AddRange(muted.Split(','));
	}

	void OnEnable()
	{
		GroupsManager.OnGroupAdded += OnGroupAdded;
		FriendsManager.OnFriendAdded += OnFriendAdded;
	}

	void OnDisable()
	{
		GroupsManager.OnGroupAdded -= OnGroupAdded;
		FriendsManager.OnFriendAdded -= OnFriendAdded;
	}

	// A friend saved: the player follows its state.
	void OnFriendAdded(string friendId)
	{
		if (chatClient != null && chatClient.CanChat)
			chatClient.AddFriends(new string[] { ChatUserId(friendId) });
	}

	// A group the player made: its members chat in the channel named after its id.
	void OnGroupAdded(string groupId)
	{
		if (chatClient != null && chatClient.CanChat)
			chatClient.Subscribe(new string[] { groupId });
	}

	void OnLevelWasLoaded(int level)
	{
		if (NetworkChecker.IsGarage(Application.loadedLevelName))
		{
			enableChat = true;
			showChat = true;
		}
	}

	void Update()
	{
		if (!enableChat)
			return;
		if (chatClient == null && !string.IsNullOrEmpty(ConfigFile.UserId))
		{
			chatClient = new ChatClient(this);
			chatClient.Connect(AppId, NetworkLobby.photonVersion, new AuthenticationValues(ChatUserId(ConfigFile.UserId)));
		}
		if (chatClient != null)
			chatClient.Service();
	}

	void OnDestroy()
	{
		if (chatClient != null)
			chatClient.Disconnect();
	}

	// On one bundle the chat server knows players by their id with a suffix.
	public static string ChatUserId(string id)
	{
		if (GameConfig.bundleIdentifier == "com.norvotor.driftwars")
			id += "_#$_com.norvotor.driftwars";
		return id;
	}

	static string PlayerName()
	{
		return PlayerPrefsWrapper.GetString("playerName", ConfigFile.UserId);
	}

	// What is published: a table of fields; the text starts with the sender's name on its own line.
	static Dictionary<string, object> NewMessage(string text)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["SenderId"] = ChatUserId(ConfigFile.UserId);
		data["SenderName"] = PlayerName();
		data["Message"] = PlayerName() + "\n" + text;
		data["Time"] = NetworkLobby.ServerTime.ToString();
		data["Type"] = ChatMessage.ChatMessageType.Text.ToString();
		return data;
	}

	static ChatMessage ToChatMessage(object data)
	{
		IDictionary<string, object> fields = data as IDictionary<string, object>;
		ChatMessage message = fields != null && fields.ContainsKey("ReceiverId") ? new ChatMessageV2() : new ChatMessage();
		message.SetData(data);
		return message;
	}

	// Keeps the messages of the channel and passes them on to the chat views.
	void Receive(string channelName, string[] senders, object[] messages, bool show)
	{
		List<object> received = new List<object>();
		foreach (object data in messages)
			received.Add(ToChatMessage(data));
		if (!chatMsgs.ContainsKey(channelName))
			chatMsgs[channelName] = new List<object>();
		chatMsgs[channelName].AddRange(received);
		if (show && showChat && OnReceiveChatMessage != null)
			OnReceiveChatMessage(channelName, senders, received.ToArray());
	}

	public void OnConnected()
	{
		List<string> channels = new List<string> { GlobalChannel };
		if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null)
			channels.Add(DriftClubManager.instance.joinedClub.club_info.name);
		// The groups saved by GroupsManager chat in their channels again.
		Dictionary<string, Group> groups = JsonMapper.ToObject<Dictionary<string, Group>>(PlayerPrefsWrapper.GetString("MyGroups", "{}"));
		if (groups != null)
			channels.AddRange(groups.Keys);
		chatClient.Subscribe(channels.ToArray(), HistoryLength);
		if (PhotonNetwork.inRoom)
			OnJoinedRoom();
		else
			chatClient.SetOnlineStatus(ChatUserStatus.Online);
	}

	public void OnDisconnected()
	{
		chatClient = null;
	}

	public void OnChatStateChange(ChatState state)
	{
	}

	public void OnGetMessages(string channelName, string[] senders, object[] messages)
	{
		Receive(channelName, senders, messages, true);
	}

	// Private messages reach the views only while that private chat is open.
	public void OnPrivateMessage(string sender, object message, string channelName)
	{
		Receive(channelName, new string[] { sender }, new object[] { message }, doingPrivateChat && channelName == privateChannel);
	}

	public void OnSubscribed(string[] channels, bool[] results)
	{
		if (OnSubscribeChannel != null)
			OnSubscribeChannel(channels, results);
	}

	public void OnUnsubscribed(string[] channels)
	{
	}

	// A followed player's state; while playing online its message is the room's name.
	public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
	{
		MemberStatus memberStatus;
		if (!playingOnline.TryGetValue(user, out memberStatus))
			playingOnline[user] = memberStatus = new MemberStatus();
		memberStatus.status = status;
		if (gotMessage)
			memberStatus.message = message;
		// A shown club page looks up the room a member now plays in.
		if (MyClub.instance != null)
			MyClub.instance.FindRooms();
		IMResponeFriend friend = InboxManager.instance != null ? InboxManager.instance.GetFriendById(user) : null;
		if (friend != null && InboxManager.OnReceiveIMFriendOnline != null)
		{
			IMFriendOnline online = new IMFriendOnline();
			online.friendID = friend.friendID;
			online.isOnline = status >= ChatUserStatus.Online;
			InboxManager.OnReceiveIMFriendOnline(online);
		}
	}

	// Photon's message on entering a room: the player shows as playing there, says so, and joins
	// the room's own channel.
	void OnJoinedRoom()
	{
		if (chatClient == null || !chatClient.CanChat || PhotonNetwork.room == null)
			return;
		roomChannel = PhotonNetwork.room.name;
		chatClient.SetOnlineStatus(ChatUserStatus.Playing, roomChannel);
		Dictionary<string, object> join = NewMessage(roomChannel);
		join["Type"] = ChatMessage.ChatMessageType.Join.ToString();
		chatClient.PublishMessage(GlobalChannel, join);
		chatClient.Subscribe(new string[] { roomChannel });
	}

	void OnLeftRoom()
	{
		if (chatClient == null || !chatClient.CanChat)
			return;
		chatClient.SetOnlineStatus(ChatUserStatus.Online);
		if (roomChannel != null)
		{
			chatClient.Unsubscribe(new string[] { roomChannel });
			chatMsgs.Remove(roomChannel);
			roomChannel = null;
		}
	}

	/// <summary>
	/// Sends what the player typed to the channel of the online room played, else to the global
	/// channel.
	/// </summary>
	public void SendChatMessage(string text)
	{
		if (chatClient == null || !chatClient.CanChat)
			return;
		chatClient.PublishMessage(roomChannel ?? GlobalChannel, NewMessage(text));
	}

	public int GetUserStatus(string user)
	{
		MemberStatus memberStatus;
		return playingOnline.TryGetValue(user, out memberStatus) ? memberStatus.status : ChatUserStatus.Offline;
	}

	public void DoMute(string userId)
	{
		if (MutedFriends.Contains(userId))
			return;
		MutedFriends.Add(userId);
		PlayerPrefsWrapper.SetString("MutedFriends", string.Join(",", MutedFriends.ToArray()));
	}

	/// <summary>
	/// Reports a chat message to the game server, on the next frame, once the dialog that asked has
	/// closed.
	/// </summary>
	public void DoReport(string userId, string message)
	{
		StartCoroutine(report(userId, message));
	}

	IEnumerator report(string userId, string message)
	{
		yield return null;
		DriftClubManager clubs = DriftClubManager.instance;
		if (clubs == null)
			yield break;
		string clubID = clubs.joinedClub != null ? clubs.joinedClub.club_info.ID.ToString() : string.Empty;
		clubs.Report(ConfigFile.UserId, ReportType.Chat, userId, clubID, string.Empty, message);
	}

	/// <summary>
	/// Asks a player to be friends: a private friend-request message, and the player is followed.
	/// </summary>
	public void DoInvite(string userId, string userName)
	{
		if (chatClient == null || !chatClient.CanChat)
			return;
		Dictionary<string, object> invite = NewMessage("wants to be your friend");
		invite["ReceiverId"] = userId;
		invite["ReceiverName"] = userName;
		invite["MessageType"] = MessageType.AddFriendMessage.ToString();
		chatClient.SendPrivateMessage(userId, invite);
		chatClient.AddFriends(new string[] { userId });
	}

	/// <summary>
	/// Opens the private chat with a friend: its messages so far go to the chat views, and so will
	/// the next ones.
	/// </summary>
	public void SetupPrivateChat(string friendId, string channelName)
	{
		doingPrivateChat = true;
		privateChannel = channelName;
		if (chatClient != null && chatClient.CanChat)
			chatClient.AddFriends(new string[] { ChatUserId(friendId) });
		List<object> messages;
		if (chatMsgs.TryGetValue(channelName, out messages) && showChat && OnReceiveChatMessage != null)
			OnReceiveChatMessage(channelName, null, messages.ToArray());
	}

	/// <summary>
	/// Leaves a club's channel, telling its members first.
	/// </summary>
	public void LeaveChannel(string channelName, DriftClubMember member)
	{
		chatMsgs.Remove(channelName);
		if (chatClient == null || !chatClient.CanChat)
			return;
		if (member != null)
			chatClient.PublishMessage(channelName, NewMessage(member.name + " left the club"));
		chatClient.Unsubscribe(new string[] { channelName });
	}
}
