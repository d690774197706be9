using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using ExitGames.Client.Photon.Chat;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>Area A10: the global chat, its rows' actions and the word filter.</summary>
public class ChatTests : GameTest
{
	// Another player's chat client in this process, under the player's chat id (the id the game
	// uses on the chat server): it keeps the private messages it gets.
	internal class OtherPlayer : IChatClientListener
	{
		public readonly ChatClient client;
		public readonly string name;
		public readonly List<Dictionary<string, object>> privateMessages = new List<Dictionary<string, object>>();

		public OtherPlayer(string id, string name)
		{
			this.name = name;
			client = new ChatClient(this);
			client.Connect("DriftChat", NetworkLobby.photonVersion, new AuthenticationValues(ChatManager.ChatUserId(id)));
			client.Service();
			client.Subscribe(new[] { "Global" });
		}

		// Publishes on the global channel (or another) what the game's ChatManager publishes for a player.
		public void Say(string text, string type = "Text", string receiverId = null, MessageType kind = MessageType.Text, string channel = "Global")
		{
			var message = new Dictionary<string, object>();
			message["SenderId"] = client.UserId;
			message["SenderName"] = name;
			message["Message"] = name + "\n" + text;
			message["Time"] = NetworkLobby.ServerTime.ToString();
			message["Type"] = type;
			if (receiverId != null)
			{
				message["ReceiverId"] = receiverId;
				message["MessageType"] = kind.ToString();
			}
			client.PublishMessage(channel, message);
		}

		public void OnConnected() { }
		public void OnDisconnected() { }
		public void OnChatStateChange(ChatState state) { }
		public void OnGetMessages(string channelName, string[] senders, object[] messages) { }
		public void OnPrivateMessage(string sender, object message, string channelName) { privateMessages.Add((Dictionary<string, object>)message); }
		public void OnSubscribed(string[] channels, bool[] results) { }
		public void OnUnsubscribed(string[] channels) { }
		public void OnStatusUpdate(string user, int status, bool gotMessage, object message) { }
	}

	static readonly HttpClient http = new HttpClient();

	// The inbox of an earlier run is closed.
	public ChatTests()
	{
		InboxUIHandler.isVisible = false;
	}

	// Another player signs in to the game server, as its game does.
	static void SignIn(string id, string name)
	{
		var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "userID", id }, { "name", name }, { "bundle", GameConfig.bundleIdentifier } });
		Assert.True(http.PostAsync(ConfigFile.SERVER_URL + "sign_in.jsp", form).Result.IsSuccessStatusCode);
	}

	// Boots; the player's chat connects and joins the global channel, and the inbox has its first
	// fetch (ten seconds after the start).
	static void Boot(System.Action others = null)
	{
		Host.Boot();
		EngineLoop.Run(0.5f);
		Assert.True(ChatManager.Instance.chatClient.CanChat);
		if (others != null)
			others();
		EngineLoop.Run(10f);
	}

	// Opens the inbox as a user does: with nothing unread it shows the global chat.
	static ChatView OpenChat()
	{
		Assert.True(Host.Execute("click InboxButton"));
		EngineLoop.Run(0.5f);
		var chat = Object.FindObjectsOfType<ChatViewer>().Single();
		Assert.Equal("GlobalChat", chat.name);
		return chat.chatView;
	}

	// The rows shown, top first.
	static List<ChatIcon> Rows(ChatView view)
	{
		return view.children.Where(r => r.currentChatMessage != null && r.transform.localScale.y > 0f).ToList();
	}

	static List<string> Texts(ChatView view)
	{
		return Rows(view).Select(r => r.LeftToRight.messageText.text).ToList();
	}

	static ChatIcon Row(ChatView view, string text)
	{
		return Rows(view).Single(r => r.LeftToRight.messageText.text == text);
	}

	// The row of a player's join message (its text is rewritten to say whether it can be joined).
	static ChatIcon JoinRow(ChatView view, string senderName)
	{
		return Rows(view).Single(r => r.currentChatMessage.Type == ChatMessage.ChatMessageType.Join && r.currentChatMessage.SenderName == senderName);
	}

	static bool Shown(string name)
	{
		return System.Array.Exists(Object.FindObjectsOfType<Transform>(), t => t.name == name);
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	static void Click(ChatIcon row, string button)
	{
		Assert.True(Host.Execute("click " + PathOf(row.transform) + "/LeftToRight/" + button));
	}

	static void Send(string text)
	{
		Assert.True(Host.Execute("type GlobalChat/Input " + text));
		Assert.True(Host.Execute("click GlobalChat/Send"));
		EngineLoop.Run(0.2f);
	}

	[Fact]
	public void GlobalChatListsNewestFirstWithoutMutedSendersOrOthersPrivateMessages()
	{
		PlayerPrefsWrapper.SetString("MutedFriends", ChatManager.ChatUserId("3000"));
		Boot();
		var sami = new OtherPlayer("2000", "Sami");
		var muted = new OtherPlayer("3000", "Spammer");
		sami.Say("hello");
		muted.Say("buy gold");
		sami.Say("psst", receiverId: ChatManager.ChatUserId("4000"));
		// On this bundle the chat knows the player by the id with a suffix.
		sami.Say("only for you", receiverId: ChatManager.Instance.chatClient.UserId);
		EngineLoop.Run(0.2f);

		var view = OpenChat();
		Assert.Equal(new[] { "only for you", "hello" }, Texts(view));
		Assert.Equal("Sami[#FFFFF] : Sami", Row(view, "hello").LeftToRight.messageName.text);
		Assert.True(Row(view, "hello").LeftToRight.messageIn.activeSelf);

		sami.Say("again");
		EngineLoop.Run(0.2f);
		Send("me too");
		Assert.Equal(new[] { "me too", "again", "only for you", "hello" }, Texts(view));
		Assert.True(Row(view, "me too").LeftToRight.messageOut.activeSelf);
		// Others' messages offer mute and a private message; one's own offers neither.
		Assert.True(Row(view, "again").LeftToRight.mute.activeSelf);
		Assert.False(Row(view, "me too").LeftToRight.mute.activeSelf);
		Assert.False(Row(view, "me too").LeftToRight.pm.activeSelf);
	}

	[Fact]
	public void GameRoomMessagesShowInTheGameViewAndStayOutOfTheGlobalChat()
	{
		Boot();
		var view = OpenChat();
		// The game room's chat view: a copy of the (still empty) chat page, set to the game room.
		var game = (GameObject)Object.Instantiate(view.gameObject);
		game.SetActive(false);
		game.GetComponent<ChatViewer>().room = ChatRoom.RoomType.Game;
		PhotonCloud.CreateRoom("Open", 4, new ExitGames.Client.Photon.Hashtable(), "Sami");
		PhotonNetwork.JoinRoom("Open");
		EngineLoop.Run(0.5f);
		game.SetActive(true);
		var sami = new OtherPlayer("2000", "Sami");
		sami.client.Subscribe(new[] { "Open" });
		sami.Say("gg", channel: "Open");
		EngineLoop.Run(0.5f);
		Assert.Equal(new[] { "gg" }, Texts(game.GetComponent<ChatView>()));

		Assert.True(Host.Execute("click Inbox/Camera/Close"));
		Assert.True(Host.Execute("click InboxButton"));
		EngineLoop.Run(0.5f);
		Assert.DoesNotContain("gg", Texts(view));
	}

	[Fact]
	public void WithNoNameChosenTheSignedInNameShowsInTheChatAndOnTheProfile()
	{
		Boot();
		var view = OpenChat();
		Send("hi");
		Assert.Equal("Player[#FFFFF] : Player", Row(view, "hi").LeftToRight.messageName.text);
		Assert.True(Host.Execute("click Inbox/Camera/Close"));
		Assert.True(Host.Execute("click Profile"));
		Assert.Equal("Player", GameObject.Find("ProfilePage/PlayerName").GetComponent<UILabel>().text);
	}

	[Fact]
	public void RowActionsReachTheChatTheInboxAndTheRoomJoiner()
	{
		Boot(() => SignIn("2000", "Sami"));
		var sami = new OtherPlayer("2000", "Sami");
		sami.Say("hi all");
		EngineLoop.Run(0.2f);
		var view = OpenChat();

		// Invite: Sami gets a friend request and the player follows Sami.
		Click(Row(view, "hi all"), "Invite");
		Assert.True(Host.Execute("click Messages/Invite/OK"));
		sami.client.Service();
		var request = sami.privateMessages.Single();
		Assert.Equal(MessageType.AddFriendMessage.ToString(), request["MessageType"]);
		Assert.Equal("Sami", request["ReceiverName"]);

		// Private message: goes to the inbox's conversation with Sami.
		Click(Row(view, "hi all"), "PM");
		Assert.True(Host.Execute("type Messages/PrivateMessage/Input see you"));
		Assert.True(Host.Execute("click Messages/PrivateMessage/OK"));
		EngineLoop.Run(0.5f);
		Assert.Equal("see you", InboxManager.instance.GetUserMessages("2000").Last().message);

		// Report: the message and its sender go to the game server on the next frame, through the
		// clubs' manager, and its answer is shown.
		Click(Row(view, "hi all"), "In/Report");
		Assert.True(Host.Execute("click Messages/Report/OK"));
		EngineLoop.Run(0.5f);
		var report = GameServer.UserReports.Single();
		Assert.Equal(ChatManager.ChatUserId("2000"), report["targetUserID"]);
		Assert.Equal("Sami\nhi all", report["chatContent"]);
		Assert.Equal(((int)ReportType.Chat).ToString(), report["type"]);
		Assert.True(Shown("Messages/ReportPlayer"));
		Assert.True(Host.Execute("click Messages/ReportPlayer/OK"));

		// Join: Sami plays in a listed room behind a password; the join goes to RoomJoiner, which
		// asks for it.
		var properties = new ExitGames.Client.Photon.Hashtable();
		properties["gameIsPlaying"] = true;
		properties["room_password"] = "secret";
		PhotonCloud.CreateRoom("Sami's game", 4, properties, "Sami");
		sami.client.SetOnlineStatus(ChatUserStatus.Playing, "Sami's game");
		sami.Say("Sami's game", "Join");
		EngineLoop.Run(3f);
		var join = JoinRow(view, "Sami");
		Assert.Equal("Sami is playing online, join the game!", join.LeftToRight.messageName.text);
		Click(join, "Join");
		Assert.NotNull(GameObject.Find("RoomJoiner"));
		Assert.True(Shown("Messages/EnterPassword"));
		Assert.True(Host.Execute("click Messages/EnterPassword/Cancel"));

		// Mute: Sami is muted for good, and the chat no longer shows Sami.
		Click(Row(view, "hi all"), "Mute");
		Assert.True(Host.Execute("click Messages/Mute/OK"));
		Assert.Contains(sami.client.UserId, ChatManager.Instance.MutedFriends);
		Assert.Equal(sami.client.UserId, PlayerPrefsWrapper.GetString("MutedFriends", string.Empty));
		Assert.True(Host.Execute("click Inbox/Camera/Close"));
		view = OpenChat();
		Assert.Empty(Texts(view));
	}

	[Fact]
	public void WordFilterDownloadsCachesAndReplacesListedWords()
	{
		GameServer.SetWordFilter(new Dictionary<string, string> { { "darn", "****" } });
		Boot();
		Assert.Equal("****", ChatFilter.Instance.filter["darn"]);
		var cached = JsonMapper.ToObject<Filter>(Encrypt.DecryptString(File.ReadAllText(Path.Combine(dataDir, "filter_list.txt"))));
		Assert.Equal("****", cached.filter_list["darn"]);
		Assert.Equal(cached.update_time, PlayerPrefs.GetString("filter_list_timestamp", "0"));

		var view = OpenChat();
		Send("Darn it, darn");
		Assert.Equal("**** it, ****", Texts(view).Single());
	}

	[Fact]
	public void APrivateMessageToABlockedPlayerOnlyGetsItsNotice()
	{
		Boot(() =>
		{
			SignIn("4000", "Spammer");
			GameServer.Block(ConfigFile.UserId, "4000");
		});
		var view = OpenChat();
		// The inbox's players are followed under their chat ids: the blocked player's row shows the
		// chat's online state.
		Assert.True(Host.Execute("click FriendsTab"));
		var blocked = Object.FindObjectsOfType<BlockInboxItem>().Single(r => r.friend != null && r.transform.localScale.y > 0);
		Assert.False(blocked.statusON.gameObject.activeSelf);
		var spammer = new OtherPlayer("4000", "Spammer");
		EngineLoop.Run(0.2f);
		Assert.True(blocked.statusON.gameObject.activeSelf);
		Assert.True(Host.Execute("click GlobalChatTab"));
		spammer.Say("hey");
		EngineLoop.Run(0.2f);

		Click(Row(view, "hey"), "PM");
		Assert.True(Shown("Messages/UserIsBlocked"));
		Assert.False(Shown("Messages/PrivateMessage"));
		Assert.Equal("Spammer is blocked.", Object.FindObjectsOfType<UILabel>().Single(l => l.transform.parent.name == "Messages/UserIsBlocked").text);
	}

	[Fact]
	public void JoinShowsOnlyForAFollowedPlayerInAListedRoomThatIsNotFullAndPlaying()
	{
		Boot();
		var playing = new ExitGames.Client.Photon.Hashtable();
		playing["gameIsPlaying"] = true;
		var waiting = new ExitGames.Client.Photon.Hashtable();
		waiting["gameIsPlaying"] = false;
		PhotonCloud.CreateRoom("Full", 2, playing, "Sami", "Rami");
		PhotonCloud.CreateRoom("Waiting", 4, waiting, "Sami");
		PhotonCloud.CreateRoom("Open", 4, playing, "Sami");
		var sami = new OtherPlayer("2000", "Sami");
		var omar = new OtherPlayer("5000", "Omar");
		// A friend request to the player makes the player follow its sender.
		sami.Say("wants to be your friend", receiverId: ChatManager.Instance.chatClient.UserId, kind: MessageType.AddFriendMessage);
		sami.client.SetOnlineStatus(ChatUserStatus.Playing, "Full");
		sami.Say("Full", "Join");
		omar.client.SetOnlineStatus(ChatUserStatus.Playing, "Open");
		omar.Say("Open", "Join");
		var view = OpenChat();
		EngineLoop.Run(2.5f);
		Assert.Equal(3, view.rooms.Count);

		var samiJoin = JoinRow(view, "Sami").LeftToRight;
		Assert.False(samiJoin.join.activeSelf);
		Assert.Equal("Sami started an online game.", samiJoin.messageName.text);
		// Omar is not followed: his state is unknown.
		Assert.False(JoinRow(view, "Omar").LeftToRight.join.activeSelf);

		sami.client.SetOnlineStatus(ChatUserStatus.Playing, "Waiting");
		EngineLoop.Run(2.5f);
		Assert.False(samiJoin.join.activeSelf);

		sami.client.SetOnlineStatus(ChatUserStatus.Playing, "Open");
		EngineLoop.Run(2.5f);
		Assert.True(samiJoin.join.activeSelf);
		Assert.Equal("Sami is playing online, join the game!", samiJoin.messageName.text);
		// Without a password the player is asked first.
		Click(JoinRow(view, "Sami"), "Join");
		Assert.True(Shown("Messages/Join"));
		Assert.Equal("Join the game of Sami?", GameObject.FindObjectsOfType<UILabel>().Single(l => l.transform.parent.name == "Messages/Join").text);
		// With the session token the game server gives, the player enters Sami's room.
		Assert.True(Host.Execute("click Messages/Join/OK"));
		EngineLoop.Run(2f);
		Assert.True(PhotonNetwork.inRoom);
		Assert.Equal("Open", PhotonNetwork.room.name);
	}

	[Fact]
	public void WordFilterIsKeptFromItsCacheAndReplacedOnlyByANewerList()
	{
		GameServer.SetWordFilter(new Dictionary<string, string> { { "darn", "****" } });
		Boot();
		string stamp = PlayerPrefs.GetString("filter_list_timestamp", "0");

		// A new run reads the cached list; the server has nothing newer, so the list stays.
		PlayerPrefs.Save();
		EngineLoop.Reset();
		Host.Boot();
		EngineLoop.Run(0.5f);
		Assert.Equal(new[] { "darn" }, ChatFilter.Instance.filter.Keys);
		Assert.Equal(stamp, PlayerPrefs.GetString("filter_list_timestamp", "0"));

		// The server's list changes: the next run takes it, caches it and keeps its time.
		GameServer.SetWordFilter(new Dictionary<string, string> { { "heck", "****" } });
		PlayerPrefs.Save();
		EngineLoop.Reset();
		Host.Boot();
		EngineLoop.Run(0.5f);
		Assert.Equal(new[] { "heck" }, ChatFilter.Instance.filter.Keys);
		var cached = JsonMapper.ToObject<Filter>(Encrypt.DecryptString(File.ReadAllText(Path.Combine(dataDir, "filter_list.txt"))));
		Assert.Equal(new[] { "heck" }, cached.filter_list.Keys);
		Assert.True(long.Parse(PlayerPrefs.GetString("filter_list_timestamp", "0")) > long.Parse(stamp));

		// The cache is cut short (an interrupted write): the next run takes the whole list again.
		string path = Path.Combine(dataDir, "filter_list.txt");
		File.WriteAllText(path, File.ReadAllText(path).Substring(0, 20));
		PlayerPrefs.Save();
		EngineLoop.Reset();
		Host.Boot();
		EngineLoop.Run(0.5f);
		Assert.Equal(new[] { "heck" }, ChatFilter.Instance.filter.Keys);
	}
}
