// Game server stand-in: the inbox (friends, friend requests, blocked players, private messages,
// news, the push-notification choice, the user search) and the support chat, and the pages that
// read and change them. What other players do that the game never posts (asking to be friends,
// blocking) and what the game's staff do (news, support replies) come through the methods below.
using System;
using System.Collections.Generic;
using System.Linq;

public static partial class GameServer
{
	class PrivateMessage
	{
		public string from, fromName, to, text;
		public long time;
		public bool read;
	}

	class NewsItem
	{
		public string id, title, message;
		public readonly HashSet<string> readBy = new HashSet<string>();
	}

	class SupportMessage
	{
		public string text, admin;
		public long time;
		public bool delivered;
	}

	static readonly List<PrivateMessage> privateMessages = new List<PrivateMessage>();
	// Pairs of player ids: friends (the smaller id first), asked (asker, asked), blocked (blocker,
	// blocked), and, for each player and partner, the time up to which the player deleted their chat.
	static readonly HashSet<Tuple<string, string>> friendships = new HashSet<Tuple<string, string>>();
	static readonly HashSet<Tuple<string, string>> friendRequests = new HashSet<Tuple<string, string>>();
	static readonly HashSet<Tuple<string, string>> blocks = new HashSet<Tuple<string, string>>();
	static readonly Dictionary<Tuple<string, string>, long> deletedUntil = new Dictionary<Tuple<string, string>, long>();
	static readonly Dictionary<string, int> pushStates = new Dictionary<string, int>();
	static readonly List<NewsItem> news = new List<NewsItem>();
	static readonly Dictionary<string, List<SupportMessage>> support = new Dictionary<string, List<SupportMessage>>();

	/// <summary>Seconds the game waits between its support-chat polls (the replies' NextUpdate).</summary>
	public static int SupportRefresh = 5;
	const int SearchLimit = 20;

	static void AddInboxPages()
	{
		Pages["inbox_sync.jsp"] = InboxSync;
		Pages["inbox_send.jsp"] = InboxSend;
		Pages["inbox_read.jsp"] = InboxRead;
		Pages["inbox_delete_chat.jsp"] = InboxDeleteChat;
		Pages["friend_accept.jsp"] = FriendAccept;
		Pages["friend_delete_request.jsp"] = FriendDeleteRequest;
		Pages["friend_unblock.jsp"] = FriendUnblock;
		Pages["news_read.jsp"] = NewsRead;
		Pages["push_state.jsp"] = PushState;
		Pages["user_search.jsp"] = UserSearch;
		Pages["info/UnreadSupport"] = UnreadSupport;
		Pages["info/PostSupport"] = PostSupport;
	}

	static void ResetInbox()
	{
		privateMessages.Clear();
		friendships.Clear();
		friendRequests.Clear();
		blocks.Clear();
		deletedUntil.Clear();
		pushStates.Clear();
		news.Clear();
		support.Clear();
		SupportRefresh = 5;
	}

	static Tuple<string, string> Pair(string a, string b)
	{
		return Tuple.Create(a, b);
	}

	static Tuple<string, string> Friends(string a, string b)
	{
		return string.CompareOrdinal(a, b) < 0 ? Pair(a, b) : Pair(b, a);
	}

	/// <summary>The player fromId asks the player toId to be friends.</summary>
	public static void RequestFriend(string fromId, string toId)
	{
		lock (sync)
			if (!friendships.Contains(Friends(fromId, toId)))
				friendRequests.Add(Pair(fromId, toId));
	}

	/// <summary>The player userId blocks the player blockedId.</summary>
	public static void Block(string userId, string blockedId)
	{
		lock (sync)
			blocks.Add(Pair(userId, blockedId));
	}

	/// <summary>Publishes a news item to every player.</summary>
	public static void AddNews(string title, string message)
	{
		lock (sync)
			news.Add(new NewsItem { id = "news" + (news.Count + 1), title = title, message = message });
	}

	/// <summary>The support staff (admin) answer the player userId.</summary>
	public static void ReplySupport(string userId, string admin, string message)
	{
		lock (sync)
			SupportThread(userId).Add(new SupportMessage { text = message, admin = admin, time = Now() });
	}

	static List<SupportMessage> SupportThread(string userId)
	{
		List<SupportMessage> thread;
		if (!support.TryGetValue(userId, out thread))
			support[userId] = thread = new List<SupportMessage>();
		return thread;
	}

	// The messages between the player and another that the player has not deleted.
	static IEnumerable<PrivateMessage> Conversation(string me, string other)
	{
		long until;
		deletedUntil.TryGetValue(Pair(me, other), out until);
		return privateMessages.Where(m => ((m.from == me && m.to == other) || (m.from == other && m.to == me)) && m.time > until);
	}

	// Everyone the player's inbox lists: friends, askers, blocked players and chat partners.
	static IEnumerable<string> Partners(string me)
	{
		var ids = new HashSet<string>();
		foreach (var f in friendships) if (f.Item1 == me) ids.Add(f.Item2); else if (f.Item2 == me) ids.Add(f.Item1);
		foreach (var r in friendRequests) if (r.Item2 == me) ids.Add(r.Item1);
		foreach (var b in blocks) if (b.Item1 == me) ids.Add(b.Item2);
		foreach (var m in privateMessages) if (m.from == me) ids.Add(m.to); else if (m.to == me) ids.Add(m.from);
		// A chat partner goes once the player has deleted the whole chat.
		return ids.Where(id => Find(id) != null && (friendships.Contains(Friends(me, id)) || friendRequests.Contains(Pair(id, me)) || blocks.Contains(Pair(me, id)) || Conversation(me, id).Any()));
	}

	static object InboxSync(Request request)
	{
		Player me = SignedIn(request, "accessToken");
		if (me == null)
			return Json(new { error = "not signed in" });
		var friends = new List<object>();
		var messages = new List<object>();
		foreach (string id in Partners(me.id))
		{
			Player other = Find(id);
			if (other == null)
				continue;
			List<PrivateMessage> chat = Conversation(me.id, id).OrderBy(m => m.time).ToList();
			List<PrivateMessage> received = chat.Where(m => m.from == id).ToList();
			friends.Add(new
			{
				friendID = other.id,
				name = other.name,
				isRequest = friendRequests.Contains(Pair(id, me.id)),
				isBlocked = blocks.Contains(Pair(me.id, id)),
				isOnline = Now() - other.lastHeartbeat < 2000L * HeartbeatRefresh,
				UnReadMessageCount = received.Count(m => !m.read),
				// The newest message of the conversation the row shows: deleting the chat goes up to it.
				lastNewMsgTime = chat.Count > 0 ? chat.Last().time.ToString() : string.Empty,
			});
			messages.AddRange(chat.Select(m => (object)new { userID = m.from, name = m.fromName, toID = m.to, message = m.text, time = m.time.ToString() }));
		}
		return Json(new
		{
			error = string.Empty,
			serverTime = Now(),
			pushState = pushStates.ContainsKey(me.id) ? pushStates[me.id] : 0,
			friends = friends,
			messages = messages,
			news = news.Select(n => new { id = n.id, title = n.title, message = n.message, isRead = n.readBy.Contains(me.id) }).ToArray(),
		});
	}

	static object InboxError(string error)
	{
		return Json(new { error = error });
	}

	static object InboxSend(Request request)
	{
		Player me = SignedIn(request, "accessToken");
		Player to = Find(request["toID"]);
		if (me == null || to == null)
			return InboxError(me == null ? "not signed in" : "unknown player");
		if (request["message"].Trim().Length == 0)
			return InboxError("empty message");
		if (blocks.Contains(Pair(to.id, me.id)) || blocks.Contains(Pair(me.id, to.id)))
			return InboxError(to.name + " is blocked");
		string name = request["name"].Length > 0 ? request["name"] : me.name;
		privateMessages.Add(new PrivateMessage { from = me.id, fromName = name, to = to.id, text = request["message"], time = Now() });
		return InboxError(string.Empty);
	}

	static object InboxRead(Request request)
	{
		Player me = SignedIn(request, "accessToken");
		if (me == null)
			return InboxError("not signed in");
		string from = request["friendID"];
		foreach (PrivateMessage m in privateMessages.Where(m => m.from == from && m.to == me.id))
			m.read = true;
		return InboxError(string.Empty);
	}

	// Deletes the player's side of the chat up to "time" (milliseconds); the other keeps theirs.
	static object InboxDeleteChat(Request request)
	{
		Player me = SignedIn(request, "accessToken");
		long time;
		if (me == null || !long.TryParse(request["time"], out time))
			return InboxError(me == null ? "not signed in" : "bad time");
		var pair = Pair(me.id, request["friendID"]);
		long until;
		deletedUntil.TryGetValue(pair, out until);
		deletedUntil[pair] = Math.Max(until, time);
		foreach (PrivateMessage m in privateMessages.Where(m => m.from == pair.Item2 && m.to == me.id && m.time <= time))
			m.read = true;
		return InboxError(string.Empty);
	}

	static object FriendAccept(Request request)
	{
		Player me = SignedIn(request, "accessToken");
		if (me == null)
			return InboxError("not signed in");
		string from = request["friendID"];
		if (!friendRequests.Remove(Pair(from, me.id)))
			return InboxError("no friend request from " + from);
		friendRequests.Remove(Pair(me.id, from));
		friendships.Add(Friends(me.id, from));
		return InboxError(string.Empty);
	}

	static object FriendDeleteRequest(Request request)
	{
		Player me = SignedIn(request, "accessToken");
		if (me == null)
			return InboxError("not signed in");
		return InboxError(friendRequests.Remove(Pair(request["friendID"], me.id)) ? string.Empty : "no friend request from " + request["friendID"]);
	}

	static object FriendUnblock(Request request)
	{
		Player me = SignedIn(request, "accessToken");
		if (me == null)
			return InboxError("not signed in");
		return InboxError(blocks.Remove(Pair(me.id, request["friendID"])) ? string.Empty : request["friendID"] + " is not blocked");
	}

	static object NewsRead(Request request)
	{
		Player me = SignedIn(request, "accessToken");
		NewsItem item = news.FirstOrDefault(n => n.id == request["newsID"]);
		if (me == null || item == null)
			return InboxError(me == null ? "not signed in" : "unknown news");
		item.readBy.Add(me.id);
		return InboxError(string.Empty);
	}

	static object PushState(Request request)
	{
		Player me = SignedIn(request, "accessToken");
		int state;
		if (me == null || !int.TryParse(request["state"], out state))
			return InboxError(me == null ? "not signed in" : "bad state");
		pushStates[me.id] = state;
		return InboxError(string.Empty);
	}

	// The players (the searcher aside) whose name holds the text, whatever its case.
	static object UserSearch(Request request)
	{
		Player me = SignedIn(request, "accessToken");
		string text = request["name"].Trim();
		if (me == null || text.Length == 0)
			return Json(new { error = me == null ? "not signed in" : "empty search", users = new object[0] });
		return Json(new
		{
			error = string.Empty,
			users = players.Values.Where(p => p != me && p.name != null && p.name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
				.OrderBy(p => p.name).Take(SearchLimit).Select(p => new { id = p.id, name = p.name, country = p.country }).ToArray(),
		});
	}

	// The staff's answers the player has not been shown yet.
	static object UnreadSupport(Request request)
	{
		List<SupportMessage> thread;
		int unread = support.TryGetValue(request["userID"], out thread) ? thread.Count(m => m.admin.Length > 0 && !m.delivered) : 0;
		return Json(new { Error = string.Empty, Unread = unread, NextUpdate = SupportRefresh });
	}

	// Keeps the player's message if one is posted, then answers with the thread from the "from"th
	// message on (all of it, with Reset, when the player holds more than there are).
	static object PostSupport(Request request)
	{
		string id = request["userID"];
		if (id.Length == 0)
			return Json(new { Error = "no user id", Messages = new object[0], NextUpdate = SupportRefresh, Reset = false });
		List<SupportMessage> thread = SupportThread(id);
		if (request["message"].Trim().Length > 0)
			thread.Add(new SupportMessage { text = request["message"], admin = string.Empty, time = Now() });
		int from;
		int.TryParse(request["from"], out from);
		bool reset = from > thread.Count || from < 0;
		List<SupportMessage> shown = thread.Skip(reset ? 0 : from).ToList();
		foreach (SupportMessage m in shown)
			m.delivered = true;
		return Json(new
		{
			Error = string.Empty,
			Messages = shown.Select(m => new { Message = m.text, Time = m.time.ToString(), AdminName = m.admin }).ToArray(),
			NextUpdate = SupportRefresh,
			Reset = reset,
		});
	}
}
