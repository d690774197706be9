// The start: plays the engine's part. It registers the views, creates the boot objects with the
// game's managers, loads the first scene and runs frames; lines on standard input stand for the
// player's input.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Host
{
	public static void Boot()
	{
		GameServer.Start(ConfigFile.SERVER_URL);
		Levels.Register();
		Prefabs.Register();
		var boot = new GameObject("_Boot");
		boot.AddComponent<NetworkChecker>();
		boot.AddComponent<AudioSource>();
		boot.AddComponent<Manager>();
		boot.AddComponent<GuiManager>();
		boot.AddComponent<NetworkLobby>();
		boot.AddComponent<InboxManager>();
		boot.AddComponent<ChatManager>();
		boot.AddComponent<DriftClubManager>();
		boot.AddComponent<ChatFilter>();
		boot.AddComponent<RamadanManager>();
		new GameObject("DownloadManager").AddComponent<DownloadManager>();
		Object.DontDestroyOnLoad(boot);
		var services = new GameObject("_Services");
		services.AddComponent<AdManager>();
		services.AddComponent<InitializeAdColony>();
		services.AddComponent<TapjoyUnity.Internal.TapjoyUnityInit>();
		services.AddComponent<RecorderControl>();
		services.AddComponent<MoreGames>();
		Object.DontDestroyOnLoad(services);
		new GameObject("CrashLog").AddComponent<CrashLog>();
		// The boot scene's requests are answered before the garage loads: the sign-in (a frame for
		// the request, one for the reply), which the heartbeat and the game data's upload wait for,
		// and the event schedule that follows the Ramadan flag.
		EngineLoop.Frame();
		EngineLoop.Frame();
		boot.AddComponent<PlayerHeartbeat>();
		boot.AddComponent<ValidateScores>();
		EngineLoop.Frame();
		Application.LoadLevel(NetworkChecker.sceneToLoad);
		EngineLoop.Frame();
	}

	/// <summary>Carries out one line of input; false when the game should end.</summary>
	public static bool Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		string arg = words.Length > 1 ? words[1] : null, rest = words.Length > 2 ? words[2] : null;
		switch (words[0])
		{
			case "quit":
				return false;
			case "wait":
				EngineLoop.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "load":
				Application.LoadLevel(line.Trim().Substring(4).Trim());
				EngineLoop.Frame();
				break;
			case "key":
				var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
				Input.Press(key);
				EngineLoop.Frame();
				Input.Release(key);
				EngineLoop.Frame();
				break;
			case "hold":
				int last = line.Trim().LastIndexOf(' ');
				if (last < 5) break;
				Hold(line.Trim().Substring(5, last - 5).Trim(), float.Parse(line.Trim().Substring(last + 1), System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "click":
				var clicked = Target(line.Trim().Substring(5).Trim(), true);
				if (clicked == null) break;
				UICamera.selectedObject = clicked;
				clicked.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				clicked.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				clicked.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				EngineLoop.Frame();
				break;
			case "type":
				var typed = Target(arg, true);
				var input = typed == null ? null : typed.GetComponent<UIInput>();
				if (input == null) { Console.WriteLine("no input " + arg); break; }
				input.text = rest ?? string.Empty;
				typed.SendMessage("OnSubmit", input.text, SendMessageOptions.DontRequireReceiver);
				EngineLoop.Frame();
				break;
			case "send":
				var receiver = Target(arg);
				if (receiver == null || rest == null) break;
				string[] message = rest.Split(new[] { ' ' }, 2);
				if (Array.IndexOf(Sendable, message[0]) < 0) { Console.WriteLine("can't send " + message[0] + ": only the engine's messages are sent"); break; }
				object value = message.Length > 1 ? Argument(message[1]) : null;
				if (message[0].StartsWith("OnCollision") && value is Collider) value = new Collision { collider = (Collider)value };
				receiver.SendMessage(message[0], value, SendMessageOptions.DontRequireReceiver);
				EngineLoop.Frame();
				break;
			case "slide":
				var slid = Target(arg, true);
				var slider = slid == null ? null : slid.GetComponent<UISlider>();
				if (slider == null) { Console.WriteLine("no slider " + arg); break; }
				slider.sliderValue = float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
				EngineLoop.Frame();
				break;
			case "online":
				Online(arg, rest);
				break;
			case "player":
				Player(line.Trim().Substring(6).Trim());
				break;
			case "leave":
				Leave(line.Trim().Substring(5).Trim());
				break;
			case "labels":
				// A label scaled to nothing (a collapsed row) isn't drawn.
				foreach (var label in Object.FindObjectsOfType<UILabel>())
					if (Shown(label.gameObject))
						Console.WriteLine(PathOf(label.transform) + ": " + label.text);
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
		return true;
	}

	// Joins an online game as the lobby's screens do. Connected to the lobby, it joins the first
	// listed room on the track of that type ("Free" a hangout, the soccer arena's room, else a cone
	// race) through RoomJoiner, with its checks, password and token ("watch" joins it as a watcher);
	// with none listed it opens one with the lobby's Create_Room and loads the track for it, as quick
	// play does. Frames run until the online game runs in the level (five seconds at most).
	static void Online(string track, string type)
	{
		if (track == null) return;
		if (PhotonNetwork.inRoom) { Console.WriteLine("already in a room"); return; }
		if (track == Levels.SoccerLevel && !ToggleUnlockButton.SoccerArena) { GuiManager.ShowYouDontHaveSoccerArena(); return; }
		// What the online menu sets on opening.
		PhotonNetwork.playerName = PlayerPrefsWrapper.GetString("playerName", "guest" + UnityEngine.Random.Range(0, 999));
		PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;
		NetworkLobby.guiState = "PhotonStartMultiPlayer";
		NetworkLobby.Connect();
		for (int i = 0; i < 100 && PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby; i++) EngineLoop.Frame();
		string roomType = track == Levels.SoccerLevel ? "Soccer" : type == "Free" ? "Free" : string.Empty;
		var room = Array.Find(PhotonNetwork.GetRoomList(), r => track.Equals(r.customProperties["gameTrack"]) && roomType.Equals(r.customProperties["RoomType"] ?? string.Empty));
		if (room != null)
			RoomJoiner.Join(room, null, type == "watch");
		else if (type == "watch") { Console.WriteLine("no game to watch on " + track); return; }
		else
		{
			PlayerPrefsWrapper.SetString("RoomType", roomType);
			NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.Create_Room(track));
			for (int i = 0; i < 100 && PhotonNetwork.connectionStateDetailed != ClientState.Joined; i++) EngineLoop.Frame();
			if (!PhotonNetwork.inRoom) { Console.WriteLine("no room"); return; }
			NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(track, 1, (float)PhotonNetwork.time));
		}
		for (float t = 0f; t < 5f && !InOnlineLevel(); t += EngineLoop.FrameSeconds) EngineLoop.Frame();
		EngineLoop.Frame();
	}

	static bool InOnlineLevel()
	{
		var online = InitializeMultiplayerTimeTrialMode.instance;
		return online != null && online.enabled;
	}

	// The user id of each other player, its own for each name.
	static readonly System.Collections.Generic.Dictionary<string, string> playerIds = new System.Collections.Generic.Dictionary<string, string>();

	// Another player of the cloud joins the room with the properties its game publishes there: its
	// version, user id and bundle and, when the room's game is on (its game then follows into the level), its start,
	// state and football team (the smaller one). Only while this player is in the level does its car
	// drive in, the default car, whose owner and name its client tells.
	static void Player(string name)
	{
		if (name.Length == 0) return;
		if (!PhotonNetwork.inRoom) { Console.WriteLine("not in a room"); return; }
		var room = PhotonNetwork.room;
		bool playing = true.Equals(room.customProperties["gameIsPlaying"]);
		var published = new ExitGames.Client.Photon.Hashtable();
		published["version"] = NetworkLobby.version;
		if (!playerIds.ContainsKey(name))
			playerIds[name] = (2000 + playerIds.Count).ToString();
		published["ID"] = playerIds[name];
		published["bundle"] = GameConfig.bundleIdentifier;
		if (playing)
		{
			published["gameStarted"] = true;
			published["startTime"] = (float)PhotonNetwork.time;
			published["levelIsLoaded"] = true;
			published["state"] = "InGame";
		}
		if (playing && "Soccer".Equals(room.customProperties["RoomType"]))
		{
			int red = PhotonNetwork.playerList.Count(p => Equals(p.customProperties["FootballTeam"], (int)FootballTeam.Red));
			int blue = PhotonNetwork.playerList.Count(p => Equals(p.customProperties["FootballTeam"], (int)FootballTeam.Blue));
			published["FootballTeam"] = (int)(red <= blue ? FootballTeam.Red : FootballTeam.Blue);
		}
		var player = PhotonCloud.AddPlayer(room, name);
		player.SetCustomProperties(published);
		if (InOnlineLevel())
		{
			var spawn = GameObject.Find("carSpawnPoint");
			Vector3 beside = Vector3.right * 5f * (room.playerCount - 1);
			var car = PhotonCloud.Instantiate(player, "LandCruiser", (spawn != null ? spawn.transform.position : Vector3.zero) + beside, Quaternion.identity);
			car.GetComponent<PhotonView>().RPC("receiveOwner", PhotonTargets.All, player);
			car.GetComponent<PhotonView>().RPC("receiveName", PhotonTargets.All, name);
		}
		EngineLoop.Frame();
	}

	// Another player leaves the room (if it led the room, the lead passes on).
	static void Leave(string name)
	{
		var player = PhotonNetwork.inRoom ? Array.Find(PhotonNetwork.playerList, p => p.name == name && p != PhotonNetwork.player) : null;
		if (player == null) { Console.WriteLine("no player " + name + " in the room"); return; }
		PhotonCloud.RemovePlayer(PhotonNetwork.room, player);
		EngineLoop.Frame();
	}

	// The messages `send` delivers: the engine's own, and the game's few whose senders are not in
	// the game (the ad countdown, the replay recorder, more games).
	static readonly string[] Sendable = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit", "OnCollisionEnter", "OnCollisionExit", "OnMouseDown", "OnMouseUp",
		"OnBecameVisible", "OnBecameInvisible", "StartTimer", "startRecording", "stopRecording", "playRecording", "saveRecording",
		"loadRecording", "ShowMoreGames" };

	// A key (a KeyCode name) held down for that long, else the named object pressed that long.
	static void Hold(string name, float seconds)
	{
		KeyCode key;
		if (Enum.GetNames(typeof(KeyCode)).Contains(name, StringComparer.OrdinalIgnoreCase) && Enum.TryParse(name, true, out key))
		{
			Input.Press(key);
			EngineLoop.Run(seconds);
			Input.Release(key);
			EngineLoop.Frame();
			return;
		}
		var pressed = Target(name, true);
		if (pressed == null) return;
		UICamera.selectedObject = pressed;
		pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		EngineLoop.Run(seconds);
		pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		EngineLoop.Frame();
	}

	// An object by name or path, as `labels` prints paths (names may hold slashes); with shownOnly,
	// as NGUI's camera reaches them, only one that is drawn.
	static GameObject Target(string name, bool shownOnly = false)
	{
		var found = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
			.Where(g => g.name == name || PathOf(g.transform) == name || PathOf(g.transform).EndsWith("/" + name)).ToList();
		var go = found.FirstOrDefault(g => !shownOnly || Shown(g));
		if (go == null) Console.WriteLine(found.Count > 0 ? "nothing to click at " + name : "no object " + name);
		return go;
	}

	// Active and not scaled to nothing (a collapsed row isn't drawn).
	static bool Shown(GameObject go)
	{
		return go.activeInHierarchy && go.transform.lossyScale.y != 0f;
	}

	// An engine message's argument: the collider of a named object, the object itself, else the text.
	static object Argument(string text)
	{
		var go = GameObject.Find(text);
		if (go == null) return text;
		return (object)go.GetComponent<Collider>() ?? go;
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	public static int Main()
	{
		Boot();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null && Execute(line)) { }
		EngineLoop.Quit();
		return 0;
	}
}
