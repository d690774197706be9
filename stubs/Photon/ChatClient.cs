// Photon stand-in (Photon Chat): ChatClient talks to a chat server held in this process; each client's callbacks reach its listener during its Service() call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.Chat
{
	public enum ChatState { Uninitialized, ConnectingToFrontEnd, ConnectedToFrontEnd, Disconnected }

	public class AuthenticationValues
	{
		public string UserId;
		public AuthenticationValues() { }
		public AuthenticationValues(string userId) { UserId = userId; }
	}

	public interface IChatClientListener
	{
		void OnConnected();
		void OnDisconnected();
		void OnChatStateChange(ChatState state);
		void OnGetMessages(string channelName, string[] senders, object[] messages);
		void OnPrivateMessage(string sender, object message, string channelName);
		void OnSubscribed(string[] channels, bool[] results);
		void OnUnsubscribed(string[] channels);
		void OnStatusUpdate(string user, int status, bool gotMessage, object message);
	}

	public class ChatChannel
	{
		public readonly string Name;
		public readonly List<string> Senders = new List<string>();
		public readonly List<object> Messages = new List<object>();

		internal ChatChannel(string name) { Name = name; }

		public int MessageCount { get { return Messages.Count; } }

		internal void Add(string sender, object message) { Senders.Add(sender); Messages.Add(message); }
	}

	public class ChatClient
	{
		// The game's ChatUserStatus values that the server itself deals in.
		const int Offline = 0, Invisible = 1, Online = 2;

		// The server: connected clients and each public channel's messages (sender, message).
		static readonly List<ChatClient> online = new List<ChatClient>();
		static readonly Dictionary<string, List<KeyValuePair<string, object>>> history = new Dictionary<string, List<KeyValuePair<string, object>>>();

		readonly IChatClientListener listener;
		readonly List<Action> inbox = new List<Action>();
		readonly HashSet<string> subscribed = new HashSet<string>();
		readonly HashSet<string> friends = new HashSet<string>();
		int status;
		object statusMessage;

		public readonly Dictionary<string, ChatChannel> PublicChannels = new Dictionary<string, ChatChannel>();
		public readonly Dictionary<string, ChatChannel> PrivateChannels = new Dictionary<string, ChatChannel>();
		public string UserId { get; private set; }
		public ChatState State { get; private set; }
		public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

		public ChatClient(IChatClientListener listener) { this.listener = listener; }

		/// <summary>
		/// appId and appVersion are ignored in this stub, and no network is used: the connection
		/// always succeeds on the next Service. Photon Chat uses the app id to reach its servers.
		/// </summary>
		public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
		{
			if (State == ChatState.ConnectingToFrontEnd || CanChat) return false;
			UserId = authValues != null && !string.IsNullOrEmpty(authValues.UserId) ? authValues.UserId : Guid.NewGuid().ToString();
			State = ChatState.ConnectingToFrontEnd;
			inbox.Add(() =>
			{
				if (State != ChatState.ConnectingToFrontEnd) return;
				State = ChatState.ConnectedToFrontEnd;
				online.Add(this);
				listener.OnChatStateChange(State);
				listener.OnConnected();
				Announce(Online, null, false);
			});
			return true;
		}

		// Hands the client what the server sent since the last call.
		public void Service()
		{
			var batch = inbox.ToArray();
			inbox.Clear();
			foreach (var answer in batch) answer();
		}

		public void Disconnect()
		{
			if (State == ChatState.Uninitialized || State == ChatState.Disconnected) return;
			if (online.Remove(this)) Announce(Offline, null, false);
			subscribed.Clear();
			State = ChatState.Disconnected;
			inbox.Clear();
			inbox.Add(() => { listener.OnChatStateChange(State); listener.OnDisconnected(); });
		}

		// Subscribes at once; the answer and the last messagesFromHistory messages of each channel come with the next Service.
		public bool Subscribe(string[] channels, int messagesFromHistory = 0)
		{
			if (!CanChat || channels == null) return false;
			subscribed.UnionWith(channels);
			// A negative messagesFromHistory gives no past messages in this stub, because the
			// count to skip then exceeds the history. In Photon Chat, -1 asks for all available
			// history.
			var past = channels.Distinct().ToDictionary(c => c, c => History(c).Skip(Math.Max(0, History(c).Count - messagesFromHistory)).ToArray());
			inbox.Add(() =>
			{
				foreach (string c in channels) Channel(PublicChannels, c);
				// In this stub every channel is reported as subscribed. In Photon Chat the results
				// array can hold false for a channel the server refused.
				listener.OnSubscribed(channels, channels.Select(c => true).ToArray());
				foreach (var kv in past.Where(p => p.Value.Length > 0))
				{
					foreach (var m in kv.Value) PublicChannels[kv.Key].Add(m.Key, m.Value);
					listener.OnGetMessages(kv.Key, kv.Value.Select(m => m.Key).ToArray(), kv.Value.Select(m => m.Value).ToArray());
				}
			});
			return true;
		}

		public bool Unsubscribe(string[] channels)
		{
			if (!CanChat || channels == null) return false;
			subscribed.ExceptWith(channels);
			inbox.Add(() =>
			{
				foreach (string c in channels) PublicChannels.Remove(c);
				listener.OnUnsubscribed(channels);
			});
			return true;
		}

		// Every client of this process subscribed to the channel (the sender too) gets the message.
		public bool PublishMessage(string channelName, object message)
		{
			if (!CanChat || !subscribed.Contains(channelName)) return false;
			string sender = UserId;
			History(channelName).Add(new KeyValuePair<string, object>(sender, message));
			foreach (var c in online.Where(c => c.subscribed.Contains(channelName)).ToArray())
			{
				var to = c;
				to.inbox.Add(() =>
				{
					Channel(to.PublicChannels, channelName).Add(sender, message);
					to.listener.OnGetMessages(channelName, new[] { sender }, new[] { message });
				});
			}
			return true;
		}

		// The clients whose user id is the target get the message, and so does the sender.
		public bool SendPrivateMessage(string target, object message)
		{
			if (!CanChat || string.IsNullOrEmpty(target)) return false;
			string sender = UserId, channelName = sender + ":" + target;
			foreach (var c in online.Where(c => c.UserId == target || c == this).ToArray())
			{
				var to = c;
				to.inbox.Add(() =>
				{
					Channel(to.PrivateChannels, channelName).Add(sender, message);
					to.listener.OnPrivateMessage(sender, message, channelName);
				});
			}
			return true;
		}

		// The friends already online are reported with the next Service.
		public bool AddFriends(string[] friends)
		{
			if (!CanChat || friends == null) return false;
			this.friends.UnionWith(friends);
			foreach (var f in online.Where(c => friends.Contains(c.UserId) && c.status != Offline && c.status != Invisible).ToArray())
			{
				var friend = f;
				inbox.Add(() => listener.OnStatusUpdate(friend.UserId, friend.status, friend.statusMessage != null, friend.statusMessage));
			}
			return true;
		}

		public bool RemoveFriends(string[] friends)
		{
			if (!CanChat || friends == null) return false;
			this.friends.ExceptWith(friends);
			return true;
		}

		public bool SetOnlineStatus(int status) { return SetOnlineStatus(status, null, false); }
		public bool SetOnlineStatus(int status, object message) { return SetOnlineStatus(status, message, true); }

		bool SetOnlineStatus(int status, object message, bool withMessage)
		{
			if (!CanChat) return false;
			this.status = status;
			if (withMessage) statusMessage = message;
			Announce(status, message, withMessage);
			return true;
		}

		// Tells the clients that count this user as a friend; an invisible user looks offline.
		void Announce(int newStatus, object message, bool gotMessage)
		{
			status = newStatus;
			int shown = newStatus == Invisible ? Offline : newStatus;
			string user = UserId;
			foreach (var c in online.Where(c => c != this && c.friends.Contains(user)).ToArray())
			{
				var to = c;
				to.inbox.Add(() => to.listener.OnStatusUpdate(user, shown, gotMessage, message));
			}
		}

		static ChatChannel Channel(Dictionary<string, ChatChannel> channels, string name)
		{
			ChatChannel ch;
			if (!channels.TryGetValue(name, out ch)) channels[name] = ch = new ChatChannel(name);
			return ch;
		}

		static List<KeyValuePair<string, object>> History(string channel)
		{
			List<KeyValuePair<string, object>> h;
			if (!history.TryGetValue(channel, out h)) history[channel] = h = new List<KeyValuePair<string, object>>();
			return h;
		}

		internal static void ResetServer()
		{
			online.Clear();
			history.Clear();
		}
	}
}
