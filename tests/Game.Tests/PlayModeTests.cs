/*
 * Play-mode checks of the path game, races, the intro, the director and ambient objects: each test
 * boots the host, loads a level or builds objects by hand, moves cars by setting transforms and
 * advances engine time with EngineLoop.Run before asserting on labels, components, prefs and the
 * scene. A placement only registers once engine time runs after it. Waits add up across calls,
 * including the second spent inside Load, so the assertions depend on the order of the runs before
 * them.
 */
using UnityEngine;
using Xunit;

public class PlayModeTests : GameTest
{
	/// <summary>
	/// Stores the logic type before the load command so it is already set when the level starts,
	/// then runs one second so start-up has happened before MAIN, an active object, is looked up;
	/// that second counts toward every later wait in the test.
	/// </summary>
	static GameObject Load(string level, string logic)
	{
		Host.Boot();
		PlayerPrefsWrapper.SetString("gameLogicType", logic);
		Assert.True(Host.Execute("load " + level));
		EngineLoop.Run(1f);
		return GameObject.Find("MAIN");
	}

	// Drives the car through the points, a second at each.
	static void Drive(Transform car, params Vector3[] points)
	{
		// Each point is a teleport; the second of engine time after it lets the level's scripts
		// see the car there, so distant points still register in order.
		foreach (Vector3 p in points)
		{
			car.position = p;
			EngineLoop.Run(1f);
		}
	}

	/// <summary>
	/// From the origin up the z axis, then bending toward +x; the path tests treat these as on the
	/// Curve path's line, with curve[0] as its start.
	/// </summary>
	static readonly Vector3[] curve = { new Vector3(0, 0, 0), new Vector3(0, 0, 15), new Vector3(0, 0, 30), new Vector3(15, 0, 50), new Vector3(40, 0, 60) };

	// A6.2
	[Fact]
	public void PathModeScoresTheRunKeepsTheBestAndUnlocksTheNextPath()
	{
		// Snake's best is seeded before the load so the label after Continue has a stored value to
		// show, while Curve's own best starts at 0.
		PlayerPrefsWrapper.SetFloat(Levels.FreeRoamLevel + "_Snake_Score", 900f);
		var main = Load(Levels.FreeRoamLevel, "path");
		var system = main.GetComponent<InitializeSystem>();
		Assert.True(system.enabled);
		Assert.Equal("Curve", system.pfPathScript.path.name);
		Assert.Equal(new Vector3(0, 0, -10), system.playerCar.transform.position);
		Assert.Equal("Highest Score: 0", system.highScoreLabel.text);
		// Counting the second inside Load, 12 s have passed when the controls are asserted on and
		// the run begins.
		EngineLoop.Run(11f);
		Assert.True(main.GetComponent<RelayGUIInput>().enableControls);
		Assert.False(system.camLookAt.enabled);

		Drive(system.playerCar.transform, curve);
		Assert.StartsWith("Final Score: ", system.finalScoreLabel.text);
		// "Final Score: 512" less its prefix leaves "512".
		float score = float.Parse(system.finalScoreLabel.text.Substring("Final Score: ".Length));
		// 20 s is the time a run should take; this one took about 4 s, on the line all the way.
		Assert.InRange(score, 400f, 600f);
		// The best is stored under the level name plus the path name, and equals the shown score
		// because Curve's old best was 0.
		Assert.Equal(score, PlayerPrefsWrapper.GetFloat(Levels.FreeRoamLevel + "_Curve_Score"));
		Assert.Equal("unlocked", PlayerPrefsWrapper.GetString(Levels.FreeRoamLevel + "_Snake_Status"));
		Assert.True(system.continueButton.gameObject.activeSelf);

		// Continue switches path in place; the label then shows Snake's seeded 900, so the high
		// score is read per path.
		Assert.True(Host.Execute("click UI Root/Continue"));
		Assert.Equal("Snake", system.pfPathScript.path.name);
		Assert.Equal("Snake", system.pathSprite.spriteName);
		Assert.Equal("Highest Score: 900", system.highScoreLabel.text);
		Assert.False(system.continueButton.gameObject.activeSelf);
	}

	[Fact]
	public void ALowerScoreLeavesTheBestAndTheLastPathUnlocksNothing()
	{
		// PathToLoad starts the level on Snake, at its SpawnPoint, and a best of 5000 is seeded so
		// this run cannot beat it.
		PlayerPrefsWrapper.SetString("PathToLoad", "Snake");
		PlayerPrefsWrapper.SetFloat(Levels.FreeRoamLevel + "_Snake_Score", 5000f);
		var main = Load(Levels.FreeRoamLevel, "path");
		var system = main.GetComponent<InitializeSystem>();
		Assert.Equal("Snake", system.pfPathScript.path.name);
		Assert.Equal(GameObject.Find("PathGame/Snake/SpawnPoint").transform.position, system.playerCar.transform.position);
		Assert.Equal("Highest Score: 5000", system.highScoreLabel.text);
		EngineLoop.Run(11f);

		// Points swinging between x 110 and x 90 as z rises 25 a step, treated by the asserts as a
		// finished Snake run.
		Drive(system.playerCar.transform, new Vector3(100, 0, 0), new Vector3(110, 0, 25), new Vector3(90, 0, 50), new Vector3(110, 0, 75));
		Assert.StartsWith("Final Score: ", system.finalScoreLabel.text);
		// The stored 5000 stays; Snake being the last path, no other status is set and Continue
		// stays hidden.
		Assert.Equal(5000f, PlayerPrefsWrapper.GetFloat(Levels.FreeRoamLevel + "_Snake_Score"));
		Assert.Equal(string.Empty, PlayerPrefsWrapper.GetString(Levels.FreeRoamLevel + "_Curve_Status"));
		Assert.False(system.continueButton.gameObject.activeSelf);
	}

	[Fact]
	public void LeavingThePathLosesTheRunUntilTheCarIsBackAtTheStart()
	{
		var main = Load(Levels.FreeRoamLevel, "path");
		var system = main.GetComponent<InitializeSystem>();
		EngineLoop.Run(11f);
		var car = system.playerCar.transform;
		Drive(car, curve[0], curve[1]);
		Assert.StartsWith("Current Score: ", system.currentScoreLabel.text);

		// 20 units to the side of curve[1]: off the line, which loses the run.
		Drive(car, new Vector3(20, 0, 15));
		Assert.False(system.pfPathScript.isInsidePath);
		Assert.Equal("GET BACK TO START", system.isInsidePathLabel.text);
		Assert.True(system.marker.activeSelf);
		Assert.True(system.restartButton.gameObject.activeSelf);
		// Back on the line is not enough: the run is lost until the start.
		Drive(car, curve[2]);
		Assert.Equal("GET BACK TO START", system.isInsidePathLabel.text);

		// Only curve[0], the start, clears the message, marker and restart button; the run can
		// then be finished.
		Drive(car, curve[0]);
		Assert.Equal(string.Empty, system.isInsidePathLabel.text);
		Assert.False(system.marker.activeSelf);
		Assert.False(system.restartButton.gameObject.activeSelf);
		Drive(car, curve[1], curve[2], curve[3], curve[4]);
		Assert.StartsWith("Final Score: ", system.finalScoreLabel.text);
	}

	/// <summary>
	/// Maps t, a fraction of a lap, onto a circle of radius 50 round the origin: t = 0 gives (0, 0,
	/// -50), t = 0.25 gives (50, 0, 0), t = 0.5 gives (0, 0, 50), and every whole t returns to the
	/// start, so 0.3 to 2.4 is just over two laps.
	/// </summary>
	static Vector3 OnRacingLine(float t)
	{
		float angle = t * 2f * Mathf.PI;
		return new Vector3(Mathf.Sin(angle), 0f, -Mathf.Cos(angle)) * 50f;
	}

	// A6.3
	[Fact]
	public void RaceCountsDownRanksTheCarsAndScoresTheFinish()
	{
		Host.Boot();
		Assert.True(Host.Execute("load " + Levels.RaceLevel));
		var racing = Object.FindObjectOfType<RacingSystem>();
		var player = GameObject.Find("PlayerCar");
		var ai = GameObject.Find("AICar1");
		var camera = GameObject.Find("PlayerCar/MainCamera").transform;
		// The countdown holds both cars at 2 s and frees them by 3.5 s; the AI then drives at full
		// motor input while the player's stays 0 with no key held.
		EngineLoop.Run(2f);
		Assert.False(player.GetComponent<CarControl>().enabled);
		Assert.False(ai.GetComponent<CarControl>().enabled);
		EngineLoop.Run(1.5f);
		Assert.True(player.GetComponent<CarControl>().enabled);
		Assert.True(ai.GetComponent<CarControl>().enabled);
		Assert.Equal(1f, ai.GetComponent<CarControl>().motorInput);
		Assert.Equal(0f, player.GetComponent<CarControl>().motorInput);

		// The test moves the player's car by hand: its body is held (kinematic).
		player.rigidbody.isKinematic = true;
		player.transform.position = OnRacingLine(0.25f);
		// 20.1 m/s is 72.36 km/h, which fits the Speed label's 72; t = 0.25 gives the 25% track
		// label.
		player.rigidbody.velocity = new Vector3(0f, 0f, 20.1f);
		EngineLoop.Run(1f);
		Assert.Equal(1, racing.order);
		Assert.Equal("72", GameObject.Find("racingHUD/UI Root (3D)/Speed").GetComponent<UILabel>().text);
		Assert.Equal("1/3", GameObject.Find("racingHUD/UI Root (3D)/Place").GetComponent<UILabel>().text);
		Assert.Equal("0/2", GameObject.Find("racingHUD/UI Root (3D)/Lap").GetComponent<UILabel>().text);
		Assert.Equal("25%", GameObject.Find("racingHUD/UI Root (3D)/TrackPercentage").GetComponent<UILabel>().text);
		Assert.Equal("0:0:0", GameObject.Find("racingHUD/UI Root (3D)/Time").GetComponent<UILabel>().text);
		// The HUD camera keeps its place while the car is on the road.
		Assert.Equal(new Vector3(0f, 2f, -6f), camera.localPosition);

		// The AI cars drive round the line by themselves and lap the player once: it falls to last.
		EngineLoop.Run(15f);
		Assert.Equal(1, ai.GetComponent<ProRacingAI>().lapNumber);
		Assert.Equal(3, racing.order);

		// 0.1 of a lap per 0.1 s carries the player past two laps from the quarter mark; the bound
		// 2.41 keeps the last step when repeated float addition leaves t slightly above 2.4.
		for (float t = 0.3f; t <= 2.41f; t += 0.1f)
		{
			player.transform.position = OnRacingLine(t);
			EngineLoop.Run(0.1f);
		}
		Assert.Equal(2, racing.lapNumber);
		Assert.Equal(1, racing.finalOrder);
		// The score is 30000 less ten per second of finalTime, cut to whole numbers: a finalTime
		// of 20.5 gives 29795.
		Assert.Equal((int)(30000 - racing.finalTime * 10), (int)racing.finalScore);
		Assert.False(racing.transform.Find("racingHUD/UI Root (3D)").gameObject.activeSelf);
		Assert.Equal("1", GameObject.Find("racingHUD/UI Root (2D)/Result/Place").GetComponent<UILabel>().text);
		Assert.Equal(racing.finalScore.ToString("0"), GameObject.Find("racingHUD/UI Root (2D)/Result/Score").GetComponent<UILabel>().text);

		// Restart reloads the race level, so after one frame a new RacingSystem is found.
		Assert.True(Host.Execute("click Result/Restart"));
		EngineLoop.Frame();
		Assert.Equal(Levels.RaceLevel, Application.loadedLevelName);
		Assert.NotSame(racing, Object.FindObjectOfType<RacingSystem>());
	}

	// The race from the menus: the player's keys drive the car, and the result screen leaves.
	[Fact]
	public void RaceChosenFromTheMenusTakesThePlayersInputAndItsResultLeaves()
	{
		Host.Boot();
		Assert.True(Host.Execute("click SinglePlayer"));
		// Mode, track then difficulty, in that order, each choice clicked twice before the next
		// menu's item.
		foreach (var item in new[] { "select_mode_gui/Time Trial", "select_track_gui/" + Levels.RaceLevel, "select_difficulty_gui/Easy" })
		{
			Assert.True(Host.Execute("click " + item));
			Assert.True(Host.Execute("click " + item));
		}
		GarageTests.RunUntilLoaded(Levels.RaceLevel);
		var player = GameObject.Find("PlayerCar");
		EngineLoop.Run(3.5f);
		Vector3 start = player.transform.position;
		Assert.True(Host.Execute("hold UpArrow 2"));
		// The dot product with the car's forward vector counts only movement along its heading:
		// more than 5 units in the 2 s of holding.
		Assert.True(Vector3.Dot(player.transform.position - start, player.transform.forward) > 5f);

		// Then the test takes the car round by hand: its body is held (kinematic).
		player.rigidbody.isKinematic = true;
		// Two laps to the finish; the bound 2.01 keeps the last step despite float drift, as in
		// the previous race.
		for (float t = 0.1f; t <= 2.01f; t += 0.1f)
		{
			player.transform.position = OnRacingLine(t);
			EngineLoop.Run(0.1f);
		}
		Assert.NotNull(GameObject.Find("racingHUD/UI Root (2D)/Result"));
		Assert.True(Host.Execute("click Result/Exit"));
		EngineLoop.Frame();
		Assert.Equal(NetworkChecker.sceneToLoad, Application.loadedLevelName);
	}

	[Fact]
	public void WrongWayAndOffRoadAreFinedOncePerEntryAndCostScore()
	{
		Host.Boot();
		Assert.True(Host.Execute("load " + Levels.RaceLevel));
		var racing = Object.FindObjectOfType<RacingSystem>();
		var player = GameObject.Find("PlayerCar").transform;
		EngineLoop.Run(4f);

		// t falls from 0.2 to 0.05: the line driven backwards, about sixteen placements of 0.1 s
		// each.
		for (float t = 0.2f; t >= 0.05f; t -= 0.01f)
		{
			player.position = OnRacingLine(t);
			EngineLoop.Run(0.1f);
		}
		Assert.True(racing.isInWrongWay);
		Assert.Equal(1, racing.wrongWayFinesNumber);
		// Jumping ahead to t = 0.3 ends the wrong-way state, so the second backward run is a new
		// entry and earns a second fine.
		player.position = OnRacingLine(0.3f);
		EngineLoop.Run(0.1f);
		Assert.False(racing.isInWrongWay);
		for (float t = 0.29f; t >= 0.2f; t -= 0.01f)
		{
			player.position = OnRacingLine(t);
			EngineLoop.Run(0.1f);
		}
		Assert.Equal(2, racing.wrongWayFinesNumber);
		Assert.Equal("2", GameObject.Find("racingHUD/UI Root (3D)/WrongWayCount").GetComponent<UILabel>().text);

		// The ground beside the road, outside the first bend and inside the loop: one fine each
		// time the car leaves the road.
		player.position = new Vector3(40f, 0f, -55f);
		EngineLoop.Run(0.5f);
		Assert.Equal(1, racing.outOfRoadFinesNumber);
		Drive(player, OnRacingLine(0.2f), new Vector3(20f, 0f, -5f), OnRacingLine(0.2f));
		Assert.Equal("2", GameObject.Find("racingHUD/UI Root (3D)/OutOfTrackCount").GetComponent<UILabel>().text);

		for (float t = 0.3f; t <= 2.01f; t += 0.1f)
		{
			player.position = OnRacingLine(t);
			EngineLoop.Run(0.1f);
		}
		Assert.Equal(2, racing.finalWrongWayCount);
		Assert.Equal(2, racing.finalOutOfTrackCount);
		// Two fines of each kind cost 220 points in all, besides ten per second of finalTime.
		Assert.Equal((int)(30000 - 200 - 20 - racing.finalTime * 10), (int)racing.finalScore);
	}

	[Fact]
	public void RaceTriggersReachTheManagerForTheDrivenCarOnly()
	{
		// Built by hand: CarMain with this car as Cars[0], its collider on a child named body, and
		// a second car with its own CarControl and collider.
		var carMain = new GameObject("MAIN").AddComponent<CarMain>();
		var car = new GameObject("car").AddComponent<CarControl>();
		var body = new GameObject("body").AddComponent<BoxCollider>();
		body.transform.parent = car.transform;
		var other = new GameObject("other").AddComponent<CarControl>().gameObject.AddComponent<BoxCollider>();
		carMain.Cars[0] = car;
		var race = new GameObject("Race");
		var start = new GameObject("Start").AddComponent<RaceEnterTrigger>();
		var finish = new GameObject("Finish").AddComponent<RaceExitTrigger>();
		start.transform.parent = finish.transform.parent = race.transform;
		var manager = race.AddComponent<RaceManager>();
		Assert.Same(manager, start.rm);
		Assert.Same(carMain, manager.carMain);

		// The other car's start, then a finish by the driven car that never started, leave
		// lastTime at 0.
		start.gameObject.SendMessage("OnTriggerEnter", other);
		EngineLoop.Run(2f);
		finish.gameObject.SendMessage("OnTriggerEnter", body);
		Assert.Equal(0f, manager.lastTime);

		// The other car's finish does not end the driven car's lap; 3 s of engine time give a
		// lastTime within 0.05 of 3.
		start.gameObject.SendMessage("OnTriggerEnter", body);
		EngineLoop.Run(3f);
		finish.gameObject.SendMessage("OnTriggerEnter", other);
		finish.gameObject.SendMessage("OnTriggerEnter", body);
		Assert.InRange(manager.lastTime, 2.95f, 3.05f);
	}

	// A6.4
	[Fact]
	public void IntroFliesTheCameraToTheCarAndCounts321Go()
	{
		var main = Load(Levels.FreeRoamLevel, "free");
		var rig = GameObject.Find("CameraRig").transform;
		var car = main.GetComponent<InitializeFreeMode>().playerCar.transform;
		var intro = main.GetComponent<PlayMakerProxy>();
		EngineLoop.Run(2f);
		// Half way from the start point to the car after 3 of the 6 s, with no count shown yet.
		Assert.True(Vector3.Distance(rig.position, new Vector3(0f, 15f, -40f)) < 2f);
		Assert.DoesNotContain(new[] { intro.sprite3, intro.sprite2, intro.sprite1, intro.spriteGo, intro.spriteGoFootball }, s => s.activeSelf);
		// 6.2 s after the load the rig is on the car and "3" shows; "2", "1" and "Go" follow a
		// second apart, the controls turning on with Go at 9.2 s and the pause and director
		// buttons replacing Go at 10.2 s.
		EngineLoop.Run(3.2f);
		Assert.Equal(car.position, rig.position);
		Assert.True(intro.sprite3.activeSelf);
		Assert.False(intro.SkipIntroButton.activeSelf);
		EngineLoop.Run(1f);
		Assert.True(intro.sprite2.activeSelf);
		Assert.False(intro.sprite3.activeSelf);
		EngineLoop.Run(1f);
		Assert.True(intro.sprite1.activeSelf);
		Assert.False(main.GetComponent<RelayGUIInput>().enableControls);
		EngineLoop.Run(1f);
		Assert.True(intro.spriteGo.activeSelf);
		Assert.True(main.GetComponent<RelayGUIInput>().enableControls);
		Assert.False(intro.pauseButton.activeSelf);
		EngineLoop.Run(1f);
		Assert.False(intro.spriteGo.activeSelf);
		Assert.True(intro.pauseButton.activeSelf);
		Assert.True(intro.directorButton.activeSelf);
	}

	[Fact]
	public void SkippingTheIntroStopsTheFlightAndCountsAtOnce()
	{
		var main = Load(Levels.FreeRoamLevel, "free");
		var rig = GameObject.Find("CameraRig").transform;
		EngineLoop.Run(1f);
		// Skipped 2 s after the load, mid-flight: the rig stays put, "3" shows at once and the
		// controls are on 3.1 s later.
		Assert.True(Host.Execute("click Skip Intro Button"));
		Vector3 stopped = rig.position;
		Assert.NotEqual(main.GetComponent<InitializeFreeMode>().playerCar.transform.position, stopped);
		Assert.True(GameObject.Find("UI Root/3").activeSelf);
		EngineLoop.Run(3.1f);
		Assert.Equal(stopped, rig.position);
		Assert.True(main.GetComponent<RelayGUIInput>().enableControls);
	}

	// In a level without the GUI manager, the intro still finds that the room is a hangout.
	[Fact]
	public void IntroWithoutTheGuiManagerStillFindsTheHangoutRoom()
	{
		Host.Boot();
		Assert.True(Host.Execute("online " + Levels.FreeRoamLevel + " Free"));
		// Removed at once, before the intro object exists, so the intro's first frame sees no
		// GUIManager.
		Object.DestroyImmediate(Object.FindObjectOfType<GUIManager>());
		var intro = new GameObject("Intro").AddComponent<PlayMakerProxy>();
		EngineLoop.Frame();
		Assert.True(intro.isHangout);
	}

	// A6.5
	[Fact]
	public void DirectorPausesStepsSlowsFollowsAndZooms()
	{
		var main = Load(Levels.FreeRoamLevel, "free");
		EngineLoop.Run(12f);
		var car = main.GetComponent<InitializeFreeMode>().playerCar;
		var cameraRoot = GameObject.Find("Main Camera").transform;

		Assert.True(Host.Execute("click UI Root/Director Button"));
		var director = Director.instance;
		Assert.True(Director.IsVisible);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(GameObject.Find("UI Root").transform.Find("Anchor - Bottom Right - CarControls").gameObject.activeSelf);
		Assert.True(director.playpauseButton.activeSelf);
		Assert.NotNull(cameraRoot.GetComponent<Rigidbody>());

		float time = Time.time;
		// Step moves Time.time on once with timeScale still 0; a further second of engine time
		// leaves it unchanged, so only Step advances a paused game.
		Assert.True(Host.Execute("click Director/Step"));
		Assert.True(Time.time > time);
		Assert.Equal(0f, Time.timeScale);
		time = Time.time;
		EngineLoop.Run(1f);
		Assert.Equal(time, Time.time);

		Assert.True(Host.Execute("click Director/TimeX"));
		Assert.True(Host.Execute("click Director/TimeX"));
		Assert.Equal("0.25x", GameObject.Find("Director/TimeX/label").GetComponent<UILabel>().text);

		Assert.True(Host.Execute("click Director/Follow"));
		Assert.Same(car.transform, GameObject.Find("SelfieStickObject").transform.parent);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("DirectorShouldFollow"));

		Vector3 before = cameraRoot.position;
		// timeScale is still 0 here, so this checks that the zoom moves the camera forward while
		// the game is paused.
		director.SendMessage("zoomIn", true);
		EngineLoop.Run(0.5f);
		Assert.True(Vector3.Dot(cameraRoot.position - before, cameraRoot.forward) > 0.1f);

		Assert.True(Host.Execute("click Director/PlayPause"));
		Assert.Equal(0.25f, Time.timeScale);
		Assert.True(GameObject.Find("UI Root/Anchor - Bottom Right - CarControls").activeSelf);

		Assert.True(Host.Execute("click UI Root/Director Button"));
		Assert.Null(Director.instance);
		Assert.False(Director.IsVisible);
		Assert.Null(cameraRoot.GetComponent<Rigidbody>());

		// Closed while paused, it plays on and gives the controls back.
		Assert.True(Host.Execute("click UI Root/Director Button"));
		Assert.True(Host.Execute("click Director/TimeX"));
		Assert.True(Host.Execute("click Director/Step"));
		Assert.True(Host.Execute("click UI Root/Director Button"));
		Assert.Null(Director.instance);
		Assert.Equal(1f, Settings.DirectorTimeScale);
		Assert.Same(car.transform, GameObject.Find("SelfieStickObject").transform.parent);
	}

	[Fact]
	public void GarageDirectorZoomsInStepsBetweenItsLimitsAndPutsTheCameraBack()
	{
		Host.Boot();
		var camera = GameObject.Find("_Inst_GarageScene/Camera").transform;
		camera.localPosition = new Vector3(0f, 1f, -6f);
		// The zoom shows only while the photo mode is open.
		var zoomIn = GameObject.Find("_Inst_GarageScene").transform.Find("PhotoMode/ZoomIn").gameObject;
		Assert.False(zoomIn.activeSelf);
		Assert.True(Host.Execute("click PhotoMode/ZoomIn"));
		Assert.Equal(-6f, camera.localPosition.z);
		Assert.True(Host.Execute("click PhotoMode/Open"));
		Assert.True(Host.Execute("click PhotoMode/ZoomIn"));
		// The asserts fit steps of 2.5 held inside [-25, 0]: -6, -3.5, -1, then 0 where 1.5 would
		// pass the limit; twelve steps out from 0 would reach -30 but stop at -25.
		Assert.Equal(-3.5f, camera.localPosition.z);
		Assert.True(Host.Execute("click PhotoMode/ZoomIn"));
		Assert.True(Host.Execute("click PhotoMode/ZoomIn"));
		Assert.Equal(0f, camera.localPosition.z);
		for (int i = 0; i < 12; i++)
			Assert.True(Host.Execute("click PhotoMode/ZoomOut"));
		Assert.Equal(-25f, camera.localPosition.z);
		Assert.Equal(1f, camera.localPosition.y);

		Assert.True(Host.Execute("click PhotoMode/Close"));
		Assert.Equal(-6f, camera.localPosition.z);
		Assert.False(zoomIn.activeSelf);
	}

	// A6.6
	[Fact]
	public void EagleLandsOnAStillCarOnceAndTakesOffWhenItMoves()
	{
		var main = Load(Levels.FreeRoamLevel, "free");
		var free = main.GetComponent<InitializeFreeMode>();
		var car = free.playerCar.transform;
		var eagle = Object.FindObjectOfType<Eagle>();
		int sits = GameData.Current.FalconSitsCount;
		// Counting Load's second: unparented at 14 s, collider off by 18 s, sitting on Falconsit
		// by 24 s, which adds one to FalconSitsCount.
		EngineLoop.Run(13f);
		Assert.Null(eagle.transform.parent);
		EngineLoop.Run(4f);
		Assert.False(eagle.collider.enabled);
		EngineLoop.Run(6f);
		Assert.Same(car, eagle.transform.parent);
		Assert.Equal(car.Find("Falconsit").position, eagle.transform.position);
		Assert.Equal(sits + 1, GameData.Current.FalconSitsCount);

		// Moved 5 units, the car loses the eagle within 1.1 s; it lands again within 20 s, but
		// this second landing is not counted.
		car.position += new Vector3(5f, 0f, 0f);
		EngineLoop.Run(1.1f);
		Assert.Null(eagle.transform.parent);
		Assert.True(eagle.collider.enabled);
		EngineLoop.Run(20f);
		Assert.Same(car, eagle.transform.parent);
		Assert.Equal(sits + 1, GameData.Current.FalconSitsCount);
	}

	[Fact]
	public void HatCountsOnceAndOnlyForTheDrivenCar()
	{
		var main = Load(Levels.FreeRoamLevel, "free");
		EngineLoop.Run(12f);
		var free = main.GetComponent<InitializeFreeMode>();
		var snowman = new GameObject("Snowman");
		new GameObject("SnowManBase").transform.parent = snowman.transform;
		var hat = new GameObject("Hat");
		hat.transform.parent = snowman.transform;
		hat.AddComponent<BoxCollider>();
		hat.AddComponent<HatTrigger>();
		// One frame runs so the hat's trigger has started before any hit.
		EngineLoop.Frame();
		// The driven car and a spawned LandCruiser get the same Body/Collider shape, so the two
		// hits differ only in whose car the collider is under.
		var body = new GameObject("Body");
		body.transform.parent = free.playerCar.transform;
		var collider = new GameObject("Collider").AddComponent<BoxCollider>();
		collider.transform.parent = body.transform;
		var otherBody = new GameObject("Body");
		otherBody.transform.parent = Object.Instantiate(Resources.Load<GameObject>("LandCruiser")).transform;
		var otherCollider = new GameObject("Collider").AddComponent<BoxCollider>();
		otherCollider.transform.parent = otherBody.transform;
		int hats = GameData.Current.HatsOffCount;

		// The other car's hit counts nothing and keeps the trigger.
		hat.SendMessage("OnCollisionEnter", new Collision { collider = otherCollider });
		Assert.NotNull(hat.GetComponent<HatTrigger>());
		hat.SendMessage("OnCollisionEnter", new Collision { collider = collider });
		Assert.Equal(hats + 1, GameData.Current.HatsOffCount);
		Assert.Equal("x1", free.styleGui.label.text);
		Assert.Equal("hithat", free.styleGui.texture.File);
		// One frame after the counted hit the trigger is removed, so a further hit adds nothing.
		EngineLoop.Frame();
		Assert.Null(hat.GetComponent<HatTrigger>());
		hat.SendMessage("OnCollisionEnter", new Collision { collider = collider });
		Assert.Equal(hats + 1, GameData.Current.HatsOffCount);
	}

	[Fact]
	public void ConeSpreeNamesTheHitsAndClearsAfterThreeSeconds()
	{
		var spree = new GameObject("ConeSpree").AddComponent<ConeSpreeManager>();
		spree.coneSpreeLabel = new GameObject("Label").AddComponent<UILabel>();
		EngineLoop.Frame();
		Assert.False(spree.coneSpreeLabel.enabled);
		spree.ProcessSpree(1);
		Assert.Equal("First blood", spree.coneSpreeLabel.text);
		Assert.True(spree.coneSpreeLabel.enabled);
		spree.ProcessSpree(2);
		Assert.Equal("Double Kill!!!", spree.coneSpreeLabel.text);
		// The label is still on 2.9 s after the second hit; it is off 3.1 s after the third, and a
		// later count of 1 does not turn it on again.
		EngineLoop.Run(2.9f);
		Assert.True(spree.coneSpreeLabel.enabled);
		spree.ProcessSpree(3);
		Assert.Equal("Kill!ng SPREE!!!", spree.coneSpreeLabel.text);
		EngineLoop.Run(3.1f);
		Assert.False(spree.coneSpreeLabel.enabled);
		spree.ProcessSpree(1);
		Assert.False(spree.coneSpreeLabel.enabled);
	}

	[Fact]
	public void BatsWaitForTheTutorialAndFlyOncePerSession()
	{
		var tutorial = new GameObject("Tutorial");
		var first = new GameObject("Halloween");
		// Built inactive so bats is assigned before the component first runs on activation.
		first.SetActive(false);
		var halloween = first.AddComponent<HalweenBats>();
		halloween.bats = new GameObject("Bats");
		first.SetActive(true);
		// The bats stay hidden while an object named Tutorial exists and show within 0.5 s of its
		// destruction.
		Assert.False(halloween.bats.activeSelf);
		EngineLoop.Run(1f);
		Assert.False(halloween.bats.activeSelf);
		Object.Destroy(tutorial);
		EngineLoop.Run(0.5f);
		Assert.True(halloween.bats.activeSelf);

		var second = new GameObject("Halloween");
		second.SetActive(false);
		var again = second.AddComponent<HalweenBats>();
		again.bats = new GameObject("Bats");
		second.SetActive(true);
		EngineLoop.Frame();
		// A second Halloween object in the same session drops its bats. == is used because Unity's
		// overloaded == reports a destroyed object as null while the reference itself is not.
		Assert.True(again.bats == null);
	}
}
