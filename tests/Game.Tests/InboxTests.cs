/*
 * Exercises the inbox, friend lists, groups and support chat against the in-process game server.
 * Other players act by posting forms straight to the server's pages through Post, Rival, Send and
 * MessagesOf, or through GameServer helpers. The local player, whose ID is Me, acts only through
 * host clicks and typing. Boot runs the others' actions before its long wait, so the inbox's fetch
 * sees them. Find, PathOf and RowOf locate objects by full or trailing path, and rows scaled to
 * zero height count as not shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>Area A8: the inbox (tabs, private messages, friend requests, blocked players, user search), the saved friends and groups, and the support chat, against the game server stand-in.</summary>
public class InboxTests : GameTest
{
	/// <summary>
	/// One client is shared by every test; each request is built from ConfigFile.SERVER_URL at call
	/// time, so it follows any change a test makes to it.
	/// </summary>
	static readonly HttpClient http = new HttpClient();
	/// <summary>
	/// The local player's ID, which also prefixes group keys such as "1000_Drifters".
	/// </summary>
	const string Me = "1000";

	public InboxTests()
	{
		// Static flags outlive a test, so each test starts with the inbox closed and the player
		// unbanned; Dispose clears the ban again.
		InboxUIHandler.isVisible = false;
		PlayerConfig.isBanned = false;
	}

	public override void Dispose()
	{
		PlayerConfig.isBanned = false;
		base.Dispose();
	}

	// What another player's client posts to the server.
	static JsonElement Post(string page, params string[] fields)
	{
		var pairs = new List<KeyValuePair<string, string>>();
		// Fields come as name, value, name, value; an odd count reads past the end and throws.
		for (int i = 0; i < fields.Length; i += 2)
			pairs.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
		// Waits on each task's Result, so the post is complete before the test goes on; the reply
		// must parse as JSON.
		string text = http.PostAsync(ConfigFile.SERVER_URL + page, new FormUrlEncodedContent(pairs)).Result.Content.ReadAsStringAsync().Result;
		return JsonDocument.Parse(text).RootElement;
	}

	// Another player signs in; its token is returned.
	static string Rival(string id, string name)
	{
		// Signs in under the game's own bundle identifier and returns the access token that the
		// other pages need.
		return Post("sign_in.jsp", "userID", id, "name", name, "bundle", GameConfig.bundleIdentifier).GetProperty("accessToken").GetString();
	}

	static string Send(string id, string token, string to, string message)
	{
		// Returns the server's error text: the tests read an empty string as delivered and a
		// non-empty one as refused.
		return Post("inbox_send.jsp", "userID", id, "accessToken", token, "toID", to, "message", message).GetProperty("error").GetString();
	}

	// The messages another player's inbox holds, as "from: text".
	static string[] MessagesOf(string id, string token)
	{
		return Post("inbox_sync.jsp", "userID", id, "accessToken", token).GetProperty("messages").EnumerateArray()
			.Select(m => m.GetProperty("userID").GetString() + ": " + m.GetProperty("message").GetString()).ToArray();
	}

	// The game starts and signs in; others act; the inbox then fetches what they did.
	static void Boot(System.Action others = null)
	{
		Host.Boot();
		EngineLoop.Run(0.2f);
		// Runs after 0.2 seconds of startup and before the 10.5-second wait, so whatever the
		// others did is on the server when the inbox fetches.
		if (others != null)
			others();
		EngineLoop.Run(10.5f);
		Assert.True(InboxManager.instance.authenticated);
	}

	static GameObject Find(string path)
	{
		// Tries the exact path first, then any object whose full path equals the path or ends with
		// "/" + path; returns null when none matches.
		return GameObject.Find(path) ?? Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => PathOf(g.transform) == path || PathOf(g.transform).EndsWith("/" + path));
	}

	static string PathOf(Transform t)
	{
		// Builds the path root-first by recursing up the parents.
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	static string Text(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	static void Click(string path)
	{
		Assert.NotNull(Find(path));
		Assert.True(Host.Execute("click " + path));
	}

	static bool Shown(string page)
	{
		// A page counts as shown only while it is found under Inbox/Camera.
		return GameObject.Find("Inbox/Camera/" + page) != null;
	}

	// The row of a list that shows the named player.
	static string RowOf(string list, string name)
	{
		Transform rows = Find(list).transform;
		// Rows with zero vertical scale are skipped as hidden, and the first shown row whose Name
		// label matches wins.
		foreach (Transform row in rows)
			if (row.localScale.y > 0 && row.Find("Name").GetComponent<UILabel>().text == name)
				return list + "/" + row.name;
		return null;
	}

	// A8.1
	[Fact]
	public void InboxOpensOnUnreadMessagesAndAPrivateMessageSentIsListed()
	{
		string token = null;
		Boot(() =>
		{
			token = Rival("2000", "Rival");
			// The heartbeat marks Rival online, which the row's Online and Offline markers
			// reflect.
			Post("info/heart_beat.jsp", "userID", "2000");
			Assert.Equal(string.Empty, Send("2000", token, Me, "Hi there, drift tonight?"));
		});

		Click("InboxButton");
		EngineLoop.Run(0.2f);
		Assert.True(Shown("InboxPage"));
		Assert.False(Shown("GlobalChat"));
		string row = RowOf("InboxPage/List", "Rival");
		Assert.NotNull(row);
		Assert.Equal("Hi there, drift tonight?", Text(row + "/ShortMessage"));
		// One unread message from Rival; opening the chat and replying clears it, so at the end
		// the row's count is empty and the total is 0.
		Assert.Equal("1", Text(row + "/UnreadCount"));
		Assert.True(Find(row).transform.Find("Online").gameObject.activeSelf);
		Assert.False(Find(row).transform.Find("Offline").gameObject.activeSelf);
		Assert.True(Find(row).GetComponent<InboxItem>().friend.flagDownloaded);
		Assert.Equal("flags/flag_ae", Find(row + "/Flag").GetComponent<UITextureDynamic>().File);

		Click(row + "/Chat");
		Assert.True(Shown("ChatRoom"));
		Assert.Equal("Rival", Text("ChatRoom/FriendName"));
		Assert.Equal("Rival: Hi there, drift tonight?", Text("ChatRoom/Messages"));
		Assert.True(Host.Execute("type ChatRoom/Input See you at the dunes"));
		Click("ChatRoom/Send");
		EngineLoop.Run(0.2f);
		Assert.EndsWith(": See you at the dunes", Text("ChatRoom/Messages"));
		// The reply reaches Rival's own inbox on the server as "1000: See you at the dunes".
		Assert.Contains(Me + ": See you at the dunes", MessagesOf("2000", token));

		Click("Inbox/Camera/Back");
		Assert.True(Shown("InboxPage"));
		Assert.Equal("See you at the dunes", Text(RowOf("InboxPage/List", "Rival") + "/ShortMessage"));
		Assert.Equal(string.Empty, Text(RowOf("InboxPage/List", "Rival") + "/UnreadCount"));
		Assert.Equal(0, InboxManager.instance.totalUnreadMsgsCount);
	}

	// A8.2
	[Fact]
	public void FriendRequestsAreAcceptedOrDeletedBlockedPlayersUnblockedAndFoundPlayersMessaged()
	{
		string spammer = null, racer = null;
		Boot(() =>
		{
			Rival("2000", "Rival");
			racer = Rival("3000", "Racer");
			spammer = Rival("4000", "Spammer");
			GameServer.RequestFriend("2000", Me);
			GameServer.RequestFriend("3000", Me);
			GameServer.Block(Me, "4000");
		});
		// Both friend requests are counted before the inbox opens, and because of them the inbox
		// opens on FriendsPage.
		Assert.Equal(2, InboxManager.instance.totalRequestsCount);

		Click("InboxButton");
		Assert.True(Shown("FriendsPage"));
		Click(RowOf("FriendsPage/Requests", "Rival") + "/Accept");
		EngineLoop.Run(0.2f);
		Click(RowOf("FriendsPage/Requests", "Racer") + "/Delete");
		EngineLoop.Run(0.2f);
		Assert.Null(RowOf("FriendsPage/Requests", "Rival"));
		Assert.Null(RowOf("FriendsPage/Requests", "Racer"));
		Assert.Equal(0, InboxManager.instance.totalRequestsCount);
		// Accepting turns Rival into a friend no longer marked as a request; deleting removes
		// Racer entirely.
		IMResponeFriend friend = InboxManager.instance.GetFriendById("2000");
		Assert.False(friend.isRequest);
		Assert.Null(InboxManager.instance.GetFriendById("3000"));

		// While Spammer is blocked, its send is refused with an error; after Unblock, the same
		// kind of send returns empty.
		Assert.NotEqual(string.Empty, Send("4000", spammer, Me, "buy coins"));
		Click(RowOf("FriendsPage/Blocked", "Spammer") + "/Unblock");
		EngineLoop.Run(0.2f);
		Assert.Null(RowOf("FriendsPage/Blocked", "Spammer"));
		Assert.Equal(string.Empty, Send("4000", spammer, Me, "sorry"));

		Assert.True(Host.Execute("type FriendsPage/SearchInput rac"));
		Click("FriendsPage/Search");
		EngineLoop.Run(0.2f);
		string found = RowOf("FriendsPage/Found", "Racer");
		Assert.NotNull(found);
		// The search for "rac" lists Racer only.
		Assert.Null(RowOf("FriendsPage/Found", "Rival"));
		Click(found + "/Message");
		Assert.Equal("Message to Racer", Text("Messages/PrivateMessage/Label"));
		Assert.True(Host.Execute("type Messages/PrivateMessage/Input Race me at the track"));
		Click("Messages/PrivateMessage/OK");
		EngineLoop.Run(0.2f);
		// Sending closes the dialog, and the message is then in Racer's inbox on the server.
		Assert.Null(Find("Messages/PrivateMessage"));
		Assert.Contains(Me + ": Race me at the track", MessagesOf("3000", racer));
	}

	// A8.3
	[Fact]
	public void AnAcceptedFriendAndANamedGroupAreSavedAndListedAcrossARestart()
	{
		Boot(() =>
		{
			Rival("2000", "Rival");
			GameServer.RequestFriend("2000", Me);
		});
		Click("InboxButton");
		Click(RowOf("FriendsPage/Requests", "Rival") + "/Accept");
		EngineLoop.Run(0.2f);
		Click("GlobalChatTab");
		Assert.True(Shown("GlobalChat"));
		Assert.Equal("2000", Text("GlobalChat/Friends/2000/label"));
		Click("GlobalChat/Friends/2000");
		Assert.True(ChatManager.Instance.doingPrivateChat);

		Click("GlobalChat/NewGroup");
		// Create with no name typed keeps the dialog open and makes no group.
		Click("CreateGroup/Create");
		Assert.NotNull(Find("CreateGroup"));
		Assert.Empty(GroupsManager.Instance.MyGroups);
		Assert.True(Host.Execute("type CreateGroup/Input Drifters"));
		Click("CreateGroup/Create");
		EngineLoop.Frame();
		Assert.Null(Find("CreateGroup"));
		// The group key is the owner's ID, an underscore and the name; creating the group also
		// joins its public chat channel.
		Assert.Equal("Drifters", Text("GlobalChat/Groups/1000_Drifters/label"));
		Assert.Contains(Me, GroupsManager.Instance.MyGroups["1000_Drifters"].Members);
		Assert.True(ChatManager.Instance.chatClient.PublicChannels.ContainsKey("1000_Drifters"));
		// Both are on disk at once, should the game be killed now.
		string[] saved = System.IO.File.ReadAllLines(System.IO.Path.Combine(dataDir, "PlayerPrefs.txt"));
		Assert.Contains(saved, line => line.StartsWith("MyFriends\t") && line.Contains("\"2000\""));
		Assert.Contains(saved, line => line.StartsWith("MyGroups\t") && line.Contains("1000_Drifters"));

		// Resetting the engine loop and booting again restarts the game on the same data folder;
		// the static visibility flag is cleared by hand, as the constructor does.
		EngineLoop.Reset();
		InboxUIHandler.isVisible = false;
		Boot();
		Click("InboxButton");
		EngineLoop.Run(0.2f);
		Assert.Equal("2000", Text("GlobalChat/Friends/2000/label"));
		Assert.Equal("Drifters", Text("GlobalChat/Groups/1000_Drifters/label"));
		Assert.Equal(Me, GroupsManager.Instance.MyGroups["1000_Drifters"].Owner);
		// The group chats in its channel again.
		Assert.True(ChatManager.Instance.chatClient.PublicChannels.ContainsKey("1000_Drifters"));
	}

	// A8.4
	[Fact]
	public void SupportBadgeShowsUnreadAnswersAndTheChatSendsAndListsMessages()
	{
		Boot();
		GameObject badge = Find("SupportButton").transform.Find("Badge").gameObject;
		Assert.False(badge.activeSelf);
		GameServer.ReplySupport(Me, "Support", "How can we help?");
		// The test waits 5.5 seconds for the badge to show the one unread reply.
		EngineLoop.Run(5.5f);
		Assert.True(badge.activeSelf);
		Assert.Equal("1", Text("SupportButton/Badge/Count"));

		Click("SupportButton");
		EngineLoop.Run(0.2f);
		Assert.False(badge.activeSelf);
		Assert.Contains("How can we help?", SupportTexts());
		// Opening the chat hides the badge, and the server then reports no unread support
		// messages.
		Assert.Equal(0, Post("info/UnreadSupport", "userID", Me).GetProperty("Unread").GetInt32());

		Assert.True(Host.Execute("type SupportChat/Input My car is stuck"));
		Click("SupportChat/Send");
		EngineLoop.Run(0.2f);
		// Bubbles are listed oldest first: the answer, the player's message, then a later answer
		// after another wait.
		Assert.Equal(new[] { "How can we help?", "My car is stuck" }, SupportTexts());
		GameServer.ReplySupport(Me, "Support", "Try the reset button");
		EngineLoop.Run(5.5f);
		Assert.Equal(new[] { "How can we help?", "My car is stuck", "Try the reset button" }, SupportTexts());

		Click("SupportChat/Back");
		EngineLoop.Frame();
		Assert.Null(Find("SupportChat"));
		GameServer.ReplySupport(Me, "Support", "Anything else?");
		// After leaving the chat, a new answer brings the badge back with a count of 1.
		EngineLoop.Run(5.5f);
		Assert.True(badge.activeSelf);
		Assert.Equal("1", Text("SupportButton/Badge/Count"));
	}

	// The texts of the support bubbles shown, top to bottom.
	static string[] SupportTexts()
	{
		// Bubbles scaled to zero height are skipped; each text is read from its LeftToRight label.
		return Find("SupportChat/Messages").GetComponent<SupportChatView>().children
			.Where(icon => icon.transform.localScale.y > 0)
			.Select(icon => icon.LeftToRight.messageText.text).ToArray();
	}

	[Fact]
	public void InboxAsksToSignInShowsTheBanAndHidesItsPagesOffline()
	{
		Host.Boot();
		EngineLoop.Run(0.2f);
		// Sign-ins are counted first so the check below proves that opening the inbox while signed
		// out asks for exactly one more, without showing the inbox.
		int signIns = GameServer.Log.Count(page => page == "sign_in.jsp");
		Click("InboxButton");
		EngineLoop.Run(0.2f);
		Assert.False(InboxUIHandler.isVisible);
		Assert.Equal(signIns + 1, GameServer.Log.Count(page => page == "sign_in.jsp"));

		EngineLoop.Run(10.5f);
		// The server bans the player: the config fetched at the next sign-in tells it.
		GameServer.Ban(Me, "cheating", System.TimeSpan.FromHours(50));
		// The ban is only learned at a fresh sign-in; 50 hours are expected to show as "2 day(s)",
		// the whole days left.
		NetworkChecker.Instance.AskSignIn();
		EngineLoop.Run(0.2f);
		Click("InboxButton");
		Assert.False(InboxUIHandler.isVisible);
		Assert.Equal("You are banned (0): cheating\nTime left: 2 day(s)", Text("Messages/Ban/Label"));
		Click("Messages/Ban/OK");
		// An empty reason with zero time lifts the ban at the next sign-in, after which the inbox
		// opens on GlobalChat.
		GameServer.Ban(Me, string.Empty, System.TimeSpan.Zero);
		NetworkChecker.Instance.AskSignIn();
		EngineLoop.Run(0.2f);
		Click("InboxButton");
		Assert.True(Shown("GlobalChat"));
		Click("Inbox/Camera/Close");

		string server = ConfigFile.SERVER_URL;
		try
		{
			// Nothing answers on this loopback port, so the sign-in fails and the game counts as
			// offline: the inbox opens but shows none of its pages.
			ConfigFile.SERVER_URL = "http://127.0.0.1:1/";
			NetworkChecker.Instance.AskSignIn();
			EngineLoop.Run(0.2f);
			Assert.False(NetworkChecker.CheckInternetConnection());
			Click("InboxButton");
			Assert.True(InboxUIHandler.isVisible);
			foreach (string page in new[] { "GlobalChat", "InboxPage", "FriendsPage", "NewsPage", "NewsDetails", "SettingsPage", "ChatRoom" })
				Assert.False(Shown(page));
		}
		finally
		{
			// Restoring the URL and signing in again inside finally puts the game back online even
			// when a check inside the try fails.
			ConfigFile.SERVER_URL = server;
			NetworkChecker.Instance.AskSignIn();
			EngineLoop.Run(0.2f);
		}
		Assert.True(NetworkChecker.CheckInternetConnection());
	}

	[Fact]
	public void InboxPicksRequestsThenNewsThenGlobalChatAndReopensTheLastTab()
	{
		Boot(() =>
		{
			Rival("2000", "Rival");
			GameServer.RequestFriend("2000", Me);
			GameServer.AddNews("Winter cup", "Drift on snow this week.");
		});
		Click("InboxButton");
		// Open requests make FriendsPage the first tab; once they are gone, unread news makes it
		// NewsPage; once the news is read, GlobalChat.
		Assert.True(Shown("FriendsPage"));
		Click(RowOf("FriendsPage/Requests", "Rival") + "/Delete");
		EngineLoop.Run(0.2f);

		Click("InboxButton");
		Assert.True(Shown("NewsPage"));
		Assert.Equal("Winter cup", Text("NewsPage/List/Row1/label"));
		Click("NewsPage/List/Row1");
		Assert.False(Shown("NewsPage"));
		Assert.Equal("Drift on snow this week.", Text("NewsDetails/Message"));
		EngineLoop.Run(0.2f);
		// Opening the item and waiting marks the news read.
		Assert.Equal(0, InboxManager.instance.totalUnreadNewsCount);
		Click("Inbox/Camera/Back");
		Assert.True(Shown("NewsPage"));

		Click("InboxButton");
		Assert.True(Shown("GlobalChat"));
		// Picking NewsTab before closing is remembered, so the next opening shows NewsPage.
		Click("NewsTab");
		Click("Inbox/Camera/Close");
		Assert.False(InboxUIHandler.isVisible);
		Click("InboxButton");
		Assert.True(Shown("NewsPage"));
	}

	[Fact]
	public void PickingTheGlobalChatTabResetsTheChatViewsDrag()
	{
		Boot();
		Click("InboxButton");
		ChatView chat = Find("GlobalChat").GetComponent<ChatView>();
		chat.ClearView();
		Click("InboxTab");
		// A drag of 30 on the y axis is faked; returning to GlobalChatTab is expected to set y
		// back to 0.
		chat.transform.localPosition = new Vector3(0f, 30f, 0f);
		Click("GlobalChatTab");
		Assert.Equal(0f, chat.transform.localPosition.y);
	}

	[Fact]
	public void ABlockedPlayerFoundGetsTheNoticeAndADeletedChatLeavesTheInbox()
	{
		string token = null;
		Boot(() =>
		{
			token = Rival("2000", "Rival");
			Rival("4000", "Spammer");
			GameServer.Block(Me, "4000");
			Send("2000", token, Me, "First");
		});
		Click("InboxButton");
		Click("FriendsTab");
		Assert.True(Host.Execute("type FriendsPage/SearchInput spam"));
		Click("FriendsPage/Search");
		EngineLoop.Run(0.2f);
		Click(RowOf("FriendsPage/Found", "Spammer") + "/Message");
		// A blocked player found by search gets a notice instead of the message dialog.
		Assert.Equal("Spammer is blocked.", Text("Messages/UserIsBlocked/Label"));
		Assert.Null(Find("Messages/PrivateMessage"));
		Click("Messages/UserIsBlocked/OK");

		// The player replies, then deletes the whole conversation.
		Click("InboxTab");
		Click(RowOf("InboxPage/List", "Rival") + "/Chat");
		Assert.True(Host.Execute("type ChatRoom/Input Second"));
		Click("ChatRoom/Send");
		EngineLoop.Run(0.2f);
		Click("Inbox/Camera/Back");
		Click(RowOf("InboxPage/List", "Rival") + "/Delete");
		// Deleting asks for confirmation naming the player; after OK the row leaves the local
		// list, yet the server still holds both messages.
		Assert.Equal("Delete the chat with Rival?", Text("Messages/DeleteChat/Label"));
		Click("Messages/DeleteChat/OK");
		EngineLoop.Run(0.2f);
		Assert.Null(RowOf("InboxPage/List", "Rival"));
		Assert.Equal(new[] { "2000: First", Me + ": Second" }, MessagesOf("2000", token));
	}
}
