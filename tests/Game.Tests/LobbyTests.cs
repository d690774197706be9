using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>Area A11: the online lobby and its rooms, on the Photon stand-in.</summary>
public class LobbyTests : GameTest
{
	// A new run starts with the lobby's choices unset.
	public LobbyTests()
	{
		NetworkLobby.isPro = false;
		NetworkLobby.guiState = string.Empty;
	}

	// How many session tokens the game server was asked for.
	static int TokensAsked()
	{
		return GameServer.Log.FindAll(page => page == "inapp/get_token.jsp").Count;
	}

	// A token the game server gave.
	static void HasSessionToken()
	{
		Assert.Matches("^[0-9a-f]{32}$", (string)PhotonNetwork.player.customProperties["SessionToken"]);
	}

	static void Click(string name)
	{
		Assert.True(Host.Execute("click " + name));
	}

	static GameObject Find(string path)
	{
		var go = GameObject.Find(path);
		Assert.True(go != null, path + " is not shown");
		return go;
	}

	static string Text(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	static bool Shown(string path)
	{
		return GameObject.Find(path) != null;
	}

	// Whether the dialog (or progress) "Messages/name" is up.
	internal static bool Dialog(string name)
	{
		return System.Array.Exists(Object.FindObjectsOfType<Transform>(), t => t.name == "Messages/" + name);
	}

	// The row of the room that this player hosts.
	static string Row(string host)
	{
		return System.Array.Find(Object.FindObjectsOfType<PhotonHostIcon>(), r => r.hostLabel.text == host).name;
	}

	// A room's properties as NetworkLobby.Create_Room publishes them.
	internal static Hashtable RaceRoom(string host, double version = 1.0, string roomType = "", string password = "")
	{
		var p = new Hashtable();
		p["version"] = version;
		p["gameTrack"] = Levels.FreeRoamLevel;
		p["RoomType"] = roomType;
		p["room_password"] = password;
		p["playerName"] = host;
		p["Country"] = "sa";
		p["proMode"] = false;
		p["hasClub"] = false;
		p["sessionIsBlocked"] = false;
		p["gameIsPlaying"] = false;
		p["Full"] = false;
		return p;
	}

	// Boots, lets the sign-in finish and enters the online menu from the garage; the room list
	// comes once the lobby is joined.
	static void EnterLobby()
	{
		Host.Boot();
		EngineLoop.Run(0.5f);
		Click("Multiplayer");
		EngineLoop.Run(5f);
		Assert.Equal(ClientState.JoinedLobby, PhotonNetwork.connectionStateDetailed);
	}

	[Fact]
	public void EnteringTheOnlineMenuConnectsAndListsTheRooms()
	{
		PlayerPrefsWrapper.SetString("playerName", "Rami");
		PhotonCloud.CreateRoom("newer", 6, RaceRoom("Omar", 1.1), "Omar");
		PhotonCloud.CreateRoom("race", 6, RaceRoom("Sami"), "Sami", "Hadi");
		EnterLobby();

		Assert.Equal("Rami", PhotonNetwork.playerName);
		Assert.True(Shown("photon_multiplayer_menu"));
		Assert.True(Find("ShowAllRooms").GetComponent<UIRadioButton>().isActive);
		// The fullest room comes first.
		Assert.Equal("Sami", Text("Rooms/Room0/Host"));
		Assert.Equal("2/6", Text("Rooms/Room0/Players"));
		Assert.Equal("Waiting", Text("Rooms/Room0/State"));
		Assert.Equal("track_DesertDrift", Find("Rooms/Room0/Track").GetComponent<UITextureDynamic>().File);
		Assert.Equal("flags/flag_sa", Find("Rooms/Room0/Flag").GetComponent<UITextureDynamic>().File);
		Assert.True(Shown("Rooms/Room0/Join/JoinMe"));
		// A newer version's room shows its hint and can't be joined.
		Assert.Equal("Omar", Text("Rooms/Room1/Host"));
		Assert.False(Shown("Rooms/Room1/Join"));
		Assert.Single(Object.FindObjectsOfType<UILabel>(), l => l.name == "NewClient");

		// A room that opens later is listed; the filter keeps the rooms whose host's name holds it.
		PhotonCloud.CreateRoom("late", 4, RaceRoom("Lina"), "Lina");
		EngineLoop.Run(0.2f);
		Assert.Equal("Lina", Text("Rooms/Room1/Host"));
		Assert.True(Host.Execute("type Filter lin"));
		Click("Search");
		Assert.Equal("Lina", Text("Rooms/Room0/Host"));
		Assert.False(Shown("Rooms/Room1"));
	}

	// The host's online opens the room through the lobby, another player comes in with what its game
	// publishes; the Main Menu button leaves for the garage, whose room list shows the room.
	[Fact]
	public void OnlineOpensARoomThroughTheLobby_MainMenuLeavesForTheGarageWhereTheListShowsIt()
	{
		PlayerPrefsWrapper.SetString("playerName", "Rami");
		Host.Boot();
		Assert.True(Host.Execute("online " + Levels.FreeRoamLevel + " Free"));
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal("Free", PhotonNetwork.room.customProperties["RoomType"]);
		Assert.Equal(1.0, PhotonNetwork.room.customProperties["version"]);
		Assert.Equal(true, PhotonNetwork.player.customProperties["levelIsLoaded"]);
		Assert.True(Host.Execute("player Sami"));
		var sami = PhotonNetwork.playerList.Single(p => p.name == "Sami").customProperties;
		Assert.Equal(true, sami["gameStarted"]);
		Assert.Equal("InGame", sami["state"]);
		Assert.Equal(2, Object.FindObjectsOfType<NetworkRigidbody>().Length);

		Click("UI Root/Main Menu Button");
		RunUntilLoaded(NetworkChecker.sceneToLoad, 5f);
		Assert.False(PhotonNetwork.connected);
		EngineLoop.Run(0.5f);
		Click("Multiplayer");
		EngineLoop.Run(5f);
		Assert.Equal("Rami", Text("Rooms/Room0/Host"));
		Assert.Equal("1/6", Text("Rooms/Room0/Players"));
		Assert.Equal("Started", Text("Rooms/Room0/State"));
	}

	[Fact]
	public void CreatingARoomPublishesTheChosenModeTrackOptionsAndPassword()
	{
		PlayerPrefsWrapper.SetString("playerName", "Rami");
		EnterLobby();
		Click("PrivateGame");
		Assert.True(Shown("CreateGame/PasswordRow"));
		Assert.True(Host.Execute("type Password ab"));
		Click("Apply");
		Assert.True(Dialog("WrongPasswordLength"));
		Assert.False(PhotonNetwork.inRoom);
		Click("Messages/WrongPasswordLength/OK");

		Assert.True(Host.Execute("type Password abc"));
		Click("Arena/DesertDrift");
		Click("Mode/Free Mode");
		// A free-roam room has no maps to cycle; pro mode stays.
		Assert.False(Shown("CreateGame/CycleMaps"));
		Click("ProMode");
		Click("Apply");
		EngineLoop.Run(1f);

		Assert.True(PhotonNetwork.isMasterClient);
		var room = PhotonNetwork.room.customProperties;
		Assert.Equal("DesertDrift", room["gameTrack"]);
		Assert.Equal("Free", room["RoomType"]);
		Assert.Equal("abc", room["room_password"]);
		Assert.Equal(true, room["proMode"]);
		Assert.Equal("Rami", room["playerName"]);
		Assert.Equal(8, PhotonNetwork.room.maxPlayers);
		Assert.Equal("Free Mode", PlayerPrefsWrapper.GetString("gameMode"));
		Assert.Equal("false", PlayerPrefsWrapper.GetString("room_cycle_maps"));
		// The waiting room opens with the master's Start.
		Assert.True(Shown("StartGame/Start"));
		Assert.False(Shown("StartGame/Ready"));
		Assert.True(Shown("ProMode/On"));
		Assert.True(Shown("Players/Rami"));
	}

	// The room changes after the list showed it (the list hears of it a frame later): its join
	// button is refused with the dialog; then the room is as it was.
	static void JoinRefused(Room room, string row, string key, object changed, string dialog)
	{
		object was = room.customProperties[key];
		var change = new Hashtable();
		change[key] = changed;
		room.SetCustomProperties(change);
		Click(row + "/Join");
		Assert.True(Dialog(dialog), dialog + " is not shown");
		Click("Messages/" + dialog + "/OK");
		change[key] = was;
		room.SetCustomProperties(change);
		EngineLoop.Run(0.2f);
		Assert.False(PhotonNetwork.inRoom);
	}

	[Fact]
	public void JoiningARoomChecksItThenJoinsWithTheSessionToken()
	{
		PlayerPrefsWrapper.SetString("playerName", "Rami");
		var race = PhotonCloud.CreateRoom("race", 3, RaceRoom("Sami"), "Sami");
		PhotonCloud.CreateRoom("locked", 6, RaceRoom("Lina", password: "secret"), "Lina");
		EnterLobby();

		JoinRefused(race, Row("Sami"), "version", 0.9, "GameIsOldVersion");
		JoinRefused(race, Row("Sami"), "version", 1.2, "UpdateToJoin");
		JoinRefused(race, Row("Sami"), "sessionIsBlocked", true, "LessThanTwoMinutesLeft");
		string row = Row("Sami");
		PhotonCloud.AddPlayer(race, "Hadi");
		PhotonCloud.AddPlayer(race, "Omar");
		Click(row + "/Join");
		Assert.True(Dialog("RoomIsFull"));
		Click("Messages/RoomIsFull/OK");
		Assert.Equal(0, TokensAsked());

		// A wrong password is refused with its notice; the player joins again with the right one.
		Click(Row("Lina") + "/Join");
		Assert.True(Host.Execute("type Input sesame"));
		Click("Messages/EnterPassword/OK");
		Assert.True(Dialog("WrongPassword"));
		Assert.False(Dialog("EnterPassword"));
		Assert.False(PhotonNetwork.inRoom);
		Click("Messages/WrongPassword/OK");
		Click(Row("Lina") + "/Join");
		Assert.True(Host.Execute("type Input secret"));
		Click("Messages/EnterPassword/OK");
		EngineLoop.Run(1f);
		Assert.Equal(1, TokensAsked());
		Assert.Equal("locked", PhotonNetwork.room.name);
		Assert.False(PhotonNetwork.isMasterClient);
		var me = PhotonNetwork.player.customProperties;
		HasSessionToken();
		Assert.Equal(false, me["SessionVip"]);
		Assert.Equal("1000", me["ID"]);
		Assert.Equal(1.0, me["version"]);
		Assert.Equal("Rami", PhotonNetwork.playerName);
		Assert.Null(me["watcher"]);
		// The waiting room: Ready for a guest, a row for each player.
		Assert.True(Shown("StartGame/Ready"));
		Assert.False(Shown("StartGame/Start"));
		Assert.True(Shown("Players/Lina"));
		Assert.True(Shown("Players/Rami"));
	}

	// Runs frames until the level is loaded (at most the seconds given).
	static void RunUntilLoaded(string level, float seconds)
	{
		for (float t = 0; t < seconds && Application.loadedLevelName != level; t += EngineLoop.FrameSeconds)
			EngineLoop.Frame();
		Assert.Equal(level, Application.loadedLevelName);
	}

	[Fact]
	public void QuickPlayCreatesARoomAfterItsRetriesAndSoccerStopsAtTheArenaPurchase()
	{
		Host.Boot();
		EngineLoop.Run(0.5f);
		Click("SoccerPlay");
		EngineLoop.Run(1f);
		Assert.True(Dialog("YouDontHaveSoccerArena"));
		Assert.Equal(0, TokensAsked());
		Click("Messages/YouDontHaveSoccerArena/OK");

		// Rooms that don't fit: waiting, private, a hangout, another version.
		PhotonCloud.CreateRoom("waiting", 6, RaceRoom("Sami"), "Sami");
		var hidden = RaceRoom("Lina", password: "secret");
		hidden["gameIsPlaying"] = true;
		PhotonCloud.CreateRoom("private", 6, hidden, "Lina");
		var hangout = RaceRoom("Omar", roomType: "Free");
		hangout["gameIsPlaying"] = true;
		PhotonCloud.CreateRoom("hangout", 6, hangout, "Omar");
		var old = RaceRoom("Hadi", 0.9);
		old["gameIsPlaying"] = true;
		PhotonCloud.CreateRoom("old", 6, old, "Hadi");
		Click("QuickPlay");
		RunUntilLoaded(Levels.FreeRoamLevel, 20f);

		Assert.Equal(1, TokensAsked());
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.DoesNotContain(PhotonNetwork.room.name, new[] { "waiting", "private", "hangout", "old" });
		var room = PhotonNetwork.room.customProperties;
		Assert.Equal(Levels.FreeRoamLevel, room["gameTrack"]);
		Assert.Equal(true, room["gameIsPlaying"]);
		HasSessionToken();
		Assert.Equal("InGame", NetworkLobby.Instance.state);
	}

	[Fact]
	public void ASoccerQuickMatchOpensASoccerRoomThatTheNextSoccerQuickMatchJoins()
	{
		GoogleIAB.SetPaidForTest(InAppProducts.SoccerArenaInApp);
		Host.Boot();
		EngineLoop.Run(0.5f);
		Click("SoccerPlay");
		Click("Messages/YouDontHaveSoccerArena/Buy");
		RunUntilLoaded(Levels.SoccerLevel, 30f);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal("Soccer", PhotonNetwork.room.customProperties["RoomType"]);
		string soccer = PhotonNetwork.room.name;
		EngineLoop.Run(1f);
		Assert.True(Host.Execute("player Sami"));
		Click("UI Root/Main Menu Button");
		RunUntilLoaded(NetworkChecker.sceneToLoad, 5f);

		EngineLoop.Run(0.5f);
		Click("SoccerPlay");
		RunUntilLoaded(Levels.SoccerLevel, 10f);
		Assert.Equal(soccer, PhotonNetwork.room.name);
		Assert.False(PhotonNetwork.isMasterClient);
	}

	[Fact]
	public void TheMasterClosesItsRoomTwoMinutesBeforeTheEndAndShowsItOverAtTheEnd()
	{
		// The length the online screens save.
		PlayerPrefsWrapper.SetInt("gameTime", 130);
		Host.Boot();
		Assert.True(Host.Execute("online " + Levels.FreeRoamLevel));
		Assert.True(Host.Execute("player Sami"));
		var room = PhotonNetwork.room;
		EngineLoop.Run(12f);
		Assert.Equal(false, room.customProperties["sessionIsBlocked"]);
		EngineLoop.Run(10f);
		Assert.Equal(true, room.customProperties["sessionIsBlocked"]);
		Assert.Equal(true, room.customProperties["gameIsPlaying"]);
		EngineLoop.Run(120f);
		Assert.Equal(false, room.customProperties["gameIsPlaying"]);

		// Joining it again is refused with the notice.
		Click("UI Root/Main Menu Button");
		RunUntilLoaded(NetworkChecker.sceneToLoad, 5f);
		EngineLoop.Run(0.5f);
		Assert.True(Host.Execute("online " + Levels.FreeRoamLevel));
		Assert.True(Dialog("LessThanTwoMinutesLeft"));
		Assert.False(PhotonNetwork.inRoom);
	}

	[Fact]
	public void WaitingRoomShowsThePlayersAndTheMasterTogglesProModeAndStarts()
	{
		PlayerPrefsWrapper.SetString("playerName", "Rami");
		EnterLobby();
		// The first mode is selected already; a click on it goes on to the tracks.
		Click("Modes/Time Trial");
		Click("Modes/Time Trial");
		Assert.Equal("Time Trial", PlayerPrefsWrapper.GetString("gameMode"));
		Click("photon_select_track_gui/DesertDrift");
		Click("photon_select_track_gui/DesertDrift");
		EngineLoop.Run(1.5f);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal(string.Empty, PhotonNetwork.room.customProperties["RoomType"]);

		Assert.True(Shown("ProMode/Off"));
		Click("ProMode");
		Assert.Equal(true, PhotonNetwork.room.customProperties["proMode"]);
		Assert.True(Shown("ProMode/On"));
		Assert.False(Shown("ProMode/Off"));

		// Another player comes and gets ready; the master's row has the master's icon and ping.
		var sami = PhotonCloud.AddPlayer(PhotonNetwork.room, "Sami");
		var ready = new Hashtable();
		ready["readyToStart"] = true;
		sami.SetCustomProperties(ready);
		EngineLoop.Run(1.5f);
		Assert.True(Shown("Players/Sami/Ready"));
		Assert.False(Find("Players/Sami/Master").GetComponent<UITextureDynamic>().enabled);
		Assert.True(Shown("Players/Sami/Kick"));
		Assert.True(Shown("Players/Rami/Waiting"));
		Assert.True(Find("Players/Rami/Master").GetComponent<UITextureDynamic>().enabled);
		Assert.False(Shown("Players/Rami/Kick"));
		Assert.Equal(PhotonNetwork.GetPing().ToString(), Text("Players/Rami/Ping"));
		PhotonCloud.AddPlayer(PhotonNetwork.room, "Omar");
		EngineLoop.Run(0.2f);
		Click("Players/Omar/Kick");
		EngineLoop.Run(0.2f);
		Assert.Equal(2, PhotonNetwork.playerList.Length);
		Assert.False(Shown("Players/Omar"));

		Click("StartGame");
		RunUntilLoaded(Levels.FreeRoamLevel, 5f);
		Assert.Equal(true, PhotonNetwork.room.customProperties["gameIsPlaying"]);
		Assert.Equal(true, PhotonNetwork.player.customProperties["gameStarted"]);
		Assert.Equal("InGame", NetworkLobby.Instance.state);

		// Pro mode: after the fly-by the car is driven from its interior, without the director.
		EngineLoop.Run(13f);
		var car = InitializeMultiplayerTimeTrialMode.instance.PlayerCar;
		Assert.True(car.GetComponent<CarInterior>().Interior_hi.activeSelf);
		Assert.True(Shown("UI Root/ProMode Button"));
		Assert.False(Shown("UI Root/Director Button"));
	}

	// Enters the lobby and joins the room of this host from its row.
	static void JoinFromTheList(string host)
	{
		EnterLobby();
		Click(Row(host) + "/Join");
		EngineLoop.Run(1.5f);
		Assert.True(PhotonNetwork.inRoom);
	}

	[Fact]
	public void RoomOptionsCycleAndSaveForTheMasterOnly()
	{
		var room = PhotonCloud.CreateRoom("race", 6, RaceRoom("Sami"));
		var sami = PhotonCloud.AddPlayer(room, "Sami");
		PlayerPrefsWrapper.SetString("gameMode", "Time Trial");
		JoinFromTheList("Sami");
		Assert.Equal("1", Text("Laps/Label"));
		Assert.Equal("4", Text("MaxPlayers/Label"));
		Assert.Equal("Time Trial", Text("photon_multiplayer_players/Mode/Label"));
		Assert.Equal("Easy", Text("Difficulty/Label"));
		foreach (string option in new[] { "Laps", "MaxPlayers", "Mode", "Difficulty" })
			Click("photon_multiplayer_players/" + option);
		Assert.Equal("1", Text("Laps/Label"));
		Assert.Equal("Easy", Text("Difficulty/Label"));
		Assert.Equal("Time Trial", PlayerPrefsWrapper.GetString("gameMode"));
		Assert.False(PlayerPrefs.HasKey("gameDifficulty"));

		// The master leaves: this player leads the room and sets its options.
		PhotonCloud.RemovePlayer(room, sami);
		EngineLoop.Run(0.2f);
		Assert.True(Shown("StartGame/Start"));
		foreach (string option in new[] { "Laps", "MaxPlayers", "Mode", "Difficulty" })
			Click("photon_multiplayer_players/" + option);
		Assert.Equal("3", Text("Laps/Label"));
		Assert.Equal(3, PlayerPrefsWrapper.GetInt("multiplayerLaps"));
		Assert.Equal("6", Text("MaxPlayers/Label"));
		Assert.Equal(6, PlayerPrefsWrapper.GetInt("multiplayerMaxPlayers"));
		Assert.Equal("Free Mode", Text("photon_multiplayer_players/Mode/Label"));
		Assert.Equal("Free Mode", PlayerPrefsWrapper.GetString("gameMode"));
		Assert.Equal("Medium", PlayerPrefsWrapper.GetString("gameDifficulty"));
		// The last choice wraps to the first.
		Click("Laps");
		Click("Laps");
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("multiplayerLaps"));
	}

	[Fact]
	public void QuickPlayRules_JoinsARunningRoomAndFollowsItsStartedGame()
	{
		var waiting = PhotonCloud.CreateRoom("waiting", 6, RaceRoom("Lina"), "Lina");
		var running = RaceRoom("Sami");
		running["gameIsPlaying"] = true;
		var race = PhotonCloud.CreateRoom("race", 6, running);
		PhotonCloud.AddPlayer(race, "Sami").customProperties["gameStarted"] = true;
		Host.Boot();
		EngineLoop.Run(0.5f);
		Click("QuickPlay");
		RunUntilLoaded(Levels.FreeRoamLevel, 10f);

		Assert.Equal("race", PhotonNetwork.room.name);
		Assert.False(PhotonNetwork.isMasterClient);
		Assert.Equal(true, PhotonNetwork.player.customProperties["gameStarted"]);
		HasSessionToken();
		Assert.Equal(1, waiting.playerCount);
	}

	// A quick match (a soccer one after its arena is bought) asks for its own room and the request
	// fails: the match gives it up, and a room joined later from the list opens its waiting room,
	// not the match's track.
	[Theory]
	[InlineData("QuickPlay", "OnPhotonCreateRoomFailed")]
	[InlineData("SoccerPlay", "OnConnectionFail")]
	public void QuickPlayRules_AQuickMatchWhoseRoomFailsGivesItUp(string button, string failure)
	{
		PhotonCloud.CreateRoom("race", 6, RaceRoom("Sami"), "Sami");
		GoogleIAB.SetPaidForTest(InAppProducts.SoccerArenaInApp);
		Host.Boot();
		EngineLoop.Run(0.5f);
		Click(button);
		if (button == "SoccerPlay")
			Click("Messages/YouDontHaveSoccerArena/Buy");
		for (float t = 0; t < 20f && NetworkLobby.Instance.state != "CreateRoom"; t += EngineLoop.FrameSeconds)
			EngineLoop.Frame();
		// The connection is lost with the request, and the button is told.
		PhotonNetwork.Disconnect();
		Find(button).SendMessage(failure);
		EngineLoop.Run(0.5f);

		Click("Multiplayer");
		EngineLoop.Run(5f);
		Click(Row("Sami") + "/Join");
		EngineLoop.Run(3f);
		Assert.Equal("race", PhotonNetwork.room.name);
		Assert.Equal(NetworkChecker.sceneToLoad, Application.loadedLevelName);
	}

	[Fact]
	public void SoccerRules_TheArenaBoughtFromItsNoticeGoesOnToASoccerRoomOnly()
	{
		var running = RaceRoom("Sami");
		running["gameIsPlaying"] = true;
		PhotonCloud.CreateRoom("race", 6, running, "Sami");
		var soccerProperties = RaceRoom("Lina", roomType: "Soccer");
		soccerProperties["gameIsPlaying"] = true;
		soccerProperties["gameTrack"] = "SoccerDrift";
		var soccer = PhotonCloud.CreateRoom("soccer", 6, soccerProperties);
		PhotonCloud.AddPlayer(soccer, "Lina").customProperties["gameStarted"] = true;
		GoogleIAB.SetPaidForTest(InAppProducts.SoccerArenaInApp);
		Host.Boot();
		EngineLoop.Run(0.5f);
		Click("SoccerPlay");
		Click("Messages/YouDontHaveSoccerArena/Buy");
		RunUntilLoaded("SoccerDrift", 10f);

		Assert.True(ToggleUnlockButton.SoccerArena);
		Assert.Equal("soccer", PhotonNetwork.room.name);
		HasSessionToken();
	}

	[Fact]
	public void WaitingRoomRules_AGuestGetsReadyAndStartsOnceItLeadsTheRoom()
	{
		var room = PhotonCloud.CreateRoom("race", 6, RaceRoom("Sami"));
		var sami = PhotonCloud.AddPlayer(room, "Sami");
		PlayerPrefsWrapper.SetString("playerName", "Rami");
		JoinFromTheList("Sami");
		// Pro mode is the master's.
		Assert.False(Shown("ProMode/On"));
		Assert.False(Shown("ProMode/Off"));
		Click("ProMode");
		Assert.Equal(false, room.customProperties["proMode"]);

		Click("StartGame");
		EngineLoop.Run(1.5f);
		Assert.Equal(true, PhotonNetwork.player.customProperties["readyToStart"]);
		Assert.Equal("ReadyToStart", PhotonNetwork.player.customProperties["state"]);
		Assert.True(Shown("Players/Rami/Ready"));
		Assert.Equal(NetworkChecker.sceneToLoad, Application.loadedLevelName);
		Assert.Equal(false, room.customProperties["gameIsPlaying"]);

		PhotonCloud.RemovePlayer(room, sami);
		RunUntilLoaded(Levels.FreeRoamLevel, 5f);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal(true, room.customProperties["gameIsPlaying"]);
	}

	[Fact]
	public void ServerRules_ATokenRefusedStopsTheJoin_NoSignInKeepsTheLobbyClosed()
	{
		PhotonCloud.CreateRoom("race", 6, RaceRoom("Sami"), "Sami");
		EnterLobby();
		// The server forgets the player's sign-in: no token.
		GameServer.Reset();
		Click(Row("Sami") + "/Join");
		EngineLoop.Run(1f);
		Assert.True(Dialog("DriftOnlineIsNotAvailableForOffline"));
		Assert.False(PhotonNetwork.inRoom);

		// The server can't be reached at sign-in: the game is offline.
		string url = ConfigFile.SERVER_URL;
		var closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		ConfigFile.SERVER_URL = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/";
		closed.Stop();
		try
		{
			EngineLoop.Reset();
			PhotonCloud.Reset();
			Host.Boot();
			EngineLoop.Run(0.5f);
			Click("Multiplayer");
			EngineLoop.Run(3f);
			Assert.True(Dialog("FriendsAreNotAvailableInOffline"));
			Assert.False(PhotonNetwork.connected);
		}
		finally
		{
			ConfigFile.SERVER_URL = url;
		}
	}
}
