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
		// Passed through while loading, so the old level goes before the new one comes.
		EngineLoop.RegisterLevel("EmptyScene", () => { });
	}

	public const string FreeRoamLevel = "DesertDrift";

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
	/// carSpawnPoint, and the HUD holds the controls, boosts and notices that MAIN's scripts use.
	/// </summary>
	static void FreeRoam()
	{
		new GameObject("carSpawnPoint");
		GameObject rig = new GameObject("CameraRig");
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

		GameObject main = new GameObject("MAIN");
		main.SetActive(false);
		main.AddComponent<CarMain>();
		PlayMakerProxy intro = main.AddComponent<PlayMakerProxy>();
		intro.MAIN = main;
		intro.MainCamera = rig;
		RelayGUIInput input = main.AddComponent<RelayGUIInput>();
		main.AddComponent<RelayMoga>();
		InitializeFreeMode free = main.AddComponent<InitializeFreeMode>();
		free.enabled = false;
		main.AddComponent<InitializeTimeTrialMode>().enabled = false;
		main.AddComponent<InitializeMultiplayerTimeTrialMode>().enabled = false;
		main.AddComponent<InitializeSystem>().enabled = false;
		SetGameMode mode = main.AddComponent<SetGameMode>();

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
		gui.restoreObjects = new GameObject[] { hud };
		gui.xpAnimation = Prefabs.Child(ui, "XpAnimation");
		Prefabs.Label(gui.xpAnimation, "Xpcount", string.Empty);
		gui.xpAnimation.SetActive(false);
		gui.hangoutChat = Prefabs.Child(ui, "HangoutChat");
		gui.spectatorChat = Prefabs.Child(ui, "SpectatorChat");
		gui.raceTimerButton = input.raceTimerButton = Prefabs.Child(ui, "Race Timer");
		gui.ChangeTargetButton = Add<ChangeTarget>(ui, "ChangeTarget");
		gui.directorButton = intro.directorButton = Prefabs.Button(ui, "Director Button", null, false);
		intro.pauseButton = pause;
		intro.CameraButton = Prefabs.Button(ui, "Camera Button", null, false);
		Prefabs.Button(ui, "ProMode Button", null, false);
		intro.SkipIntroButton = Prefabs.Button(ui, "Skip Intro Button", null, false);
		intro.sprite3 = Prefabs.Label(ui, "3", "3").gameObject;
		intro.sprite2 = Prefabs.Label(ui, "2", "2").gameObject;
		intro.sprite1 = Prefabs.Label(ui, "1", "1").gameObject;
		intro.spriteGo = Prefabs.Label(ui, "Go", "Go").gameObject;
		intro.spriteGoFootball = Prefabs.Label(ui, "GoFootball", "Go").gameObject;

		mode.skipIntroButton = Add<UIImageButton>(ui, "Skip Intro");
		mode.startMultButton = Add<UIImageButton>(ui, "Start Multiplayer");
		free.highScoreLabel = Prefabs.Label(ui, "HighScore", string.Empty);
		free.styleGui = Notice(ui, "StyleGui");
		free.timeIcon = Prefabs.Child(ui, "TimeIcon");
		free.coneIcone = Prefabs.Child(ui, "ConeIcon");

		input.accelerateButton = Add<UIImageButton>(hud, "Accelerate");
		input.reverseButton = Add<UIImageButton>(hud, "Reverse");
		input.leftButton = Add<UIImageButton>(hud, "Left");
		input.rightButton = Add<UIImageButton>(hud, "Right");
		input.handbrakeButton = Add<UIImageButton>(hud, "Handbrake");
		input.tilthandbrakeButton = Add<UIImageButton>(hud, "TiltHandbrake");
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
		input.droneButton = Boost(hud, "Drone").gameObject;
		input.ppGuiDrone = Meter(hud, "DroneMeter");
		input.axleButton = Prefabs.Button(hud, "Axle", null, false);
		input.supplyButton = Boost(hud, "Supply").gameObject;
		input.supplyProgress = Meter(hud, "SupplyMeter");
		input.supplyLabel = input.supplyButton.GetComponentInChildren<UILabel>();
		input.portalButton = Boost(hud, "Portal").gameObject;
		input.portalProgress = Meter(hud, "PortalMeter");
		input.portalLabel = input.portalButton.GetComponentInChildren<UILabel>();

		main.SetActive(true);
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
		Prefabs.Button(scene, "SinglePlayer", null, false).AddComponent<SinglePlayerButton>();
		Prefabs.Button(scene, "SettingsButton", null, false).AddComponent<SettingsButton>();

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
	}
}
