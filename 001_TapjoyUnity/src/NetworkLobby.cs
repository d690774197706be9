using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using LitJson;
using UnityEngine;

/// <summary>
/// The online lobby's state: the connection to Photon (in the best region), the rooms of the lobby
/// (Photon's list, or the game server's list of web rooms), the checks before joining one,
/// creating a race room, loading its level for all players, the ranking, the players' pings and
/// the game server's clock.
/// </summary>
public class NetworkLobby : Photon.MonoBehaviour
{
	/// <summary>
	/// A room of the lobby, read from its properties.
	/// </summary>
	public class Room
	{
		public string Name;
		public double Version;
		public string RoomType;
		public string Password;
		public bool SessionIsBlocked;
		public bool GameIsPlaying;
		public int PlayersCount;
		public int MaxPlayers;
	}

	public static NetworkLobby Instance;

	// The room being created is a pro-mode room.
	public static bool isPro;
	// The version of the online game: rooms of another version are not joined; -1 means offline.
	public static double version = 1.0;
	public static string photonVersion = "1.0";
	public static string DevicePlatform = Application.platform.ToString();
	// Rooms come from the game server's list instead of Photon's.
	public static bool UseWebRooms;
	// The web room last joined.
	public static WebRoomInfo WebRoom;
	// Which screen started the current online action; Photon's answers are for it only.
	public static string guiState = string.Empty;
	public static bool FindingBestRegion;
	public static bool EnableMultiplayerFixV0 = true;
	// Widths of the rank buckets that quick matches narrow the search to.
	public static int Range1 = 500;
	public static int Range2 = 1000;
	public static int Range3 = 2000;
	public static int FindMatchRangRetryCount = 5;
	// Photon cloud regions, by the region number the game server gives.
	public static readonly string[] RegionCodes = { "eu", "us", "asia", "jp", "au", "usw", "sa", "cae", "kr", "in" };

	public float pingTimeout = 2f;
	public float webRoomsInterval = 5f;
	public string state = "InitState";
	public List<string> IgnoreRooms = new List<string>();
	public List<Room> LanRooms = new List<Room>();

	static string region = RegionCodes[0];
	static Dictionary<string, int> regionPings = new Dictionary<string, int>();
	static List<WebRoomInfo> webRoomList = new List<WebRoomInfo>();
	static List<Action> webRoomsListeners = new List<Action>();
	static long serverOffset;
	Dictionary<string, int> playerPings = new Dictionary<string, int>();

	void Awake()
	{
		Instance = this;
		if (GetComponent<PhotonView>() == null)
			gameObject.AddComponent<PhotonView>();
	}

	void Start()
	{
		StartCoroutine("FindBestRegion");
	}

	#region Server time
	static long LocalTime()
	{
		return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
	}

	// The game server's clock in milliseconds: the local clock moved by the last offset fetched.
	public static long ServerTime
	{
		get { return LocalTime() + serverOffset; }
	}

	public static long ServerTimeSeconds
	{
		get { return ServerTime / 1000; }
	}

	public static IEnumerator getServerTime()
	{
		WWW www = new WWW(ConfigFile.SERVER_URL + "get_server_time.jsp");
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
			yield break;
		ServerTimeReply reply = JsonMapper.ToObject<ServerTimeReply>(www.text);
		if (string.IsNullOrEmpty(reply.error))
			serverOffset = reply.time - LocalTime();
	}
	#endregion

	#region Connection
	public static bool IsMultiplayer()
	{
		return PhotonNetwork.inRoom;
	}

	// Neither connected nor connecting.
	public static bool RequireConnection()
	{
		return PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated || PhotonNetwork.connectionStateDetailed == ClientState.Disconnected;
	}

	public static void Connect()
	{
		if (RequireConnection())
			PhotonNetwork.ConnectUsingSettings(photonVersion);
	}

	// Connects to the given region, leaving another region first.
	public static void Connect(string regionCode)
	{
		if (regionCode != region && !RequireConnection())
			PhotonNetwork.Disconnect();
		region = regionCode;
		Connect();
	}

	// Pings every region at once; those that answer in time get a signal strength, the fastest is
	// connected to.
	IEnumerator FindBestRegion()
	{
		FindingBestRegion = true;
		Ping[] pings = new Ping[RegionCodes.Length];
		for (int i = 0; i < RegionCodes.Length; i++)
			pings[i] = new Ping("app-" + RegionCodes[i] + ".exitgamescloud.com");
		float start = Time.realtimeSinceStartup;
		while (Array.Exists(pings, p => !p.isDone) && Time.realtimeSinceStartup - start < pingTimeout)
			yield return null;
		int best = int.MaxValue;
		for (int i = 0; i < RegionCodes.Length; i++)
		{
			if (!pings[i].isDone)
				continue;
			regionPings[RegionCodes[i]] = pings[i].time;
			if (pings[i].time < best)
			{
				best = pings[i].time;
				region = RegionCodes[i];
			}
		}
		FindingBestRegion = false;
	}

	// Photon's message: the connection ended (the exit button, or a lost connection). In an online
	// level the player goes back to the garage, as the offline exit does.
	void OnDisconnectedFromPhoton()
	{
		InitializeMultiplayerTimeTrialMode online = InitializeMultiplayerTimeTrialMode.instance;
		if (online != null && online.enabled)
			ProgressLoadingLevel.loadLevel(NetworkChecker.sceneToLoad);
	}

	// 3 bars under 100 ms, 2 under 200, 1 under 400, else (or unreached) none.
	public static int GetSignalStrength(string regionCode)
	{
		int ping;
		if (!regionPings.TryGetValue(regionCode, out ping))
			return 0;
		return ping < 100 ? 3 : ping < 200 ? 2 : ping < 400 ? 1 : 0;
	}
	#endregion

	#region Rooms
	static Hashtable Properties(RoomInfo room, WebRoomInfo webRoom)
	{
		if (room != null)
			return room.customProperties;
		if (webRoom != null)
			return webRoom.CreateOptions.CustomProperties;
		return new Hashtable();
	}

	public static bool IsRoomPasswordProtected(RoomInfo room, WebRoomInfo webRoom)
	{
		return !string.IsNullOrEmpty(Properties(room, webRoom)["room_password"] as string);
	}

	public static bool IsRoomPasswordEquals(RoomInfo room, WebRoomInfo webRoom, string password)
	{
		return (Properties(room, webRoom)["room_password"] as string ?? string.Empty) == (password ?? string.Empty);
	}

	public static bool IsRoomSoccer(RoomInfo room, WebRoomInfo webRoom)
	{
		return Properties(room, webRoom)["RoomType"] as string == "Soccer";
	}

	/// <summary>
	/// The lobby's rooms whose host's name (as the room publishes it) holds the filter, fullest first.
	/// </summary>
	public static void getSortedRoomsList(ref List<RoomInfo> rooms, string nameFilter = null)
	{
		rooms = new List<RoomInfo>(PhotonNetwork.GetRoomList());
		if (!string.IsNullOrEmpty(nameFilter))
			rooms.RemoveAll(r => HostName(r, null).IndexOf(nameFilter, StringComparison.OrdinalIgnoreCase) < 0);
		rooms.Sort((a, b) => a.playerCount != b.playerCount ? b.playerCount.CompareTo(a.playerCount) : string.CompareOrdinal(a.name, b.name));
	}

	public static void getSortedRoomsList(ref List<WebRoomInfo> rooms, string nameFilter = null)
	{
		rooms = new List<WebRoomInfo>(webRoomList);
		if (!string.IsNullOrEmpty(nameFilter))
			rooms.RemoveAll(r => HostName(null, r).IndexOf(nameFilter, StringComparison.OrdinalIgnoreCase) < 0);
		rooms.Sort((a, b) => a.ActorNr != b.ActorNr ? b.ActorNr.CompareTo(a.ActorNr) : string.CompareOrdinal(a.GameId, b.GameId));
	}

	static string HostName(RoomInfo room, WebRoomInfo webRoom)
	{
		return Properties(room, webRoom)["playerName"] as string ?? string.Empty;
	}

	// Photon's messages: the lobby's room list changed.
	void OnJoinedLobby()
	{
		OnReceivedRoomListUpdate();
	}

	void OnReceivedRoomListUpdate()
	{
		LanRooms.Clear();
		foreach (RoomInfo info in PhotonNetwork.GetRoomList())
		{
			Hashtable p = info.customProperties;
			Room room = new Room();
			room.Name = info.name;
			room.Version = p["version"] is double ? (double)p["version"] : 0;
			room.RoomType = p["RoomType"] as string ?? string.Empty;
			room.Password = p["room_password"] as string ?? string.Empty;
			room.SessionIsBlocked = p["sessionIsBlocked"] is bool && (bool)p["sessionIsBlocked"];
			room.GameIsPlaying = p["gameIsPlaying"] is bool && (bool)p["gameIsPlaying"];
			room.PlayersCount = p["PlayersCount"] is int ? (int)p["PlayersCount"] : info.playerCount;
			room.MaxPlayers = p["MaxPlayers"] is int ? (int)p["MaxPlayers"] : info.maxPlayers;
			LanRooms.Add(room);
		}
	}

	/// <summary>
	/// The listener is told each time the web room list comes from the game server; the list is
	/// fetched while anyone listens.
	/// </summary>
	public static void DoFetchingWebRooms(Action onUpdate)
	{
		if (!webRoomsListeners.Contains(onUpdate))
			webRoomsListeners.Add(onUpdate);
		if (webRoomsListeners.Count == 1 && Instance != null)
			Instance.StartCoroutine("FetchWebRooms");
	}

	public static void StopFetchingWebRooms(Action onUpdate)
	{
		webRoomsListeners.Remove(onUpdate);
		if (webRoomsListeners.Count == 0 && Instance != null)
			Instance.StopCoroutine("FetchWebRooms");
	}

	IEnumerator FetchWebRooms()
	{
		while (webRoomsListeners.Count > 0)
		{
			WWWForm form = new WWWForm();
			form.AddField("bundle", GameConfig.bundleIdentifier);
			WWW www = new WWW(ConfigFile.SERVER_URL + "get_web_rooms.jsp", form);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				JsonData reply = JsonMapper.ToObject(www.text);
				if (!reply.Keys.Contains("error") || string.IsNullOrEmpty((string)reply["error"]))
				{
					webRoomList = new List<WebRoomInfo>();
					if (reply.Keys.Contains("rooms"))
						for (int i = 0; i < reply["rooms"].Count; i++)
							webRoomList.Add(ToWebRoom(reply["rooms"][i]));
					foreach (Action listener in webRoomsListeners.ToArray())
						listener();
				}
			}
			yield return new WaitForSeconds(webRoomsInterval);
		}
	}

	static WebRoomInfo ToWebRoom(JsonData json)
	{
		WebRoomInfo room = new WebRoomInfo();
		room.GameId = (string)json["GameId"];
		room.ActorNr = (int)json["ActorNr"];
		room.Region = json.Keys.Contains("Region") ? (int)json["Region"] : 0;
		JsonData options = json["CreateOptions"];
		room.CreateOptions.MaxPlayers = (int)options["MaxPlayers"];
		if (options.Keys.Contains("CustomProperties"))
			foreach (string key in options["CustomProperties"].Keys)
			{
				JsonData value = options["CustomProperties"][key];
				room.CreateOptions.CustomProperties[key] = value == null ? null
					: value.IsBoolean ? (object)(bool)value
					: value.IsInt ? (object)(int)value
					: value.IsLong ? (object)(long)value
					: value.IsDouble ? (object)(double)value
					: (object)value.ToString();
			}
		return room;
	}

	/// <summary>
	/// Creates a race room on the track with the options the player chose, and waits until it is
	/// entered (or failed).
	/// </summary>
	public IEnumerator Create_Room(string track)
	{
		float rank = GameData.Current.rank;
		Hashtable properties = new Hashtable();
		properties["version"] = version;
		properties["gameTrack"] = track;
		// The soccer arena's room is a soccer room, whichever screen made it.
		properties["RoomType"] = track == "SoccerDrift" ? "Soccer" : PlayerPrefsWrapper.GetString("RoomType", string.Empty);
		properties["room_password"] = PlayerPrefsWrapper.GetString("room_password", string.Empty);
		properties["playerName"] = PhotonNetwork.playerName;
		properties["Country"] = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);
		properties["proMode"] = isPro;
		properties["hasClub"] = DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null;
		properties["sessionIsBlocked"] = false;
		properties["gameIsPlaying"] = false;
		properties["Full"] = false;
		properties["rank1"] = (int)(rank / Range1);
		properties["rank2"] = (int)(rank / Range2);
		properties["rank3"] = (int)(rank / Range3);

		RoomOptions options = new RoomOptions();
		options.maxPlayers = (byte)PlayerPrefsWrapper.GetInt("multiplayerMaxPlayers", 6);
		options.customRoomProperties = properties;
		if (!PhotonNetwork.CreateRoom(null, options, PhotonNetwork.lobby))
			yield break;
		state = "CreateRoom";
		while (PhotonNetwork.connectionStateDetailed == ClientState.Joining)
			yield return null;
	}
	#endregion

	#region Game
	// Sets the state and shows it to the room's players.
	public void NextState(string newState)
	{
		state = newState;
		Hashtable stateProperty = new Hashtable();
		stateProperty["state"] = newState;
		PhotonNetwork.player.SetCustomProperties(stateProperty);
		if (newState == "DoStartGame" && PhotonNetwork.isMasterClient)
		{
			string track = PhotonNetwork.room.customProperties["gameTrack"] as string;
			photonView.RPC("StartLevel", PhotonTargets.All, track, (float)PhotonNetwork.time);
		}
	}

	// The master client started the game: every player loads its level.
	[PunRPC]
	void StartLevel(string track, float startTime)
	{
		StartCoroutine(LoadLevel(track, 1, startTime));
	}

	/// <summary>
	/// Loads an online level under the level prefix (OnLevelLoaded follows); the player shows the
	/// game's start time to the room, and the master client marks its room as playing.
	/// </summary>
	public IEnumerator LoadLevel(string levelName, int levelPrefix, float startTime)
	{
		PhotonNetwork.SetLevelPrefix((short)levelPrefix);
		Hashtable started = new Hashtable();
		started["gameStarted"] = true;
		started["startTime"] = startTime;
		started["levelIsLoaded"] = false;
		PhotonNetwork.player.SetCustomProperties(started);
		if (PhotonNetwork.isMasterClient && PhotonNetwork.room != null)
		{
			Hashtable playing = new Hashtable();
			playing["gameIsPlaying"] = true;
			playing["gameTrack"] = levelName;
			PhotonNetwork.room.SetCustomProperties(playing);
		}
		state = "LoadLevel";
		ProgressLoadingMultiLevel.loadLevel(levelName);
		yield break;
	}

	// The online level is loaded: the other players learn it through the player's properties.
	public void OnLevelLoaded()
	{
		NextState("InGame");
		Hashtable loaded = new Hashtable();
		loaded["levelIsLoaded"] = true;
		PhotonNetwork.player.SetCustomProperties(loaded);
	}

	/// <summary>
	/// The room's players by score, lowest first (watchers score -1).
	/// </summary>
	public List<PhotonPlayer> GetRanking()
	{
		List<PhotonPlayer> players = new List<PhotonPlayer>(PhotonNetwork.playerList);
		players.Sort((a, b) => Score(a).CompareTo(Score(b)));
		return players;
	}

	static float Score(PhotonPlayer player)
	{
		object score = player.customProperties["score"];
		return score == null ? 0f : Convert.ToSingle(score);
	}

	// Each player tells everyone its ping.
	[PunRPC]
	void setPlayerPing(PhotonPlayer player, string playerName, int ping)
	{
		playerPings[playerName] = ping;
	}

	public int GetPlayerPing(PhotonPlayer player, string playerName)
	{
		int ping;
		return playerPings.TryGetValue(playerName, out ping) ? ping : 0;
	}
	#endregion
}
