using UnityEngine;

/// <summary>
/// The level builders: the plainest form of each scene that a job loads, made of the objects that
/// the game's code looks up in it. Registered with the engine when the game boots.
/// </summary>
public static class Levels
{
	public static void Register()
	{
		EngineLoop.RegisterLevel(NetworkChecker.sceneToLoad, Garage);
		EngineLoop.RegisterLevel(FreeRoamLevel, FreeRoam);
		EngineLoop.RegisterLevel(RaceLevel, Race);
		// Passed through while loading, so the old level goes before the new one comes.
		EngineLoop.RegisterLevel("EmptyScene", () => { });
		EngineLoop.RegisterLevel(SoccerLevel, Soccer);
	}

	public const string FreeRoamLevel = "DesertDrift";
	// RacingSystem's Restart loads it by this name.
	public const string RaceLevel = "track1";
	public const string SoccerLevel = "SoccerDrift";

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Prefabs.Child(parent, name).AddComponent<T>();
	}

	// A HUD button with its count label.
	static ProgressButton Boost(GameObject hud, string name)
	{
		ProgressButton button = Add<ProgressButton>(hud, name);
		button.gameObject.AddComponent<BoxCollider>();
		Prefabs.Label(button.gameObject, "Label", string.Empty);
		return button;
	}

	// A meter of ten pieces.
	static progressBarGUI Meter(GameObject parent, string name)
	{
		progressBarGUI meter = Add<progressBarGUI>(parent, name);
		for (int i = 0; i < 10; i++)
			Add<UISprite>(meter.gameObject, "piece" + i);
		return meter;
	}

	/// <summary>
	/// The free-roam level: MAIN runs the mode chosen in "gameLogicType", the car spawns at
	/// carSpawnPoint, and the HUD holds the controls, boosts and notices that MAIN's scripts use;
	/// it holds the path game too, so each track runs each mode.
	/// </summary>
	static void FreeRoam()
	{
		Transform carSpawnPoint = new GameObject("carSpawnPoint").transform;
		// Lands on a car that stands still (EagleCall).
		GameObject eagle = new GameObject("Eagle");
		eagle.transform.position = new Vector3(0f, 40f, 100f);
		eagle.AddComponent<SphereCollider>();
		eagle.AddComponent<Eagle>();
		// The director moves the camera's grandparent.
		GameObject rig = Prefabs.Child(new GameObject("Main Camera"), "CameraRig");
		rig.AddComponent<CameraControl>();
		GameObject camera = Prefabs.Child(rig, "MainCamera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<LookAtTheTarget>();
		// Renders the text of the cars' name decals.
		GameObject decalLabel = new GameObject("DecalLabelRenderer");
		decalLabel.AddComponent<Camera>().enabled = false;
		decalLabel.AddComponent<DecalLabelRenderer>().Label = Prefabs.Label(decalLabel, "Label", string.Empty);
		decalLabel.transform.Find("Label").localScale = new Vector3(40f, 40f, 1f);
		// The cars' skid marks and the smoke of their tyres (CarVisuals).
		Prefabs.Child(new GameObject("Skidmarks").AddComponent<Skidmarks>().gameObject, "SkidSmoke").AddComponent<ParticleEmitter>().gameObject.AddComponent<ParticleAnimator>();

		GameObject main = new GameObject("MAIN");
		main.SetActive(false);
		main.AddComponent<CarMain>();
		PlayMakerProxy intro = main.AddComponent<PlayMakerProxy>();
		intro.MAIN = main;
		intro.MainCamera = rig;
		// The intro flies the camera from here to the car.
		intro.camStartPosition = new GameObject("CamStartPosition").transform;
		intro.camStartPosition.position = new Vector3(0f, 30f, -80f);
		RelayGUIInput input = main.AddComponent<RelayGUIInput>();
		main.AddComponent<RelayMoga>();
		InitializeFreeMode free = main.AddComponent<InitializeFreeMode>();
		free.enabled = false;
		InitializeTimeTrialMode time = main.AddComponent<InitializeTimeTrialMode>();
		time.enabled = false;
		InitializeMultiplayerTimeTrialMode online = main.AddComponent<InitializeMultiplayerTimeTrialMode>();
		online.enabled = false;
		online.spawnPosition = carSpawnPoint;
		time.coneSpawnPoint = online.coneSpawnPoint = new GameObject("coneSpawnPoint").transform;
		main.AddComponent<InitializeSystem>().enabled = false;
		SetGameMode mode = main.AddComponent<SetGameMode>();
		// Fires the effect that the Effect button asks for at the player's car.
		main.AddComponent<EffectLauncher>();

		GameObject ui = new GameObject("UI Root");
		GUIManager gui = ui.AddComponent<GUIManager>();
		GameObject hud = Prefabs.Child(ui, "Anchor - Bottom Right - CarControls");
		GameObject pause = Prefabs.Button(ui, "Pause Button", null, false);
		UIButtonMessageParam pauseMessage = pause.AddComponent<UIButtonMessageParam>();
		pauseMessage.target = main;
		pauseMessage.functionName = "PauseGame";
		// Leaves the race (the back key presses it while paused).
		Prefabs.Button(ui, "Main Menu Button", null, false).AddComponent<GoToFirstScene>();
		gui.pauseMenuObject = Prefabs.Child(ui, "Anchor - Pause Menu");
		gui.pauseMenuObject.SetActive(false);
		gui.restoreObjects = new GameObject[] { Prefabs.Child(ui, "Anchor - Bottom Left - CarControls"), hud };
		gui.xpAnimation = Prefabs.Child(ui, "XpAnimation");
		Prefabs.Label(gui.xpAnimation, "Xpcount", string.Empty);
		gui.xpAnimation.SetActive(false);
		gui.hangoutChat = Prefabs.Child(ui, "HangoutChat");
		gui.spectatorChat = Prefabs.Child(ui, "SpectatorChat");
		gui.raceTimerButton = input.raceTimerButton = Prefabs.Child(ui, "Race Timer");
		gui.ChangeTargetButton = Add<ChangeTarget>(ui, "ChangeTarget");
		gui.directorButton = intro.directorButton = Prefabs.Button(ui, "Director Button", null, false);
		Calls(gui.directorButton, main, "ToggleDirectorMode");
		intro.pauseButton = pause;
		intro.CameraButton = Prefabs.Button(ui, "Camera Button", null, false);
		Prefabs.Button(ui, "ProMode Button", null, false);
		intro.SkipIntroButton = Prefabs.Button(ui, "Skip Intro Button", null, false);
		Calls(intro.SkipIntroButton, main, "StopFlyBy");
		intro.sprite3 = Prefabs.Label(ui, "3", "3").gameObject;
		intro.sprite2 = Prefabs.Label(ui, "2", "2").gameObject;
		intro.sprite1 = Prefabs.Label(ui, "1", "1").gameObject;
		intro.spriteGo = Prefabs.Label(ui, "Go", "Go").gameObject;
		intro.spriteGoFootball = Prefabs.Label(ui, "GoFootball", "Go").gameObject;
		// Hidden until the countdown shows them.
		foreach (GameObject count in new GameObject[] { intro.sprite3, intro.sprite2, intro.sprite1, intro.spriteGo, intro.spriteGoFootball })
			count.SetActive(false);

		mode.skipIntroButton = Add<UIImageButton>(ui, "Skip Intro");
		mode.startMultButton = Add<UIImageButton>(ui, "Start Multiplayer");
		free.highScoreLabel = Prefabs.Label(ui, "HighScore", string.Empty);
		free.styleGui = Notice(ui, "StyleGui");
		free.timeIcon = Prefabs.Child(ui, "TimeIcon");
		free.coneIcone = Prefabs.Child(ui, "ConeIcon");

		// The pad: each button held down drives through RelayGUIInput until it is let go.
		input.accelerateButton = Pad(hud, "Accelerate", input.doAccelerate);
		input.reverseButton = Pad(hud, "Reverse", input.doReverse);
		input.leftButton = Pad(hud, "Left", input.doTurnLeft);
		input.rightButton = Pad(hud, "Right", input.doTurnRight);
		input.handbrakeButton = Pad(hud, "Handbrake", input.doHandbrake);
		input.tilthandbrakeButton = Pad(hud, "TiltHandbrake", input.doHandbrake);
		input.boostButton = Add<UIImageButton>(hud, "Boost");
		input.accelerateSlider = Add<UISlider>(hud, "AccelerateSlider");
		input.steeringSlider = Add<UISlider>(hud, "SteeringSlider");
		input.nguiStick = Add<UIJoystick>(hud, "Joystick");
		input.nguiSteering = Add<UISteering>(hud, "Steering");
		input.nosButton = Boost(hud, "Nos");
		input.ppGuiNos = Meter(hud, "NosMeter");
		input.nosButtonPC = Boost(hud, "NosPC");
		input.ppGuiNosPC = Meter(hud, "NosPCMeter");
		input.smokeButton = Boost(hud, "Smoke");
		input.ppGuiSmoke = Meter(hud, "SmokeMeter");
		input.smokeButtonPC = Boost(hud, "SmokePC");
		input.ppGuiSmokePC = Meter(hud, "SmokePCMeter");
		input.effectsButton = Boost(hud, "Effect");
		input.ppGuiEffect = Meter(hud, "EffectMeter");
		input.effectsButtonPC = Boost(hud, "EffectPC");
		input.ppGuiEffectPC = Meter(hud, "EffectPCMeter");
		input.slowmoButton = Boost(hud, "SlowMo");
		input.ppGui = Meter(hud, "SlowMoMeter");
		input.slowmoButtonPC = Boost(hud, "SlowMoPC");
		input.ppGuiPC = Meter(hud, "SlowMoPCMeter");
		input.sirenButton = Boost(hud, "Siren");
		input.droneButton = Add<BoxCollider>(hud, "Drone").gameObject;
		Add<UILabelDynamic>(input.droneButton, "Label");
		Prefabs.Child(input.droneButton, "icon");
		new GameObject("DroneCamera").AddComponent<HoverCem>().gameObject.AddComponent<Camera>().enabled = false;
		input.ppGuiDrone = Meter(hud, "DroneMeter");
		input.axleButton = Prefabs.Button(hud, "Axle", null, false);
		// The icon of the drive in use: four-wheel (icon) or rear-wheel (icon_d).
		Prefabs.Child(input.axleButton, "icon");
		Prefabs.Child(input.axleButton, "icon_d");
		input.supplyButton = Boost(hud, "Supply").gameObject;
		Calls(input.supplyButton, main, "ToggleSupply");
		input.add10NosEffect = Prefabs.Child(hud, "Add10Nos");
		input.add10NosEffect.SetActive(false);
		input.supplyProgress = Meter(hud, "SupplyMeter");
		input.supplyLabel = input.supplyButton.GetComponentInChildren<UILabel>();
		input.portalButton = Boost(hud, "Portal").gameObject;
		Calls(input.portalButton, main, "TogglePortal");
		input.portalProgress = Meter(hud, "PortalMeter");
		input.portalLabel = input.portalButton.GetComponentInChildren<UILabel>();
		Calls(input.nosButton.gameObject, main, "NosOn");
		Calls(input.smokeButton.gameObject, main, "SmokeOn");
		Calls(input.effectsButton.gameObject, main, "EffectOn");
		Calls(input.slowmoButton.gameObject, main, "ToggleSlowMo");
		Calls(input.sirenButton.gameObject, main, "ToggleSiren");
		Calls(input.droneButton, main, "ToggleDroneMode");
		Calls(input.axleButton, main, "ToggleAxle");

		OnlinePieces();
		main.SetActive(true);
		PathGame();
	}

	// A pad button: pressing and letting go call press with true and false.
	static UIImageButton Pad(GameObject hud, string name, System.Action<bool> press)
	{
		UIImageButton button = Add<UIImageButton>(hud, name);
		button.gameObject.AddComponent<BoxCollider>();
		UIEventListener.Get(button.gameObject).onPress = (go, pressed) => press(pressed);
		return button;
	}

	// Clicking the button calls function on target.
	static void Calls(GameObject button, GameObject target, string function)
	{
		UIButtonMessageParam message = button.AddComponent<UIButtonMessageParam>();
		message.target = target;
		message.functionName = function;
	}

	/// <summary>
	/// The path game of the free-roam scene, whose MAIN runs InitializeSystem when
	/// "gameLogicType" is "path", with PathGame holding the paths (each with its waypoints named
	/// after it, SpawnPoint and StartMarker), the path HUD (hidden until the path mode shows it)
	/// and the board the camera shows a good score on.
	/// </summary>
	static void PathGame()
	{
		GameObject main = GameObject.Find("MAIN");
		InitializeSystem system = main.GetComponent<InitializeSystem>();
		GameObject rig = GameObject.Find("CameraRig");
		system.camLookAt = rig.GetComponent<CameraControl>().m_scrSmoothLookAtFromPos = rig.AddComponent<CamSmoothLookAtFromPos>();
		system.smLookAt = GameObject.Find("MainCamera").GetComponent<LookAtTheTarget>();
		system.targetBoard = new GameObject("TargetBoard");

		GameObject game = new GameObject("PathGame");
		GameObject scoring = Prefabs.Child(game, "carPathScroringObj");
		scoring.SetActive(false);
		playerFollowPath follow = scoring.AddComponent<playerFollowPath>();
		follow.paths = new GameObject[]
		{
			Path(game, "Curve", new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 30f), new Vector3(15f, 0f, 50f), new Vector3(40f, 0f, 60f)),
			Path(game, "Snake", new Vector3(100f, 0f, 0f), new Vector3(110f, 0f, 25f), new Vector3(90f, 0f, 50f), new Vector3(110f, 0f, 75f))
		};

		GameObject ui = GameObject.Find("UI Root");
		system.highScoreLabel = Prefabs.Label(ui, "PathHighScore", string.Empty);
		system.finalScoreLabel = Prefabs.Label(ui, "FinalScore", string.Empty);
		system.currentScoreLabel = Prefabs.Label(ui, "CurrentScore", string.Empty);
		system.currentTimeLabel = Prefabs.Label(ui, "CurrentTime", string.Empty);
		system.isInsidePathLabel = Prefabs.Label(ui, "InsidePath", string.Empty);
		system.pathSprite = Add<UISprite>(ui, "PathSprite");
		system.continueButton = Prefabs.Button(ui, "Continue", null, false).AddComponent<UIImageButton>();
		Calls(system.continueButton.gameObject, main, "enableNextPath");
		system.restartButton = Prefabs.Button(ui, "Restart", null, false).AddComponent<UIImageButton>();
		Calls(system.restartButton.gameObject, main, "resetCarToMarker");
		foreach (Component part in new Component[] { system.highScoreLabel, system.finalScoreLabel, system.currentScoreLabel, system.currentTimeLabel, system.isInsidePathLabel, system.pathSprite, system.continueButton, system.restartButton })
			part.gameObject.SetActive(false);
	}

	// A path: the waypoints under an object named after the path, where the car spawns a little
	// before the first one, and the marker of its start.
	static GameObject Path(GameObject game, string name, params Vector3[] points)
	{
		GameObject path = Prefabs.Child(game, name);
		GameObject line = Prefabs.Child(path, name);
		line.AddComponent<wayPointsPath>();
		for (int i = 0; i < points.Length; i++)
			Prefabs.Child(line, "WP" + i).transform.position = points[i];
		Prefabs.Child(path, "SpawnPoint").transform.position = points[0] + (points[0] - points[1]).normalized * 10f;
		Prefabs.Child(path, "StartMarker").transform.position = points[0];
		return path;
	}

	/// <summary>
	/// The race against AI cars: RacingSystem with its HUD (racingHUD, whose UI Root (3D) shows
	/// the race and UI Root (2D) the result, which leaves or runs the race again), the player's car
	/// and two AI cars, and the racing line they follow round the loop. It stands in the free-roam
	/// scene, whose MAIN takes the player's input and pauses, but runs no mode and no fly-by of its
	/// own: the race hands its car to the input.
	/// </summary>
	static void Race()
	{
		FreeRoam();
		GameObject main = GameObject.Find("MAIN");
		main.GetComponent<SetGameMode>().enabled = false;
		main.GetComponent<PlayMakerProxy>().enabled = false;
		main.GetComponent<PlayMakerProxy>().SkipIntroButton.SetActive(false);
		// The ground beside the road: inside the loop, and outside it at the first bend, where a
		// car that goes straight on from the start drives.
		GameObject offRoad = new GameObject("OffRoad");
		offRoad.layer = LayerMask.NameToLayer("Groundouter");
		offRoad.AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
		BoxCollider bend = offRoad.AddComponent<BoxCollider>();
		bend.center = new Vector3(60f, 0f, -60f);
		bend.size = new Vector3(60f, 1f, 28f);
		GameObject line = new GameObject("RacingLine");
		line.AddComponent<RacingLine>();
		for (int i = 0; i < 8; i++)
		{
			float angle = i * Mathf.PI / 4f;
			Prefabs.Child(line, "Point" + i).transform.position = new Vector3(Mathf.Sin(angle), 0f, -Mathf.Cos(angle)) * 50f;
		}
		GameObject player = RaceCar("PlayerCar", new Vector3(0f, 0f, -50f), false);
		player.AddComponent<OutOfRoadChecking>();
		player.AddComponent<CarSpeedFines>();
		GameObject camera = Prefabs.Child(player, "MainCamera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.localPosition = new Vector3(0f, 2f, -6f);

		GameObject system = new GameObject("RacingSystem");
		system.SetActive(false);
		system.AddComponent<AudioSource>();
		RacingSystem racing = system.AddComponent<RacingSystem>();
		racing.carObject = player;
		racing.requiredLapNumber = 2;
		racing.exitLevelName = NetworkChecker.sceneToLoad;
		RacingHUD hud = Add<RacingHUD>(system, "racingHUD");
		hud.racingSystem = racing;
		hud.car = player;
		hud.cameraObject = camera;
		hud.speedoMaxAngle = 270;
		hud.speedoMaxSpeed = 200;
		GameObject ui3d = Prefabs.Child(hud.gameObject, "UI Root (3D)");
		hud.speedoNeedle = Prefabs.Child(ui3d, "SpeedoNeedle");
		hud.speedLabel = Prefabs.Label(ui3d, "Speed", string.Empty);
		hud.wrongWayCountLabel = Prefabs.Label(ui3d, "WrongWayCount", string.Empty);
		hud.outOfTrackCountLabel = Prefabs.Label(ui3d, "OutOfTrackCount", string.Empty);
		hud.speedFinesLabel = Prefabs.Label(ui3d, "SpeedFines", string.Empty);
		hud.lapCounter = Prefabs.Label(ui3d, "Lap", string.Empty);
		hud.order = Prefabs.Label(ui3d, "Place", string.Empty);
		hud.trackPercentage = Prefabs.Label(ui3d, "TrackPercentage", string.Empty);
		hud.time = Prefabs.Label(ui3d, "Time", string.Empty);
		hud.wrongWayStop = Add<UISprite>(ui3d, "WrongWayStop");
		hud.steering = Add<UISprite>(ui3d, "Steering");
		hud.steering_h = Add<UISprite>(ui3d, "Steering_h");
		hud.wrongWay = Add<UISprite>(ui3d, "WrongWay");
		hud.wrongWay_h = Add<UISprite>(ui3d, "WrongWay_h");
		hud.outOfTrack = Add<UISprite>(ui3d, "OutOfTrack");
		hud.outOfTrack_h = Add<UISprite>(ui3d, "OutOfTrack_h");
		hud.brake = Add<UISprite>(ui3d, "Brake");
		hud.brake_h = Add<UISprite>(ui3d, "Brake_h");
		GameObject ui2d = Prefabs.Child(hud.gameObject, "UI Root (2D)");
		hud.finalResultHud = Prefabs.Child(ui2d, "Result");
		hud.finalPosLabel = Prefabs.Label(hud.finalResultHud, "Place", string.Empty);
		hud.finalTimeLabel = Prefabs.Label(hud.finalResultHud, "Time", string.Empty);
		hud.finalWrongWayLabel = Prefabs.Label(hud.finalResultHud, "WrongWay", string.Empty);
		hud.finalOutOfTrackLabel = Prefabs.Label(hud.finalResultHud, "OutOfTrack", string.Empty);
		hud.finalSpeedFinesLabel = Prefabs.Label(hud.finalResultHud, "SpeedFines", string.Empty);
		hud.finalScoreValue = Prefabs.Label(hud.finalResultHud, "Score", string.Empty);
		Calls(Prefabs.Button(hud.finalResultHud, "Exit", null, false), system, "Exit");
		Calls(Prefabs.Button(hud.finalResultHud, "Restart", null, false), system, "Restart");
		system.SetActive(true);
		racing.aiCars.Add(RaceCar("AICar1", new Vector3(-4f, 0f, -48f), true));
		racing.aiCars.Add(RaceCar("AICar2", new Vector3(4f, 0f, -52f), true));
	}

	// A car that ProRacingAI follows round the racing line with; only the AI cars take its input.
	static GameObject RaceCar(string name, Vector3 position, bool ai)
	{
		GameObject car = new GameObject(name);
		car.SetActive(false);
		car.AddComponent<Rigidbody>();
		CarControl control = car.AddComponent<CarControl>();
		control.WheelFL = Prefabs.Wheel(car, "WheelFL");
		control.WheelFR = Prefabs.Wheel(car, "WheelFR");
		control.WheelRL = Prefabs.Wheel(car, "WheelRL");
		control.WheelRR = Prefabs.Wheel(car, "WheelRR");
		// Placed once its wheels are on it, so they stand where it stands.
		car.transform.position = position;
		car.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		AI4EdyVehiclePhysics physics = car.AddComponent<AI4EdyVehiclePhysics>();
		physics.AI = car.AddComponent<ProRacingAI>();
		physics.applyInput = ai;
		car.SetActive(true);
		return car;
	}

	// What the online pieces use: the number plates, the supply drop point ahead of the start and
	// the portal spawner.
	static void OnlinePieces()
	{
		NumbersPlatesPrefabs plates = new GameObject("NumbersPlates").AddComponent<NumbersPlatesPrefabs>();
		plates.plates = new GameObject[] { Resources.Load<GameObject>("Plates/Abu Dhabi") };
		SupplySpawnPoint supply = new GameObject("SupplySpawnPoint").AddComponent<SupplySpawnPoint>();
		supply.prefab = "Supply";
		supply.transform.position = new Vector3(0f, 0f, 20f);
		PortalSpawner portals = new GameObject("PortalSpawner").AddComponent<PortalSpawner>();
		portals.layerWall = 1 << LayerMask.NameToLayer("wall");
		portals.layerGround = 1 << LayerMask.NameToLayer("ground");
		GameObject room = new GameObject("MysteryRoom");
		room.AddComponent<MysteryRoom>();
		Add<RoomTrigger>(room, "Door").gameObject.AddComponent<BoxCollider>().isTrigger = true;
	}

	/// <summary>
	/// The football arena: the free-roam level with a pitch. Each goal is defended by its team; the
	/// ball comes out at the centre (the Ball button), the score card shows the scores, and the area
	/// turns the camera to the ball.
	/// </summary>
	static void Soccer()
	{
		FreeRoam();
		GameObject pitch = new GameObject("Pitch");
		FootballGameController football = pitch.AddComponent<FootballGameController>();
		football.CenterSpawn = Prefabs.Child(pitch, "CenterSpawn").transform;
		football.CenterSpawn.position = new Vector3(0f, 0.5f, 60f);
		football.redGoal = Goal(pitch, "RedGoal", FootballTeam.Red, new Vector3(0f, 0.5f, 20f));
		football.blueGoal = Goal(pitch, "BlueGoal", FootballTeam.Blue, new Vector3(0f, 0.5f, 100f));
		Add<FootballAreaTrigger>(pitch, "Area").gameObject.AddComponent<BoxCollider>().isTrigger = true;
		BallSpawnPoint ball = Add<BallSpawnPoint>(pitch, "BallSpawnPoint");
		ball.prefab = "SoccerBall";
		ball.transform.position = football.CenterSpawn.position;

		GameObject ui = GameObject.Find("UI Root");
		football.ScoreCard = Prefabs.Child(ui, "ScoreCard");
		Prefabs.Label(football.ScoreCard, "RedScore", "0");
		Prefabs.Label(football.ScoreCard, "BlueScore", "0");
		Calls(Prefabs.Button(ui, "Ball", null, false), GameObject.Find("MAIN"), "CreateBall");
	}

	static FootballGoal Goal(GameObject pitch, string name, FootballTeam team, Vector3 position)
	{
		FootballGoal goal = Add<FootballGoal>(pitch, name);
		goal.Team = team;
		goal.transform.position = position;
		goal.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		goal.goalEffect = Prefabs.Child(goal.gameObject, "GoalEffect");
		goal.goalEffect.SetActive(false);
		goal.disableGoalEffectAfter = 3f;
		return goal;
	}

	// A notice that shows a text and an icon for a while.
	static TimedObject Notice(GameObject parent, string name)
	{
		TimedObject notice = Add<TimedObject>(parent, name);
		Prefabs.Label(notice.gameObject, "Label", string.Empty);
		Add<UITextureDynamic>(notice.gameObject, "Icon");
		return notice;
	}

	static void Garage()
	{
		GameObject scene = new GameObject("_Inst_GarageScene");
		GameObject camera = Prefabs.Child(scene, "Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<LookAtTheTarget>();
		scene.AddComponent<CameraRotate>().cameraObject = camera;
		Prefabs.Button(scene, "Exit", null, false).AddComponent<PopGuiButton>();
		Prefabs.Button(scene, "PrivacyPolicyButton", null, false).AddComponent<PrivacyPolicyButton>();
		// The garage's photo mode: its buttons open and close it and zoom the camera in steps; the
		// zoom buttons show while it is open.
		GameObject photo = Prefabs.Child(scene, "PhotoMode");
		photo.AddComponent<DirectorGarage>();
		foreach (string function in new string[] { "Open", "ZoomIn", "ZoomOut", "Close" })
			Calls(Prefabs.Button(photo, function, null, false), photo, function);
		GameObject[] zoom = { photo.transform.Find("ZoomIn").gameObject, photo.transform.Find("ZoomOut").gameObject };
		Shows(photo.transform.Find("Open").gameObject, zoom, true);
		Shows(photo.transform.Find("Close").gameObject, zoom, false);
		foreach (GameObject button in zoom)
			button.SetActive(false);
		Prefabs.Button(scene, "SinglePlayer", null, false).AddComponent<SinglePlayerButton>();
		Prefabs.Button(scene, "SettingsButton", null, false).AddComponent<SettingsButton>();
		// Online: the lobby's menu and the quick matches.
		Prefabs.Button(scene, "Multiplayer", null, false).AddComponent<PhotonStartMultiPlayer>();
		Prefabs.Button(scene, "QuickPlay", null, false).AddComponent<MultiplayerQuickPlay>();
		Prefabs.Button(scene, "SoccerPlay", null, false).AddComponent<MultiplayerSoccerPlay>();
		// The drift club screen (back closes it); the store buys the club.
		Opens(scene, "DriftClubButton", "DriftClub");
		scene.AddComponent<ToggleUnlockButton>();
		InboxAndSupport(scene);

		// The music radio: its volume follows the saved music volume, loaded first.
		scene.AddComponent<AdjustAudioOnStart>();
		GameObject radio = Prefabs.Child(scene, "Radio");
		radio.SetActive(false);
		radio.AddComponent<BoxCollider>();
		radio.AddComponent<AudioSource>();
		radio.AddComponent<ControlAudioVolumeJava>();
		Add<UISprite>(radio, "Icon");
		radio.AddComponent<RadioChanger>().audios = new string[] { "Radio/Track1", "Radio/Track2", "Radio/Track3" };
		radio.SetActive(true);
		// The ad countdown: StartTimer(car id) counts down, then the ad playlist plays.
		AdsPlaylist ads = Add<AdsPlaylist>(scene, "AdsPlaylist");
		ads.textLabel = Prefabs.Label(ads.gameObject, "Label", string.Empty);
		ads.progressBar = Meter(ads.gameObject, "Progress");
		ads.carButton = Add<CarButton>(ads.gameObject, "CarButton");

		Prefabs.Label(scene, "PlayerName", string.Empty).gameObject.AddComponent<GarageName>();
		Opens(scene, "Profile", "ProfilePage");
		Opens(scene, "Stats", "StatsPage");
		Opens(scene, "Rewards", "RewardsPage");
		Prefabs.Button(scene, "Leaderboard", null, false).AddComponent<MultiplayerLeaderboard2>();
		Prefabs.Button(scene, "ConeBoard", null, false).AddComponent<MultiplayerLeaderboard>();
		// Today's login XP, shown once a day; Close hides it.
		GameObject dailyXP = Prefabs.Child(scene, "DailyXP");
		GameObject dailyView = Prefabs.Child(dailyXP, "Camera");
		Add<UITextureDynamic>(dailyView, "background");
		UILabelDynamic dailyLabel = Add<UILabelDynamic>(dailyView, "Label");
		Calls(Prefabs.Button(dailyView, "Close", null, false), dailyXP, "Close");
		dailyXP.AddComponent<DailyXPReward>().Label = dailyLabel;
		// Decorations shown during Ramadan, and during the scheduled national day.
		Decoration(scene, "RamadanLights", string.Empty);
		Decoration(scene, "NationalDayFlags", "NationalDay");
	}

	// Clicking the button shows (or hides) the objects.
	static void Shows(GameObject button, GameObject[] objects, bool show)
	{
		button.AddComponent<EventListener>().OnClicked += (listener, data) =>
		{
			foreach (GameObject go in objects)
				go.SetActive(show);
		};
	}

	// A button that opens a screen of the main menu.
	static void Opens(GameObject parent, string name, string screen)
	{
		CreatePrefabCommand command = Prefabs.Button(parent, name, "Do", false).AddComponent<CreatePrefabCommand>();
		command.create = new[] { screen };
		command.addToPoolProperty.poolName = "MainMenuView";
		command.addToPoolProperty.addType = AddToPoolProperty.AddType.ReplaceLast;
	}

	// Shown while the event runs (Ramadan when no event is named); set up before it wakes.
	static void Decoration(GameObject parent, string name, string onEvent)
	{
		GameObject go = Prefabs.Child(parent, name);
		go.SetActive(false);
		RamadanEnabled decoration = go.AddComponent<RamadanEnabled>();
		decoration.Enable = true;
		decoration.OnEvent = onEvent;
		go.SetActive(true);
	}

	/// <summary>
	/// The garage's inbox (InboxButton shows it) and support chat: SupportButton opens its window,
	/// and its badge shows the count of unread answers.
	/// </summary>
	static void InboxAndSupport(GameObject scene)
	{
		GameObject inbox = (GameObject)Object.Instantiate(Resources.Load("Inbox"));
		inbox.name = "Inbox";
		Calls(Prefabs.Button(scene, "InboxButton", null, false), inbox, "Show");

		GameObject support = Prefabs.Child(scene, "SupportButton");
		support.SetActive(false);
		support.AddComponent<BoxCollider>();
		SupportChatChecker checker = support.AddComponent<SupportChatChecker>();
		checker.guiObject = Prefabs.Child(support, "Badge");
		checker.chatCountLabel = Prefabs.Label(checker.guiObject, "Count", string.Empty);
		CreatePrefabCommand open = support.AddComponent<CreatePrefabCommand>();
		open.create = new string[] { "SupportChat" };
		open.addToPoolProperty.poolName = "MainMenuView";
		open.addToPoolProperty.addType = AddToPoolProperty.AddType.ReplaceLast;
		Calls(support, support, "Do");
		support.SetActive(true);
	}
}
