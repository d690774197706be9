// Photon stand-in (PUN 1.x): players, rooms and the custom-property table, kept by the in-process cloud (PhotonCloud).
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
	// A dictionary whose indexer answers null for a missing key.
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object v; return key != null && TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}

		// Applies changes: a null value removes its key.
		internal void Merge(Hashtable changes)
		{
			foreach (var kv in changes)
				if (kv.Value == null) Remove(kv.Key); else base[kv.Key] = kv.Value;
		}

		// True when every expected key holds an equal value here.
		internal bool Matches(Hashtable expected)
		{
			return expected == null || expected.All(kv => Equals(this[kv.Key], kv.Value));
		}
	}
}

public class PhotonPlayer
{
	public string name;
	public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
	internal int actor = -1;
	internal Room room;

	internal PhotonPlayer(string name) { this.name = name; }

	public bool isMasterClient { get { return room != null && room.master == this; } }

	// Merges the properties (null removes a key) unless an expected value differs; in a room the change is announced.
	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet, ExitGames.Client.Photon.Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null || !customProperties.Matches(expectedValues)) return;
		customProperties.Merge(propertiesToSet);
		if (room != null && room.players.Contains(PhotonNetwork.player))
		{
			var changed = new ExitGames.Client.Photon.Hashtable();
			changed.Merge(propertiesToSet);
			PhotonNetwork.Post(() => PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", new object[] { this, changed }));
		}
	}
}

public class RoomInfo
{
	public string name;
	public byte maxPlayers;
	public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();

	public int playerCount { get { return players.Count; } }
	internal bool full { get { return maxPlayers > 0 && players.Count >= maxPlayers; } }
}

public class Room : RoomInfo
{
	internal TypedLobby lobby;
	internal int nextActor = 1;

	// The player with the lowest actor number leads the room.
	internal PhotonPlayer master { get { return players.OrderBy(p => p.actor).FirstOrDefault(); } }

	internal PhotonPlayer Add(PhotonPlayer p)
	{
		p.actor = nextActor++;
		p.room = this;
		players.Add(p);
		PhotonCloud.RoomListChanged();
		return p;
	}

	// Takes the player out; an empty room closes.
	internal void Remove(PhotonPlayer p)
	{
		players.Remove(p);
		p.room = null;
		p.actor = -1;
		if (players.Count == 0) PhotonCloud.rooms.Remove(this);
		PhotonCloud.RoomListChanged();
	}

	// Merges the properties (null removes a key) unless an expected value differs; the change is announced to the room and the lobby.
	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet, ExitGames.Client.Photon.Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null || !customProperties.Matches(expectedValues)) return;
		customProperties.Merge(propertiesToSet);
		var changed = new ExitGames.Client.Photon.Hashtable();
		changed.Merge(propertiesToSet);
		if (PhotonNetwork.room == this) PhotonNetwork.Post(() => PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", changed));
		PhotonCloud.RoomListChanged();
	}
}

public class TypedLobby { }

public enum MatchmakingMode { FillRoom }

/// <summary>The cloud's side, for the host and the tests: the rooms on the server and the players of other clients in them.</summary>
public static class PhotonCloud
{
	internal static readonly List<Room> rooms = new List<Room>();
	static bool listPosted;

	/// <summary>Opens a room held by players of other clients (the first named leads it).</summary>
	public static Room CreateRoom(string name, byte maxPlayers, ExitGames.Client.Photon.Hashtable customProperties, params string[] playerNames)
	{
		var room = new Room { name = name, maxPlayers = maxPlayers, lobby = PhotonNetwork.lobby };
		if (customProperties != null) room.customProperties.Merge(customProperties);
		rooms.Add(room);
		foreach (string n in playerNames) room.Add(new PhotonPlayer(n));
		RoomListChanged();
		return room;
	}

	/// <summary>A player of another client enters the room.</summary>
	public static PhotonPlayer AddPlayer(Room room, string name)
	{
		var p = room.Add(new PhotonPlayer(name));
		if (PhotonNetwork.room == room) PhotonNetwork.Post(() => PhotonNetwork.Send("OnPhotonPlayerConnected", p));
		return p;
	}

	/// <summary>A player of another client leaves the room; if it led the room, the lead passes on.</summary>
	public static void RemovePlayer(Room room, PhotonPlayer player)
	{
		var master = room.master;
		room.Remove(player);
		if (PhotonNetwork.room != room) return;
		var newMaster = room.master;
		PhotonNetwork.Post(() => PhotonNetwork.Send("OnPhotonPlayerDisconnected", player));
		if (master == player) PhotonNetwork.Post(() => PhotonNetwork.Send("OnMasterClientSwitched", newMaster));
	}

	/// <summary>
	/// The copy that the client of another player of the room holds of a networked object: made from
	/// the same prefab with the same view ids and owner, it reads the owner's stream and runs the RPCs
	/// sent to that client.
	/// </summary>
	public static UnityEngine.GameObject Copy(UnityEngine.GameObject networked, PhotonPlayer client)
	{
		var views = networked.GetComponentsInChildren<PhotonView>(true);
		return PhotonNetwork.Spawn(views[0].prefabName, networked.transform.position, networked.transform.rotation, views[0].group, views[0].owner, client == PhotonNetwork.player ? null : client, views.Select(v => v.viewID).ToArray());
	}

	/// <summary>A player of another client instantiates over the network: this client gets its copy, owned by that player.</summary>
	public static UnityEngine.GameObject Instantiate(PhotonPlayer player, string prefabName, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
	{
		return PhotonNetwork.Spawn(prefabName, position, rotation, 0, player, null, null);
	}

	/// <summary>Empties the cloud: no rooms, no chat, the local client disconnected with a fresh player.</summary>
	public static void Reset()
	{
		rooms.Clear();
		listPosted = false;
		PhotonNetwork.Reset();
		ExitGames.Client.Photon.Chat.ChatClient.ResetServer();
	}

	// Clients in the lobby get the new room list on their next step.
	internal static void RoomListChanged()
	{
		if (listPosted || PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby) return;
		listPosted = true;
		PhotonNetwork.Post(() =>
		{
			listPosted = false;
			if (PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby) PhotonNetwork.Send("OnReceivedRoomListUpdate", null);
		});
	}
}
