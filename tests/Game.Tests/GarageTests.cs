/*
 * Walks the garage menus and the screens around them by clicking objects by path or sending the
 * messages buttons receive, then checks the choices saved in PlayerPrefsWrapper and the levels
 * loaded. Menu buttons take two clicks, the first selecting and the second confirming, so most
 * steps click twice. Several tests build small scenes by hand: Grid and Item make a UIGridSelected
 * with named children and listening targets, and setting Selected stands for the player's pick.
 * RunUntilLoaded is the shared way to wait for a level, returning the scenes passed through so the
 * loading path can be asserted.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Area A4: the garage and the menus that lead to a race.</summary>
public class GarageTests : GameTest
{
	/// <summary>
	/// Fails the test at once when the host cannot click the named object, so a wrong path shows up
	/// at the click rather than at a later assertion.
	/// </summary>
	static void Click(string name)
	{
		Assert.True(Host.Execute("click " + name));
	}

	// Runs frames until the level is loaded, noting each level passed through.
	internal static List<string> RunUntilLoaded(string level)
	{
		var passed = new List<string>();
		// Stops after 100 frames even if the level never arrives, returning what it saw so the
		// caller's assertion fails instead of hanging.
		for (int i = 0; i < 100 && Application.loadedLevelName != level; i++)
		{
			EngineLoop.Frame();
			// A name is added only when it differs from the last one recorded, so many frames in
			// one scene give one entry: e.g. Garage, EmptyScene, then the target level.
			if (passed.Count == 0 || passed[passed.Count - 1] != Application.loadedLevelName)
				passed.Add(Application.loadedLevelName);
		}
		return passed;
	}

	// Whether a screen of this name is up.
	static bool Shown(string name)
	{
		// Matches by object name anywhere in the scene, not by path.
		return System.Array.Exists(Object.FindObjectsOfType<Transform>(), t => t.name == name);
	}

	// A grid item that the grid selects by name, and a grid whose targets hear its selection.
	static UIGridSelected Grid(string name, params GameObject[] targets)
	{
		var grid = new GameObject(name).AddComponent<UIGridSelected>();
		// The targets are the objects told of the grid's selection, such as the setters in
		// ArenaTimeAndFlagChoicesAreStored.
		grid.targets = targets;
		return grid;
	}

	static T Item<T>(UIGridSelected grid, string name) where T : Component
	{
		var go = new GameObject(name);
		// Parenting under the grid's transform is what makes the new object one of the grid's
		// items.
		go.transform.parent = grid.transform;
		return go.AddComponent<T>();
	}

	[Fact]
	public void SinglePlayerMenusStoreTheChoicesAndLoadTheTrackBehindTheShutter()
	{
		Host.Boot();
		Click("SinglePlayer");
		Assert.Equal("single player", PlayerPrefsWrapper.GetString("gameType"));
		Assert.NotNull(GameObject.Find("single_player_gui"));

		Click("select_mode_gui/Time Trial");
		// The first click only selects Time Trial: no track screen opens until the second click
		// confirms it and stores gameMode and gameLogicType.
		Assert.Null(GameObject.Find("select_track_gui"));
		Click("select_mode_gui/Time Trial");
		Assert.Equal("Time Trial", PlayerPrefsWrapper.GetString("gameMode"));
		Assert.Equal("time", PlayerPrefsWrapper.GetString("gameLogicType"));

		Click("select_track_gui/" + Levels.FreeRoamLevel);
		Click("select_track_gui/" + Levels.FreeRoamLevel);
		Assert.Equal(Levels.FreeRoamLevel, PlayerPrefsWrapper.GetString("gameTrack"));

		Click("select_difficulty_gui/Medium");
		Click("select_difficulty_gui/Medium");
		Assert.Equal("Medium", PlayerPrefsWrapper.GetString("gameDifficulty"));
		// Once Medium is confirmed, the difficulty screen is gone, so its Easy button is no longer
		// found.
		Assert.False(GameObject.Find("select_difficulty_gui/Easy") != null);
		var shutter = Object.FindObjectOfType<ShutterClass>();
		Assert.NotNull(shutter);

		// Loading runs through the Garage and an EmptyScene before the track, behind the shutter
		// found above.
		Assert.Equal(new[] { "Garage", "EmptyScene", Levels.FreeRoamLevel }, RunUntilLoaded(Levels.FreeRoamLevel).ToArray());
		EngineLoop.Frame();
		// SetGameMode reads the stored "time" logic one frame after the level has loaded.
		Assert.Equal(SetGameMode.GameMode.TimetrialMode, SetGameMode.instance.currentGameMode);
		EngineLoop.Run(1f);
		// Compared with == so that a destroyed Unity object counts as null; the shutter and the
		// progress bar are expected gone one second in.
		Assert.True(shutter == null);
		Assert.False(ProgressLoadingLevel.progressBar.activeSelf);
	}

	// A2.6: the back key.
	[Fact]
	public void BackKeyClosesTheTopScreenAndInALevelPausesThenLeaves()
	{
		Host.Boot();
		Click("SettingsButton");
		Assert.True(Shown("UI Root (2D)(settings)"));
		Assert.True(Host.Execute("key Escape"));
		Assert.False(Shown("UI Root (2D)(settings)"));

		PlayerPrefsWrapper.SetString("gameLogicType", "free");
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		EngineLoop.Run(12f);
		// In a level, the first Escape pauses and the second leaves for the garage scene named by
		// NetworkChecker.sceneToLoad.
		Assert.True(Host.Execute("key Escape"));
		Assert.True(GUIManager.instance.pauseGame);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Host.Execute("key Escape"));
		RunUntilLoaded(NetworkChecker.sceneToLoad);
		Assert.NotNull(GameObject.Find("_Inst_GarageScene/SinglePlayer"));
	}

	// A4.1: path mode and the race are single-player games.
	[Fact]
	public void PathModeIsChosenFromTheMenusButOnlineGamesOfferOnlyWhatTheyRun()
	{
		Host.Boot();
		Click("SinglePlayer");
		Click("select_mode_gui/Path");
		Click("select_mode_gui/Path");
		Assert.Equal("path", PlayerPrefsWrapper.GetString("gameLogicType"));
		Click("select_track_gui/" + Levels.FreeRoamLevel);
		Click("select_track_gui/" + Levels.FreeRoamLevel);
		Click("select_difficulty_gui/Easy");
		Click("select_difficulty_gui/Easy");
		RunUntilLoaded(Levels.FreeRoamLevel);
		EngineLoop.Run(1f);
		// The path logic chosen in the menu makes InitializeSystem follow the path named Curve.
		Assert.Equal("Curve", GameObject.Find("MAIN").GetComponent<InitializeSystem>().pfPathScript.path.name);

		var menu = Object.Instantiate(Resources.Load<GameObject>("photon_multiplayer_menu")).transform;
		var tracks = Object.Instantiate(Resources.Load<GameObject>("photon_select_track_gui")).transform;
		// The online menus are instantiated straight from Resources. The race level is absent from
		// every online list, so TrackListData.GetRandom must give the free-roam level on each of
		// ten draws, and Path is offered nowhere.
		Assert.NotNull(menu.Find("CreateGame/Arena/" + Levels.FreeRoamLevel));
		Assert.Null(menu.Find("CreateGame/Arena/" + Levels.RaceLevel));
		Assert.Null(tracks.Find(Levels.RaceLevel));
		for (int i = 0; i < 10; i++)
			Assert.Equal(Levels.FreeRoamLevel, TrackListData.GetRandom());
		Assert.NotNull(menu.Find("Modes/Time Trial"));
		Assert.Null(menu.Find("Modes/Path"));
		Assert.Null(menu.Find("CreateGame/Mode/Path"));
	}

	[Fact]
	public void LoadPrevLevelGoesBackOneLevel()
	{
		Host.Boot();
		ProgressLoadingLevel.loadLevel(Levels.FreeRoamLevel, false);
		RunUntilLoaded(Levels.FreeRoamLevel);
		EngineLoop.Run(1f);
		ProgressLoadingLevel.loadLevel(NetworkChecker.sceneToLoad, false);
		RunUntilLoaded(NetworkChecker.sceneToLoad);
		EngineLoop.Run(1f);

		// After free-roam then the garage, going back is expected to return to free-roam by way of
		// the Garage and EmptyScene, leaving just that level in levelList.
		ProgressLoadingLevel.loadPrevLevel();
		Assert.Equal(new[] { "Garage", "EmptyScene", Levels.FreeRoamLevel }, RunUntilLoaded(Levels.FreeRoamLevel).ToArray());
		var levels = ProgressLoadingLevel.progressBar.GetComponent<ProgressLoadingLevel>().levelList;
		Assert.Equal(Levels.FreeRoamLevel, Assert.Single(levels).name);
	}

	[Fact]
	public void ArenaTimeAndFlagChoicesAreStored()
	{
		var setters = new GameObject("setters");
		setters.AddComponent<telvabex_arenaSetter>();
		setters.AddComponent<telvabex_TimeSetter>();
		var arenas = Grid("arenaGrid", setters);
		var desert = Item<LevelInformation>(arenas, "DesertDrift");
		var soccer = Item<LevelInformation>(arenas, "SoccerDrift");
		// SoccerDrift is locked: picking it updates TimeTrialDifficult but leaves "scene" on
		// DesertDrift.
		soccer.isLocked = true;
		var next = new GameObject("next").AddComponent<telvabex_arena_nextButton>();
		next.type = telvabex_arena_nextButton.NextType.Right;
		next.boarderShift = 5f;
		EngineLoop.Frame();

		arenas.Selected = desert.gameObject;
		Assert.Equal("DesertDrift", PlayerPrefsWrapper.GetString("scene"));
		Assert.Equal("DesertDrift", PlayerPrefsWrapper.GetString("TimeTrialDifficult"));
		// The Right button moves the selection to the next item, from DesertDrift to SoccerDrift.
		next.SendMessage("OnClick");
		Assert.Same(soccer.gameObject, arenas.Selected);
		Assert.Equal("DesertDrift", PlayerPrefsWrapper.GetString("scene"));
		Assert.Equal("SoccerDrift", PlayerPrefsWrapper.GetString("TimeTrialDifficult"));
		// With no item right of SoccerDrift, the selection stays and the grid moves left by
		// boarderShift, from 0 to -5.
		next.SendMessage("OnClick");
		Assert.Same(soccer.gameObject, arenas.Selected);
		Assert.Equal(-5f, arenas.transform.position.x);

		var flags = Grid("flags", new GameObject("flagSetter", typeof(telvabex_flagSetter)));
		var flag = Item<flagInformation>(flags, "Jordan");
		flag.fileName = "flag_jo";
		flags.Selected = flag.gameObject;
		Assert.Equal("flag_jo", PlayerPrefsWrapper.GetString("driver_flag_texture"));

		var label = new GameObject("time").AddComponent<UILabel>();
		var time = label.gameObject.AddComponent<telvabex_changeTimeButton>();
		// Disabled while times and timeLabel are filled in, so the enabling below happens after
		// both are set; the label then shows the first entry, 5.
		time.enabled = false;
		time.times = new[] { 5, 10, 15 };
		time.timeLabel = label;
		time.enabled = true;
		Assert.Equal("5", label.text);
		time.SendMessage("OnClick");
		time.SendMessage("OnClick");
		// Two clicks step from 5 to 15 minutes, stored in seconds as 15 * 60 = 900; a third click
		// wraps back to 5, stored as 300.
		Assert.Equal(15 * 60, PlayerPrefsWrapper.GetInt("gameTime"));
		time.SendMessage("OnClick");
		Assert.Equal("5", label.text);
		Assert.Equal(5 * 60, PlayerPrefsWrapper.GetInt("gameTime"));
	}

	[Fact]
	public void ChosenEffectIsStoredAndOffered()
	{
		Host.Boot();
		var buy = new GameObject("BuyEffect").AddComponent<BuyEffect>();
		var effects = Grid("effects");
		var tnt = Item<EffectButton>(effects, "TNT");
		tnt.effect = "TNT";
		var lightning = Item<EffectButton>(effects, "Lightning");
		lightning.effect = "Lightning";
		EngineLoop.Frame();

		effects.Selected = lightning.gameObject;
		// The default "TNT" would come back if nothing were stored, so reading "Lightning" proves
		// the selection was saved.
		Assert.Equal("Lightning", EncryptedPlayerPrefs.GetString("EffectPrefab", "TNT"));
		Assert.Equal("Lightning", buy.effect);
		lightning.SendMessage("OnPress", true);
		// Pressing an effect button is expected to hold the garage camera's rotation off for at
		// least 0.2.
		Assert.True(CameraRotate.instance.DisableRotating >= 0.2f);
	}

	[Fact]
	public void LeavingARaceRegistersItsStatsAndGoesBackToTheGarage()
	{
		PlayerPrefsWrapper.SetInt("NOS", 5);
		Host.Boot();
		PlayerPrefsWrapper.SetString("gameLogicType", "free");
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		EngineLoop.Run(12f);
		// Set after the twelve seconds so the session use is exactly 2, against a stock of 5.
		GameObject.Find("MAIN").GetComponent<RelayGUIInput>().consumedNos = 2;

		Click("UI Root/Pause Button");
		Click("UI Root/Main Menu Button");
		// The stats are written when leaving through the pause menu, before the garage has loaded.
		Assert.Equal(2, PlayerPrefsWrapper.GetInt("ConsumedNos"));
		Assert.Equal(new[] { Levels.FreeRoamLevel, "EmptyScene", NetworkChecker.sceneToLoad }, RunUntilLoaded(NetworkChecker.sceneToLoad).ToArray());
		// Leaving from a pause must restore timeScale to 1.
		Assert.Equal(1f, Time.timeScale);
		Assert.NotNull(GameObject.Find("_Inst_GarageScene/SinglePlayer"));
	}

	[Fact]
	public void TheCarsFlagTakesTheSavedFlagOrColour()
	{
		Host.Boot();
		PlayerPrefsWrapper.SetString("driver_flag_texture", "flag_jo");
		PlayerPrefsWrapper.SetString("gameLogicType", "free");
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		EngineLoop.Run(1f);
		var flag = GameObject.Find("MAIN").GetComponent<InitializeFreeMode>().playerCar.transform.Find("flag");
		Assert.Equal("flag_jo", flag.renderer.material.mainTexture.name);

		PlayerPrefsWrapper.SetString("driver_flag_texture", "color_F0A000");
		// Turning the flag off and on again is what makes it read the new setting.
		flag.gameObject.SetActive(false);
		flag.gameObject.SetActive(true);
		// Each colour byte is divided by 256: 0xF0 = 240 gives 15/16, 0xA0 = 160 gives 10/16, and
		// 0x00 gives 0.
		Assert.Equal(new Color(15 / 16f, 10 / 16f, 0f), flag.renderer.material.color);
	}

	[Fact]
	public void FreeModeSkipsTheDifficultyAndMissingEntriesHideTheirButtons()
	{
		Host.Boot();
		Click("SinglePlayer");
		Click("select_mode_gui/Free Mode");
		Click("select_mode_gui/Free Mode");
		Assert.Equal("free", PlayerPrefsWrapper.GetString("gameLogicType"));
		Click("select_track_gui/" + Levels.FreeRoamLevel);
		Click("select_track_gui/" + Levels.FreeRoamLevel);
		// Free mode stores Easy without a difficulty screen, and the level starts right after the
		// track's second click.
		Assert.Equal("Easy", PlayerPrefsWrapper.GetString("gameDifficulty"));
		RunUntilLoaded(Levels.FreeRoamLevel);
		EngineLoop.Frame();
		Assert.True(GameObject.Find("MAIN").GetComponent<InitializeFreeMode>().enabled);

		var track = Object.Instantiate(Resources.Load<GameObject>("select_track_gui")).GetComponentInChildren<TrackButton>();
		// An index equal to the track count is one past the last entry, so the button hides itself
		// but keeps its PageInfo.
		track.index = TrackListData.Get().tracks.Length;
		EngineLoop.Frame();
		Assert.False(track.gameObject.activeSelf);
		Assert.NotNull(track.GetComponent<PageInfo>());
	}

	[Fact]
	public void OnlineDifficultyPingsTheMasterServerAndGoesOnToCreateTheRoom()
	{
		Host.Boot();
		EngineLoop.Run(0.5f);
		// In the online lobby, whose region search pinged every region (PING_HOST answers at once).
		Click("Multiplayer");
		EngineLoop.Run(5f);
		Assert.Equal(3, NetworkLobby.GetSignalStrength("eu"));
		// The difficulty screen after a track in a multiplayer game takes the first difficulty.
		PlayerPrefsWrapper.SetString("gameTrack", Levels.FreeRoamLevel);
		Object.Instantiate(Resources.Load<GameObject>("select_difficulty_gui"));
		EngineLoop.Frame();
		// In a multiplayer game, the difficulty screen picks Easy by itself. Within two seconds it
		// then creates a room as master client, with the track in the room's properties and
		// gameTime set to 900 seconds.
		Assert.Equal("Easy", PlayerPrefsWrapper.GetString("gameDifficulty"));
		EngineLoop.Run(2f);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal(Levels.FreeRoamLevel, PhotonNetwork.room.customProperties["gameTrack"]);
		Assert.Equal(15 * 60, PlayerPrefsWrapper.GetInt("gameTime"));
	}

	[Fact]
	public void ProfileChangeRerunsTheGarageChecksAndSelectsTheStoredCar()
	{
		Host.Boot();
		var garage = GameObject.Find("_Inst_GarageScene");
		// The garage root's camera child gets a car grid, with LandCruiser selected to start.
		var cars = Prefabs.Child(garage, "camera").AddComponent<UIGridSelected>();
		var cruiser = Item<CarInformations>(cars, "LandCruiser");
		cruiser.carName = "LandCruiser";
		var patrol = Item<CarInformations>(cars, "Patrol");
		patrol.carName = "Patrol";
		cars.Selected = cruiser.gameObject;
		var menu = new GameObject("menu").AddComponent<telvabex_mainMenu_init>();
		menu.playerName = new GameObject("name").AddComponent<UILabel>();
		var checks = new GameObject("checks");
		checks.AddComponent<DetectLanguageOnStart>();
		checks.AddComponent<EnterNameChecker>();
		var profile = garage.AddComponent<GarageOnProfileChanged>();
		PlayerPrefsWrapper.SetString("playerName", "Sami");
		PlayerPrefsWrapper.SetString("language", "Arabic");
		// The first frame runs the checks with a stored name, so the menu label shows it.
		EngineLoop.Frame();
		Assert.Equal("Sami", menu.playerName.text);

		PlayerPrefsWrapper.SetString("playerName", string.Empty);
		PlayerPrefsWrapper.SetString("language", string.Empty);
		PlayerPrefsWrapper.SetString("car_body_model", "Patrol");
		// With name and language cleared and Patrol stored, the profile change reselects Patrol
		// and sets the language to English. It also leaves the name empty, and the name prompt
		// answered below takes the new one.
		garage.SendMessage("OnUserDataChanged");
		Assert.Same(patrol.gameObject, CarInformations.garageCar);
		Assert.Same(patrol.gameObject, cars.Selected);
		Assert.Equal("English", PlayerPrefsWrapper.GetString("language"));
		Assert.Equal(string.Empty, menu.playerName.text);
		Object.FindObjectOfType<UIInput>().text = "Rami";
		Click("Messages/EditPlayerName/OK");
		Assert.Equal("Rami", PlayerPrefsWrapper.GetString("playerName"));
	}

	[Fact]
	public void ProfileButtonOpensTheProfileMenuOnlyOutsideATrack()
	{
		Host.Boot();
		var button = new GameObject("ProfileButton");
		button.AddComponent<SettingsProfileButton>();
		button.SendMessage("OnPress", true);
		Assert.NotNull(GameObject.Find("profile_menu"));
		// The menu is opened through the manager's command stack, one entry deep.
		Assert.Equal(1, Manager.Instance.GetStackCommandsCount());

		var controls = new GameObject("controls");
		var other = Prefabs.Child(controls, "otherButton").AddComponent<UIRadioButton>();
		other.isActive = true;
		var target = Prefabs.Child(controls, "controlsButton").AddComponent<UIRadioButton>();
		// onOK makes controlsButton the active radio button and clears the other one.
		button.SendMessage("onOK");
		Assert.True(target.isActive);
		Assert.False(other.isActive);

		// Inside a track, the same button opens no profile menu.
		Host.Execute("load " + Levels.FreeRoamLevel);
		button = new GameObject("ProfileButton");
		button.AddComponent<SettingsProfileButton>();
		button.SendMessage("OnPress", true);
		Assert.Null(GameObject.Find("profile_menu"));
	}
}
