// Photon stand-in (PUN 1.x): PhotonNetwork plays the client of an in-process cloud, stepped by the frame loop; its answers come as callbacks sent to every GameObject.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnected }

public enum PhotonTargets { All, Others }

// Only referenced by a field of the game's; pinging regions has no meaning in this process.
public class PhotonPingManager { }

public class RoomOptions
{
	public byte maxPlayers;
	public Hashtable customRoomProperties;
}

public static class PhotonNetwork
{
	public static TypedLobby lobby = new TypedLobby();

	static ClientState state = ClientState.PeerCreated;
	static ClientState stateBeforeJoin;
	static Room joined;
	static PhotonPlayer local = new PhotonPlayer(string.Empty);
	static short levelPrefix;
	static int lastViewId;
	static readonly List<GameObject> instantiated = new List<GameObject>();
	static readonly List<Action> pending = new List<Action>();
	static PhotonStepper stepper;

	public static ClientState connectionStateDetailed { get { return state; } }
	public static bool connected { get { return state != ClientState.PeerCreated && state != ClientState.Disconnected && state != ClientState.ConnectingToMasterserver; } }
	public static bool inRoom { get { return state == ClientState.Joined; } }
	public static Room room { get { return inRoom ? joined : null; } }
	public static PhotonPlayer player { get { return local; } }
	public static string playerName { get { return local.name; } set { local.name = value; } }
	public static PhotonPlayer[] playerList { get { return inRoom ? joined.players.ToArray() : new PhotonPlayer[0]; } }
	public static PhotonPlayer masterClient { get { return inRoom ? joined.master : null; } }
	public static bool isMasterClient { get { return inRoom && joined.master == local; } }
	internal static short currentLevelPrefix { get { return levelPrefix; } }

	// Server time: the virtual clock of the frame loop.
	public static double time { get { return Time.realtimeSinceStartup; } }
	public static int TimeInMilliSeconds { get { return (int)(Time.realtimeSinceStartup * 1000f); } }

	// Every request is answered on the next frame.
	public static int GetPing() { return (int)(EngineLoop.FrameSeconds * 1000f); }

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings: already connected or connecting (" + state + ").");
			return false;
		}
		state = ClientState.ConnectingToMasterserver;
		Post(() =>
		{
			if (state != ClientState.ConnectingToMasterserver) return;
			state = ClientState.ConnectedToMaster;
			Send("OnConnectedToPhoton", null);
			Send("OnConnectedToMaster", null);
			Post(EnterLobby);
		});
		return true;
	}

	static void EnterLobby()
	{
		if (state != ClientState.ConnectedToMaster) return;
		state = ClientState.JoinedLobby;
		Send("OnJoinedLobby", null);
		Send("OnReceivedRoomListUpdate", null);
	}

	public static void Disconnect()
	{
		if (state == ClientState.PeerCreated || state == ClientState.Disconnected) return;
		bool wasInRoom = joined != null;
		LeaveJoined();
		state = ClientState.Disconnected;
		pending.Clear();
		Post(() =>
		{
			if (wasInRoom) Send("OnLeftRoom", null);
			Send("OnDisconnectedFromPhoton", null);
		});
	}

	public static RoomInfo[] GetRoomList()
	{
		if (state != ClientState.JoinedLobby) return new RoomInfo[0];
		return PhotonCloud.rooms.Where(r => r.lobby == lobby).ToArray();
	}

	public static bool JoinRoom(string roomName)
	{
		return StartJoin("JoinRoom", () =>
		{
			var r = PhotonCloud.rooms.FirstOrDefault(x => x.name == roomName);
			if (r == null) JoinFailed("OnPhotonJoinRoomFailed", "Game '" + roomName + "' does not exist.");
			else if (r.full) JoinFailed("OnPhotonJoinRoomFailed", "Game '" + roomName + "' is full.");
			else Enter(r, false);
		});
	}

	// Joins a room of the lobby with room to spare, the wanted size (0: any) and the expected properties; FillRoom takes the fullest.
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers)
	{
		var inLobby = typedLobby ?? lobby;
		return StartJoin("JoinRandomRoom", () =>
		{
			var r = PhotonCloud.rooms
				.Where(x => x.lobby == inLobby && !x.full && (expectedMaxPlayers == 0 || x.maxPlayers == expectedMaxPlayers) && x.customProperties.Matches(expectedCustomRoomProperties))
				.OrderByDescending(x => x.playerCount).FirstOrDefault();
			if (r == null) JoinFailed("OnPhotonRandomJoinFailed", "No match found.");
			else Enter(r, false);
		});
	}

	// Opens a room (named by the cloud when no name is given) and enters it as its master client.
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		var options = roomOptions ?? new RoomOptions();
		var inLobby = typedLobby ?? lobby;
		return StartJoin("CreateRoom", () =>
		{
			string n = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
			if (PhotonCloud.rooms.Any(x => x.name == n)) { JoinFailed("OnPhotonCreateRoomFailed", "A game named '" + n + "' already exists."); return; }
			var r = new Room { name = n, maxPlayers = options.maxPlayers, lobby = inLobby };
			if (options.customRoomProperties != null) r.customProperties.Merge(options.customRoomProperties);
			PhotonCloud.rooms.Add(r);
			Enter(r, true);
		});
	}

	static bool StartJoin(string operation, Action answer)
	{
		if (state != ClientState.JoinedLobby && state != ClientState.ConnectedToMaster)
		{
			Debug.LogError(operation + " failed: the client is not on the master server (" + state + ").");
			return false;
		}
		stateBeforeJoin = state;
		state = ClientState.Joining;
		Post(() => { if (state == ClientState.Joining) answer(); });
		return true;
	}

	static void JoinFailed(string callback, string message)
	{
		state = stateBeforeJoin;
		Send(callback, new object[] { (short)-1, message });
	}

	static void Enter(Room r, bool created)
	{
		r.Add(local);
		joined = r;
		state = ClientState.Joined;
		if (created) Send("OnCreatedRoom", null);
		Send("OnJoinedRoom", null);
	}

	public static bool LeaveRoom()
	{
		if (!inRoom)
		{
			Debug.LogWarning("LeaveRoom: not in a room (" + state + ").");
			return false;
		}
		state = ClientState.Leaving;
		Post(() =>
		{
			if (state != ClientState.Leaving) return;
			LeaveJoined();
			state = ClientState.ConnectedToMaster;
			Send("OnLeftRoom", null);
			Post(EnterLobby);
		});
		return true;
	}

	// Out of the room; what this client instantiated there is cleaned up.
	static void LeaveJoined()
	{
		if (joined != null) joined.Remove(local);
		joined = null;
		foreach (var go in instantiated) if (go != null) DestroyEverywhere(go);
		instantiated.Clear();
	}

	// The master client disconnects another client's player from its room.
	public static void CloseConnection(PhotonPlayer kickPlayer)
	{
		if (!isMasterClient || kickPlayer == null || kickPlayer == local || !joined.players.Contains(kickPlayer))
		{
			Debug.LogError("CloseConnection: only the master client may disconnect another player of its room.");
			return;
		}
		PhotonCloud.RemovePlayer(joined, kickPlayer);
	}

	public static void SetLevelPrefix(short prefix) { levelPrefix = prefix; }

	// No RPC is ever buffered here (no buffered target is used), so none is left to remove.
	public static void RemoveRPCs(PhotonPlayer targetPlayer) { }

	// Loads the prefab from Resources, clones it and gives its views ids owned by the local player.
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		if (!inRoom)
		{
			Debug.LogError("PhotonNetwork.Instantiate '" + prefabName + "' failed: the client is not in a room.");
			return null;
		}
		var go = Spawn(prefabName, position, rotation, group, local, null, null);
		if (go != null) instantiated.Add(go);
		return go;
	}

	// Clones the prefab with its views owned by owner and held by client (null: this client), under the given ids or new ones.
	internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int group, PhotonPlayer owner, PhotonPlayer client, int[] ids)
	{
		var prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null || prefab.GetComponentsInChildren<PhotonView>(true).Length == 0)
		{
			Debug.LogError("PhotonNetwork.Instantiate '" + prefabName + "' failed: no prefab with a PhotonView in Resources.");
			return null;
		}
		// The prefab's views carry the new ids and owner while it is cloned, so the clone has them from Awake on.
		var views = prefab.GetComponentsInChildren<PhotonView>(true);
		var kept = views.Select(v => new { v.viewID, v.ownerPlayer, v.client, v.group, v.prefabName }).ToArray();
		for (int i = 0; i < views.Length; i++)
		{
			views[i].viewID = ids != null ? ids[i] : owner.actor * 1000 + 1 + lastViewId++ % 999;
			views[i].ownerPlayer = owner;
			views[i].client = client;
			views[i].group = group;
			views[i].prefabName = prefabName;
		}
		var go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		for (int i = 0; i < views.Length; i++)
		{
			views[i].viewID = kept[i].viewID;
			views[i].ownerPlayer = kept[i].ownerPlayer;
			views[i].client = kept[i].client;
			views[i].group = kept[i].group;
			views[i].prefabName = kept[i].prefabName;
		}
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	public static void Destroy(PhotonView targetView)
	{
		if (targetView == null) { Debug.LogError("PhotonNetwork.Destroy: the view is null."); return; }
		Destroy(targetView.gameObject);
	}

	// Only the owner (or the master client, for scene objects) may destroy a networked object; it goes on every client.
	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null) { Debug.LogError("PhotonNetwork.Destroy: the object is null."); return; }
		var view = targetGo.GetComponent<PhotonView>();
		if (view == null)
		{
			Debug.LogError("PhotonNetwork.Destroy: " + targetGo.name + " has no PhotonView.");
			return;
		}
		if (!view.isMine)
		{
			Debug.LogError("PhotonNetwork.Destroy: " + targetGo.name + " is not owned by this client.");
			return;
		}
		instantiated.Remove(targetGo);
		DestroyEverywhere(targetGo);
	}

	// The object and the copies the other clients hold of it.
	static void DestroyEverywhere(GameObject go)
	{
		var ids = go.GetComponentsInChildren<PhotonView>(true).Select(v => v.viewID).Where(id => id != 0).ToArray();
		foreach (PhotonView copy in UnityEngine.Object.FindObjectsOfType(typeof(PhotonView)))
			if (copy != null && ids.Contains(copy.viewID) && copy.transform.root.gameObject != go) UnityEngine.Object.Destroy(copy.transform.root.gameObject);
		UnityEngine.Object.Destroy(go);
	}

	// Queues an answer of the cloud for the client's next step.
	internal static void Post(Action answer)
	{
		pending.Add(answer);
		if (stepper == null)
		{
			var go = new GameObject("PhotonMono");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			stepper = go.AddComponent<PhotonStepper>();
		}
	}

	// Sends a callback to every MonoBehaviour of every active GameObject.
	internal static void Send(string callback, object value)
	{
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			if (go != null && go.transform.parent == null) go.BroadcastMessage(callback, value, SendMessageOptions.DontRequireReceiver);
	}

	internal static void Step()
	{
		var batch = pending.ToArray();
		pending.Clear();
		foreach (var answer in batch) answer();
		if (inRoom) PhotonView.SerializeViews();
	}

	internal static void Reset()
	{
		state = ClientState.PeerCreated;
		joined = null;
		local = new PhotonPlayer(string.Empty);
		levelPrefix = 0;
		lastViewId = 0;
		instantiated.Clear();
		pending.Clear();
		lobby = new TypedLobby();
		PhotonView.nextSerialize = 0;
	}
}

// The client's network loop: answers the queued requests each frame.
internal class PhotonStepper : UnityEngine.MonoBehaviour
{
	void Update() { PhotonNetwork.Step(); }
}
