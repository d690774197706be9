using UnityEngine;

/// <summary>
/// The prefab builders: the plainest form of each prefab that a job loads through Resources, made
/// of the objects, components and fields that the game's code looks up in it. Registered with the
/// engine when the game boots.
/// </summary>
public static class Prefabs
{
	public static void Register()
	{
		EngineLoop.RegisterAsset("XInput", XInputAsset);
		EngineLoop.RegisterPrefab("LandCruiser", () => Car("LandCruiser"));
		EngineLoop.RegisterPrefab("Racer", Racer);
		EngineLoop.RegisterPrefab("Plates/Abu Dhabi", () => Plate("Abu Dhabi"));
		EngineLoop.RegisterPrefab("Cone", () => Networked("Cone"));
		EngineLoop.RegisterPrefab("Supply", Supply);
		EngineLoop.RegisterPrefab("SoccerBall", SoccerBall);
		EngineLoop.RegisterPrefab("PortalEnter", () => Portal<PortalEnter>("PortalEnter"));
		EngineLoop.RegisterPrefab("PortalExit", () => Portal<PortalExit>("PortalExit"));
		EngineLoop.RegisterPrefab("WatcherGui", WatcherGui);
		EngineLoop.RegisterPrefab("Messages/PleaseWait", () => Message("PleaseWait", "Please wait..."));
		EngineLoop.RegisterPrefab("Messages/Quit", Quit);
		EngineLoop.RegisterPrefab("Messages/EnterPassword", () => InputMessage("EnterPassword", "Enter the password", "OnPasswordSubmit", "OnPasswordCancel"));
		EngineLoop.RegisterPrefab("Messages/WrongPassword", () => ClosingMessage("WrongPassword", "Wrong password"));
		EngineLoop.RegisterPrefab("PrivacyPolicy", PrivacyPolicy);
		EngineLoop.RegisterPrefab("Director", DirectorPanel);
		EngineLoop.RegisterAsset("TrackListData", TrackList);
		EngineLoop.RegisterAsset("ModeListData", ModeList);
		EngineLoop.RegisterAsset("DifficultyListData", DifficultyList);
		EngineLoop.RegisterPrefab("single_player_gui", () => new GameObject("single_player_gui"));
		EngineLoop.RegisterPrefab("select_mode_gui", ModeScreen);
		EngineLoop.RegisterPrefab("select_track_gui", TrackScreen);
		EngineLoop.RegisterPrefab("select_difficulty_gui", DifficultyScreen);
		EngineLoop.RegisterPrefab("prefs/progressBarMeshed", ProgressBar);
		EngineLoop.RegisterPrefab("prefs/UI Root (2D) (Shutter2)", Shutter);
		EngineLoop.RegisterPrefab("UI Root (2D)(settings)", SettingsScreen);
		EngineLoop.RegisterPrefab("DriftClub", DriftClubScreen);

		Notice("DriftClubIsNotAvailableInOffline", "Drift clubs are not available offline.");
		Notice("DriftOnlineIsNotAvailableForOffline", "Online drifting is not available offline.\n{0}");
		Notice("FriendsAreNotAvailableInOffline", "Friends are not available offline.");
		Notice("ProblemInConnectingServer", "There was a problem connecting to the server.");
		Notice("ServerNotRespondingTryLater", "The server is not responding, try again later.");
		Notice("GameIsOldVersion", "This game runs an older version.");
		Notice("UpdateToJoin", "Update the game to join this game.");
		Notice("RoomIsFull", "The room is full.");
		Notice("CannotFindRoom", "Cannot find the room.");
		Notice("LessThanTwoMinutesLeft", "Less than two minutes are left in this game.");
		Notice("WrongPasswordLength", "The password needs at least 3 characters.");
		Notice("TimeLimitExceeded", "Loading took too long.");
		Notice("NoStateToShow", "There are no stats to show.");
		Notice("UserIsBlocked", "{0} is blocked.");
		Notice("Ban", "You are banned ({2}): {0}\nTime left: {1}");
		Notice("CreateClubError", "{0}");
		Notice("JoinClubError", "{0}");
		Notice("ToggleLockClubError", "{0}");
		Notice("ClubKickError", "{0}");
		Notice("GetClubInfo", "{0}");
		Notice("ReportPlayer", "{0}");
		EngineLoop.RegisterPrefab("Messages/WaitingOtherPlayers", WaitingOtherPlayers);

		Progress("LoadingTopPlayers", "Loading the top players...");
		Progress("JoiningClub", "Joining the club...");
		Progress("LeavingClub", "Leaving the club...");
		Progress("ChangingClubState", "Changing the club's state...");
		Progress("KickingPlayer", "Kicking the player...");
		Progress("CreatingEvent", "Creating the event...");
		Progress("UpgradingEvent", "Upgrading the event...");
		Progress("ReportingPlayer", "Reporting the player...");

		Question("Report", "Report this message?", "_DoReportOK");
		Question("Mute", "Mute {0}?", "_DoMuteOK");
		Question("Invite", "Ask {0} to be your friend?", "_DoInviteOK");
		Question("Join", "Join the game of {0}?", "_DoJoinOK");
		Question("DeleteChat", "Delete the chat with {0}?", "_DoDelete");
		Question("KickPlayerFromClub", "Kick {0} out of the club?", "DoKick");
		EngineLoop.RegisterPrefab("Messages/UploadImage", UploadImage);
		EngineLoop.RegisterPrefab("Messages/CreateClub", () => Reply("CreateClub", "{0}", "OnCreateClubOK", true));
		EngineLoop.RegisterPrefab("Messages/FailedToGetRewards", () => Reply("FailedToGetRewards", "Failed to get the rewards.", "OnOK", true));
		// The caller closes these itself.
		EngineLoop.RegisterPrefab("Messages/EnterTextToProceed", () => Reply("EnterTextToProceed", "Enter a text to proceed.", "OnEnterTextToProceedOk", false));
		EngineLoop.RegisterPrefab("Messages/ReportPlayerText", ReportPlayerText);
		EngineLoop.RegisterPrefab("Messages/PrivateMessage", () => InputMessage("PrivateMessage", "Message to {0}", "OnOK", "OnCancel", false));
		EngineLoop.RegisterPrefab("Messages/EditPlayerName", () => InputMessage("EditPlayerName", "Your name", "OnOKEditPlayerName", "OnCancelEditPlayerName"));
		EngineLoop.RegisterPrefab("Inbox", Inbox);
		EngineLoop.RegisterPrefab("CreateGroup", CreateGroupDialog);
		EngineLoop.RegisterPrefab("SupportChat", SupportChat);

		EngineLoop.RegisterPrefab("ProfilePage", () => Profile("ProfilePage", true));
		EngineLoop.RegisterPrefab("FriendsProfile", () => Profile("FriendsProfile", false));
		EngineLoop.RegisterPrefab("StatsPage", StatsPage);
		EngineLoop.RegisterPrefab("DriftKingBoard", () => DriftKingBoard("DriftKingBoard", false));
		EngineLoop.RegisterPrefab("DriftKingBoard_ingame", () => DriftKingBoard("DriftKingBoard_ingame", true));
		EngineLoop.RegisterPrefab("leaderboard_Label", ConeBoard);
		EngineLoop.RegisterPrefab("RewardsPage", RewardsPage);
		EngineLoop.RegisterPrefab("RewardClaim", RewardClaim);

		// The online lobby.
		EngineLoop.RegisterPrefab("Messages/YouDontHaveSoccerArena", SoccerArenaMessage);
		EngineLoop.RegisterPrefab("photon_multiplayer_menu", OnlineMenu);
		EngineLoop.RegisterPrefab("photon_multiplayer_hosts", RoomList);
		EngineLoop.RegisterPrefab("photon_multiplayer_players", WaitingRoom);
		EngineLoop.RegisterPrefab("photon_select_track_gui", OnlineTrackScreen);
		EngineLoop.RegisterPrefab("prefs/progressBarMeshedMulti", OnlineProgressBar);
	}

	static void Notice(string name, string text)
	{
		EngineLoop.RegisterPrefab("Messages/" + name, () => ClosingMessage(name, text));
	}

	static void Progress(string name, string text)
	{
		EngineLoop.RegisterPrefab("Messages/" + name, () => Message(name, text));
	}

	// OK sends its reply to the caller; OK and Cancel close the dialog.
	static void Question(string name, string text, string ok)
	{
		EngineLoop.RegisterPrefab("Messages/" + name, () =>
		{
			GameObject go = Message(name, text);
			Button(go, "OK", ok, true);
			Button(go, "Cancel", null, true);
			return go;
		});
	}

	// One OK button with the caller's reply.
	static GameObject Reply(string name, string text, string ok, bool closes)
	{
		GameObject go = Message(name, text);
		Button(go, "OK", ok, closes);
		return go;
	}

	/// <summary>
	/// A car as InitializeFreeMode spawns it: its controls with the four wheels, settings, the
	/// physics state that NOS changes and the "nostank" that holds the NOS kit. Online the same car
	/// is instantiated over the network: its PhotonView streams what NetworkRigidbody writes.
	/// </summary>
	static GameObject Car(string name)
	{
		GameObject car = new GameObject(name);
		car.AddComponent<Rigidbody>();
		CarControl control = car.AddComponent<CarControl>();
		control.WheelFL = Wheel(car, "WheelFL");
		control.WheelFR = Wheel(car, "WheelFR");
		control.WheelRL = Wheel(car, "WheelRL");
		control.WheelRR = Wheel(car, "WheelRR");
		car.AddComponent<CarSettings>();
		car.AddComponent<CarPhysicsController>();
		car.AddComponent<PhotonView>();
		// The director and the style events find the car by it; it seats the driver.
		car.AddComponent<NetworkRigidbody>();
		Child(car, "RacerSeatPosition");
		car.AddComponent<PortalSupport>();
		// The eagle lands on Falconsit when the car stands still.
		car.AddComponent<EagleCall>();
		Child(car, "Falconsit");
		Child(car, "nostank");
		NameDecal(car);
		OnlineParts(car);
		DrivingParts(car, control);
		return car;
	}

	// The car's own scripts, each with the parts its code looks up: gauges, visuals, fuel, roll,
	// sand and water, brake light, axle, detail, flag, ghutra, interior, speaker and effects.
	static void DrivingParts(GameObject car, CarControl control)
	{
		// AttachSpeedo writes the speed into the gauge, which shows it; the dash needle reads the car.
		car.AddComponent<AttachSpeedo>();
		GameObject speedo = Child(car, "Speedo");
		speedo.AddComponent<speedMeterGUI>().speedLabel = Label(speedo, "Speed", "0");
		CarVisuals visuals = car.AddComponent<CarVisuals>();
		visuals.PivotFL = WheelVisual(car, "FL", out visuals.MeshFL);
		visuals.PivotFR = WheelVisual(car, "FR", out visuals.MeshFR);
		visuals.PivotRL = WheelVisual(car, "RL", out visuals.MeshRL);
		visuals.PivotRR = WheelVisual(car, "RR", out visuals.MeshRR);
		// Put at a tyre that bursts.
		visuals.puncheredTyre = new GameObject("PuncturedTyre");
		CarFuel fuel = car.AddComponent<CarFuel>();
		fuel.maxLiter = fuel.currentLiter = 60f;
		fuel.spendRate = 0.1f;
		CarAntiRollBar2 roll = car.AddComponent<CarAntiRollBar2>();
		roll.centerOffMass = Child(car, "CenterOfMass").transform;
		roll.rollThreshold = 10f;
		roll.maxRoll = 30f;
		roll.sideRange = 1f;
		roll.downRange = 0.5f;
		Child(Child(car, "Sand"), "Dust").AddComponent<ParticleEmitter>().transform.parent.gameObject.AddComponent<CarSand>();
		Child(Child(car, "Water"), "Spray").AddComponent<ParticleSystem>().transform.parent.gameObject.AddComponent<CarWater>();
		// The second material of the body is the brake light's.
		BrakeLight brakeLight = car.AddComponent<BrakeLight>();
		brakeLight.carBody = Child(car, "Body");
		brakeLight.brakeMaterials = new Material[] { new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Self-Illumin/Diffuse")) };
		brakeLight.carBody.AddComponent<MeshRenderer>().materials = new Material[] { new Material(Shader.Find("Diffuse")), brakeLight.brakeMaterials[0] };
		brakeLight.brakeMaterialIndex = 1;
		AxleSupport axle = car.AddComponent<AxleSupport>();
		axle.ActivateOnRearWheel = new GameObject[] { Child(car, "RWD") };
		axle.ActivateOnFourWheel = new GameObject[] { Child(car, "4WD") };
		CarLOD lod = car.AddComponent<CarLOD>();
		lod.visual = visuals;
		lod.projectors = new System.Collections.Generic.List<Projector> { Child(car, "Projector_Shadow").AddComponent<Projector>() };
		lod.projectorDisableDistance = 100f;

		// The flag waves with speed and shows the driver's chosen flag.
		GameObject flag = car.transform.Find("flag").gameObject;
		flag.AddComponent<Animation>();
		flag.AddComponent<FlagAnimation>();
		flag.AddComponent<SetTextureFromPlayerPref>().key = "driver_flag_texture";
		GhutraAnimation ghutra = Child(car, "Ghutra").AddComponent<GhutraAnimation>();
		ghutra.anim = ghutra.gameObject.AddComponent<Animation>();

		// The interior, seen from the dash (pro mode): its cone arrow and speedometer needle.
		CarInterior interior = car.AddComponent<CarInterior>();
		interior.Interior_hi = Child(car, "Interior_hi");
		interior.coneDir = Child(interior.Interior_hi, "ConeArrow").AddComponent<LookAtTheTarget>();
		interior.Interior_lo = Child(car, "Interior_lo");
		interior.incarSpeedometer = Child(car, "Speedometer");
		SpeedoMeter needle = Child(interior.incarSpeedometer, "Needle").AddComponent<SpeedoMeter>();
		needle.car = car;
		needle.maxAngle = 270;
		needle.maxSpeed = 200;
		needle.axis = SpeedoMeter.Axis.Z;

		// The speaker plays music when clicked; its cone shows while it plays.
		GameObject speaker = Child(car, "Speaker");
		speaker.AddComponent<BoxCollider>();
		SlamJam slamJam = speaker.AddComponent<SlamJam>();
		slamJam.audiosrc = speaker.AddComponent<AudioSource>();
		slamJam.speaker = Child(speaker, "Cone");

		// An effect child for each effect the garage can choose (TNT, the default): the copy that
		// fires breaks into its pieces and pushes the cars near it.
		car.AddComponent<PreloadEffects>();
		GameObject tnt = Child(car, "TNT");
		tnt.SetActive(false);
		tnt.AddComponent<BoxCollider>();
		tnt.AddComponent<AudioSource>().clip = (AudioClip)Resources.Load("TNT", typeof(AudioClip));
		ShatterScreen shatter = tnt.AddComponent<ShatterScreen>();
		shatter.shatter = Child(tnt, "Whole");
		shatter.breakableShatter = Child(tnt, "Pieces");
		shatter.breakableShatter.SetActive(false);
		shatter.pieces = new MeshRenderer[] { Child(shatter.breakableShatter, "Piece").AddComponent<MeshRenderer>() };
		shatter.tntEfeect = true;
	}

	// A wheel's pivot (it steers) holding its mesh (it spins).
	static Transform WheelVisual(GameObject car, string wheel, out Transform mesh)
	{
		GameObject pivot = Child(car, "Pivot" + wheel);
		mesh = Child(pivot, "Mesh" + wheel).transform;
		return pivot.transform;
	}

	public static CarWheel Wheel(GameObject car, string name)
	{
		GameObject wheel = Child(car, name);
		wheel.AddComponent<WheelCollider>();
		return wheel.AddComponent<CarWheel>();
	}

	// The parts the online pieces look up: the collider (two levels below the car), the plate
	// point, the flag, the siren and the windscreen.
	static void OnlineParts(GameObject car)
	{
		Child(Child(car, "Colliders"), "CarColider").AddComponent<BoxCollider>();
		Child(car, "PlatePoint").AddComponent<AttachPlate>();
		Child(car, "flag").AddComponent<SkinnedMeshRenderer>();
		car.AddComponent<PoliceSiren>().sirenObject = Child(car, "Siren").transform;
		GameObject windscreen = Child(car, "Windscreen");
		windscreen.AddComponent<BoxCollider>();
		windscreen.AddComponent<FreeWillyWindow>().windowAnim = windscreen.AddComponent<Animation>();
	}

	// A number plate of an area's design, with its code and number.
	static GameObject Plate(string area)
	{
		GameObject plate = new GameObject(area);
		Label(plate, "Code", string.Empty);
		Label(plate, "Number", string.Empty);
		return plate;
	}

	// An object instantiated over the network.
	static GameObject Networked(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<PhotonView>();
		return go;
	}

	// A nitro pickup that a car collects by running into it.
	static GameObject Supply()
	{
		GameObject supply = Networked("Supply");
		supply.AddComponent<BoxCollider>();
		supply.AddComponent<SupplySupportItem>();
		return supply;
	}

	static GameObject SoccerBall()
	{
		GameObject ball = Networked("SoccerBall");
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<SphereCollider>();
		ball.AddComponent<MeshRenderer>();
		ball.AddComponent<NetworkBall>();
		return ball;
	}

	// A portal of the pair PortalSpawner places; the entrance is a trigger.
	static GameObject Portal<T>(string name) where T : Component
	{
		GameObject portal = new GameObject(name);
		portal.AddComponent<BoxCollider>().isTrigger = true;
		portal.AddComponent<T>();
		return portal;
	}

	/// <summary>
	/// The watcher's screen: who is watched, the buttons that watch the next target and like the
	/// car, and the controls and tips that WatcherGui shows and hides.
	/// </summary>
	static GameObject WatcherGui()
	{
		GameObject go = new GameObject("WatcherGui");
		WatcherGui gui = go.AddComponent<WatcherGui>();
		gui.TargetLabel = Label(go, "TargetLabel", string.Empty);
		gui.playpauseButton = Button(go, "Next", "TogglePlayPause", false);
		gui.LikeButton = Button(go, "Like", "LikeClicked", false);
		gui.playpauseButton.GetComponent<UIButtonMessageParam>().target = gui.LikeButton.GetComponent<UIButtonMessageParam>().target = go;
		gui.lookatButton = Child(go, "LookAt");
		gui.followButton = Child(go, "Follow");
		gui.linkButton = Child(go, "Link");
		gui.stepButton = Child(go, "Step");
		gui.pauseButton = Child(go, "Pause");
		gui.effectsPanel = Child(go, "Effects");
		gui.timeXGui = Child(go, "TimeX");
		gui.defaultEffects = new GameObject[] { Child(go, "Focus"), Child(go, "Blur") };
		gui.moveLeftButton = Child(go, "MoveLeft");
		gui.moveRightButton = Child(go, "MoveRight");
		gui.moveUpButton = Child(go, "MoveUp");
		gui.moveDownButton = Child(go, "MoveDown");
		gui.rotateLeftButton = Child(go, "RotateLeft");
		gui.rotateRightButton = Child(go, "RotateRight");
		gui.rotateUpButton = Child(go, "RotateUp");
		gui.rotateDownButton = Child(go, "RotateDown");
		gui.zoomInButton = Child(go, "ZoomIn");
		gui.zoomOutButton = Child(go, "ZoomOut");
		gui.mobileTips = Child(go, "MobileTips");
		foreach (string tip in new[] { "swipe", "rotate", "zoom" })
			Child(gui.mobileTips, tip);
		gui.pcTips = Child(go, "PcTips");
		gui.toggleGestureIcon = Child(go, "GestureIcon").AddComponent<UITextureDynamic>();
		return go;
	}

	// The driver that NetworkRigidbody seats in the car, dressed by PrepareRacer.
	static GameObject Racer()
	{
		GameObject racer = new GameObject("Racer");
		racer.AddComponent<PrepareRacer>();
		foreach (string part in new[] { "Body", "Face", "Helmet", "Flag" })
			Child(racer, part).AddComponent<MeshRenderer>();
		return racer;
	}

	// The player's name on the car: a decal of the text that the level's DecalLabelRenderer renders.
	static void NameDecal(GameObject car)
	{
		GameObject decal = Child(car, "NameDecal");
		decal.AddComponent<MeshFilter>();
		decal.AddComponent<MeshRenderer>();
		DecalLabelDynamic label = decal.AddComponent<DecalLabelDynamic>();
		label.Color = new Color32(255, 255, 255, 255);
		label.Position = Child(decal, "Position").transform;
		label.decalsPrefab = new GameObject("Decals");
		label.decalsPrefab.AddComponent<Edelweiss.DecalSystem.DS_Decals>().CurrentMaterial = new Material(Shader.Find("Decal/Transparent Diffuse"));
		decal.AddComponent<DecalPlayerName>();
	}

	// The keyboard's actions with their default keys, and the two presets.
	static Object XInputAsset()
	{
		XInput asset = ScriptableObject.CreateInstance<XInput>();
		Keys(asset.defaultMapping, "Forward", KeyCode.UpArrow, "Reverse", KeyCode.DownArrow, "Left", KeyCode.LeftArrow, "Right", KeyCode.RightArrow,
			"Brake", KeyCode.B, "Handbrake", KeyCode.Space, "Horn", KeyCode.H, "Light", KeyCode.L, "Flag", KeyCode.F, "Special", KeyCode.E);
		Keys(asset.presetA, "Forward", KeyCode.W, "Reverse", KeyCode.S, "Left", KeyCode.A, "Right", KeyCode.D);
		Keys(asset.presetB, "Forward", KeyCode.Keypad8, "Reverse", KeyCode.Keypad5, "Left", KeyCode.Keypad4, "Right", KeyCode.Keypad6, "Handbrake", KeyCode.Keypad0);
		return asset;
	}

	static void Keys(System.Collections.Generic.List<XInput.ActionKey> mapping, params object[] pairs)
	{
		for (int i = 0; i < pairs.Length; i += 2)
		{
			XInput.ActionKey key = new XInput.ActionKey();
			key.name = (string)pairs[i];
			key.keycode = (KeyCode)pairs[i + 1];
			mapping.Add(key);
		}
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static UILabel Label(GameObject parent, string name, string text)
	{
		UILabel label = Child(parent, name).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	// A button that closes the dialog when closes is set, and sends reply to the dialog's caller
	// (after closing, so a dialog the reply opens stays up).
	public static GameObject Button(GameObject parent, string name, string reply, bool closes)
	{
		GameObject button = Child(parent, name);
		button.AddComponent<BoxCollider>();
		Label(button, "Label", name);
		if (closes)
			button.AddComponent<PopGuiButton>();
		if (reply != null)
			button.AddComponent<UIButtonMessageParam>().functionName = reply;
		return button;
	}

	static GameObject Message(string name, string text)
	{
		GameObject go = new GameObject(name);
		Label(go, "Label", text);
		return go;
	}

	static GameObject ClosingMessage(string name, string text)
	{
		GameObject go = Message(name, text);
		Button(go, "OK", null, true);
		return go;
	}

	// The OK button submits the input, whose text goes to the caller's ok reply; the buttons close
	// the dialog unless the caller closes it itself.
	static GameObject InputMessage(string name, string text, string ok, string cancel, bool closes = true)
	{
		GameObject go = Message(name, text);
		UIInput input = Child(go, "Input").AddComponent<UIInput>();
		input.functionName = ok;
		GameObject button = Button(go, "OK", null, closes);
		UIButtonMessageParam submit = button.AddComponent<UIButtonMessageParam>();
		submit.target = input.gameObject;
		submit.functionName = "Submit";
		Button(go, "Cancel", cancel, closes);
		return go;
	}

	// Shown for a second.
	static GameObject WaitingOtherPlayers()
	{
		GameObject go = Message("WaitingOtherPlayers", "Waiting for the other players...");
		go.AddComponent<DestroyAfter>().sec = 1f;
		return go;
	}

	// Shows the picture to upload.
	static GameObject UploadImage()
	{
		GameObject go = Message("UploadImage", "Upload this picture?");
		Child(go, "Image").AddComponent<UITexture>();
		Button(go, "OK", "_DoUploadOK", true);
		Button(go, "Cancel", "_DoUploadCancel", true);
		return go;
	}

	// Asks why the player is reported (the text typed goes to the caller's OnReportText); the caller
	// closes it.
	static GameObject ReportPlayerText()
	{
		GameObject go = Message("ReportPlayerText", "Why do you report this player?");
		UIInput input = Child(go, "Input").AddComponent<UIInput>();
		input.eventReceiver = input.gameObject;
		input.gameObject.AddComponent<MessageInput>().functionName = "OnReportText";
		Button(go, "OK", "OnReportTextOk", false);
		Button(go, "Cancel", "OnReportTextCancel", false);
		return go;
	}

	// Asks before quitting, with a "don't ask again" box that OK saves.
	static GameObject Quit()
	{
		GameObject go = Message("Quit", "Do you want to quit?");
		GameObject box = Child(go, "DontAskAgain");
		box.AddComponent<BoxCollider>();
		UICheckbox checkbox = box.AddComponent<UICheckbox>();
		checkbox.functionName = "OnCheckBoxClicked";
		box.AddComponent<DontAskAgain>().key = "exitpopup";
		GameObject ok = Button(go, "OK", null, false);
		ok.AddComponent<SaveDontAskAgainValue>();
		UIButtonMessageParam save = ok.AddComponent<UIButtonMessageParam>();
		save.target = ok;
		save.functionName = "Save";
		ok.AddComponent<UIButtonMessageParam>().functionName = "OnQuitOK";
		Button(go, "Cancel", "OnQuitCancel", false);
		return go;
	}

	// The tracks: each is a level of Levels. The race takes one player.
	static Object TrackList()
	{
		TrackListData list = ScriptableObject.CreateInstance<TrackListData>();
		list.tracks = new TrackData[] { Track(Levels.FreeRoamLevel, "Desert Drift", 8), Track(Levels.RaceLevel, "Race", 1) };
		return list;
	}

	static TrackData Track(string name, string readableName, int maxPlayers)
	{
		TrackData track = new TrackData();
		track.name = name;
		track.readableName = readableName;
		track.icon = "track_" + name;
		track.maxPlayers = maxPlayers;
		return track;
	}

	static Object ModeList()
	{
		ModeListData list = ScriptableObject.CreateInstance<ModeListData>();
		list.modes = new ModeData[] { Mode("Free Mode", "Free Roam", "free"), Mode("Time Trial", "Time Trial", "time"), Mode("Path", "Path", "path") };
		return list;
	}

	// What an online game runs: hangouts and cone races, on the tracks that take more than one
	// player; the others' names are null.
	static string[] OnlineTracks()
	{
		return System.Array.ConvertAll(TrackListData.Get().tracks, t => t.maxPlayers > 1 ? t.name : null);
	}

	static string[] OnlineModes()
	{
		return System.Array.ConvertAll(ModeListData.Get().modes, m => m.logicType == "free" || m.logicType == "time" ? m.name : null);
	}

	static ModeData Mode(string name, string readableName, string logicType)
	{
		ModeData mode = new ModeData();
		mode.name = name;
		mode.readableName = readableName;
		mode.logicType = logicType;
		return mode;
	}

	static Object DifficultyList()
	{
		DifficultyListData list = ScriptableObject.CreateInstance<DifficultyListData>();
		list.difficulties = new DifficultyData[3];
		string[] names = { "Easy", "Medium", "Hard" };
		for (int i = 0; i < names.Length; i++)
		{
			list.difficulties[i] = new DifficultyData();
			list.difficulties[i].name = list.difficulties[i].readableName = names[i];
		}
		return list;
	}

	// A picker screen: its items, named after their entries (none for a null name), are dragged by
	// the camera whose grid holds the selected one.
	static GameObject Picker(string name, string[] items, System.Action<GameObject, int> addButton)
	{
		GameObject go = new GameObject(name);
		GameObject camera = Child(go, "Camera");
		UIDraggableCamera draggable = camera.AddComponent<UIDraggableCamera>();
		camera.AddComponent<UIGridSelected>();
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i] == null)
				continue;
			GameObject item = Button(go, items[i], null, false);
			item.AddComponent<UIDragCamera>().draggableCamera = draggable;
			addButton(item, i);
		}
		return go;
	}

	static GameObject ModeScreen()
	{
		return Picker("select_mode_gui", System.Array.ConvertAll(ModeListData.Get().modes, m => m.name),
			(item, i) => item.AddComponent<ModeButton>().index = i);
	}

	static GameObject TrackScreen()
	{
		return Picker("select_track_gui", System.Array.ConvertAll(TrackListData.Get().tracks, t => t.name),
			(item, i) => item.AddComponent<TrackButton>().index = i);
	}

	static GameObject DifficultyScreen()
	{
		return Picker("select_difficulty_gui", System.Array.ConvertAll(DifficultyListData.Get().difficulties, d => d.name),
			(item, i) => item.AddComponent<DifficultyButton>().index = i);
	}

	// The loading screen: its tip shows once the shutter has closed.
	static GameObject ProgressBar()
	{
		GameObject go = new GameObject("progressBarMeshed");
		go.AddComponent<ProgressLoadingLevel>();
		Label(go, "Tip", "Loading...");
		return go;
	}

	static GameObject Shutter()
	{
		GameObject go = new GameObject("UI Root (2D) (Shutter2)");
		Child(go, "Shutter").AddComponent<ShutterClass>();
		return go;
	}

	/// <summary>
	/// The photo mode's panel: Director with its buttons (each calls its function on the panel),
	/// the icons they switch, the effect buttons, the DOF slider and the gesture tips.
	/// </summary>
	static GameObject DirectorPanel()
	{
		GameObject go = new GameObject("Director");
		Director director = go.AddComponent<Director>();
		director.playpauseButton = DirectorButton(go, "PlayPause", "TogglePlayPause");
		Child(director.playpauseButton, "icon").AddComponent<UISlicedSprite>();
		director.pauseButton = DirectorButton(go, "Pause", "PauseClicked");
		director.stepButton = DirectorButton(go, "Step", "PlayStep");
		director.timeXGui = DirectorButton(go, "TimeX", "ToggleTimeX");
		Child(director.timeXGui, "label").AddComponent<UILabelDynamic>().text = "1x";
		director.followButton = Icons(DirectorButton(go, "Follow", "ToggleFollow"));
		director.lookatButton = Icons(DirectorButton(go, "LookAt", "ToggleLookAt"));
		director.linkButton = Icons(DirectorButton(go, "Link", "ToggleLink"));
		director.targetButton = DirectorButton(go, "Target", "ChangeTarget");
		director.gestureButton = DirectorButton(go, "Gesture", "GestureToggle");
		director.toggleGestureIcon = Child(director.gestureButton, "icon").AddComponent<UITextureDynamic>();
		director.targetName = Label(go, "TargetName", string.Empty);
		director.effectsPanel = Child(go, "Effects");
		director.defaultEffects = new GameObject[] { Icons(Child(director.effectsPanel, "Focus")), Icons(Child(director.effectsPanel, "Blur")), Icons(Child(director.effectsPanel, "DOF")) };
		director.DOFslider = Child(go, "DOFSlider").AddComponent<UISlider>();
		director.DOFsliderObject = director.DOFslider.gameObject;
		director.dofValueLabel = Label(director.DOFsliderObject, "Value", string.Empty);
		director.moveLeftButton = Child(go, "MoveLeft");
		director.moveRightButton = Child(go, "MoveRight");
		director.moveUpButton = Child(go, "MoveUp");
		director.moveDownButton = Child(go, "MoveDown");
		director.rotateLeftButton = Child(go, "RotateLeft");
		director.rotateRightButton = Child(go, "RotateRight");
		director.rotateUpButton = Child(go, "RotateUp");
		director.rotateDownButton = Child(go, "RotateDown");
		director.zoomInButton = Child(go, "ZoomIn");
		director.zoomOutButton = Child(go, "ZoomOut");
		director.pcTips = Child(go, "PcTips");
		director.mobileTips = Child(go, "MobileTips");
		director.panTip = Child(director.mobileTips, "swipe");
		director.rotateTip = Child(director.mobileTips, "rotate");
		director.pinchTip = Child(director.mobileTips, "zoom");
		return go;
	}

	static GameObject DirectorButton(GameObject director, string name, string function)
	{
		GameObject button = Button(director, name, function, false);
		button.GetComponent<UIButtonMessageParam>().target = director;
		return button;
	}

	// The icon shown while the button is off, and icon_d while it is on.
	static GameObject Icons(GameObject button)
	{
		Child(button, "icon");
		Child(button, "icon_d");
		return button;
	}

	static GameObject PrivacyPolicy()
	{
		GameObject go = Message("PrivacyPolicy", "Privacy policy");
		Child(go, "Back").AddComponent<BoxCollider>().gameObject.AddComponent<BackWhenClicked>();
		return go;
	}

	/// <summary>
	/// The settings screen: the volumes and graphics toggles, the control schemes with the keyboard's
	/// key mapping, the push-notification choice, and Back.
	/// </summary>
	static GameObject SettingsScreen()
	{
		GameObject go = Message("Settings", "Settings");
		MobileSettings mobile = go.AddComponent<MobileSettings>();
		mobile.musicVolume = Child(go, "MusicVolume").AddComponent<UISlider>();
		mobile.musicVolume.eventReceiver = go;
		mobile.musicVolume.functionName = "OnMusicVolume";
		mobile.sfxVolume = Child(go, "SFXVolume").AddComponent<UISlider>();
		mobile.sfxVolume.eventReceiver = go;
		mobile.sfxVolume.functionName = "OnSFXVolume";
		mobile.motionBlur = Checkbox(go, "MotionBlur", "MotionBlur", "OnMotionBlur");
		mobile.bloom = Checkbox(go, "Bloom", "BloomBokeh", "OnBloom");
		mobile.weather = Checkbox(go, "Weather", "OnWeather", "OnWeather");
		mobile.reflections = Checkbox(go, "Reflections", "Reflections", "OnReflections");

		// Each scheme's button shows its panel and saves the scheme; the keyboard's panel maps the keys.
		GameObject controls = Child(go, "Controls");
		ActivateControl schemes = controls.AddComponent<ActivateControl>();
		schemes.keyboard = KeyMapping(controls);
		schemes.joypad = Child(controls, "Joypad");
		schemes.joystick = Child(controls, "Joystick");
		schemes.accelerometer = Child(controls, "Accelerometer");
		foreach (GameObject scheme in new[] { schemes.joypad, schemes.joystick, schemes.accelerometer })
			scheme.SetActive(false);
		foreach (string scheme in new[] { "Keyboard", "Joypad", "Joystick", "Accelerometer" })
		{
			GameObject button = Button(controls, scheme + "Button", null, false);
			Send(button, controls, "activate" + scheme, null);
			UIButtonSetPlayerPref save = button.AddComponent<UIButtonSetPlayerPref>();
			save.key = "ControlType";
			save.val = scheme;
		}

		// A click selects an item of the grid, which tells PushNotificationSettings.
		GameObject push = Child(go, "PushNotifications");
		PushNotificationSettings pushSettings = push.AddComponent<PushNotificationSettings>();
		pushSettings.gridCamera = Child(push, "Grid").AddComponent<UIGridSelected>();
		pushSettings.gridCamera.targets = new GameObject[] { push };
		pushSettings.offset = Child(push, "Table").AddComponent<UITable>();
		foreach (PushNotificationState state in new[] { PushNotificationState.On, PushNotificationState.Off })
		{
			GameObject item = Button(pushSettings.offset.gameObject, state.ToString(), null, false);
			item.AddComponent<PushState>().state = state;
			UIButtonMessageObject select = item.AddComponent<UIButtonMessageObject>();
			select.target = pushSettings.gridCamera.gameObject;
			select.functionName = "ForceSelected";
			select.parameter = item;
		}

		Child(go, "Back").AddComponent<BoxCollider>().gameObject.AddComponent<BackWhenClicked>();
		return go;
	}

	// A graphics toggle saved under key, which tells the screen's handler.
	static UICheckboxDynamic Checkbox(GameObject screen, string name, string key, string handler)
	{
		UICheckboxDynamic box = Button(screen, name, null, false).AddComponent<UICheckboxDynamic>();
		box.checkKey = key;
		box.target = screen;
		box.functionName = handler;
		return box;
	}

	// A click sends message with parameter to target.
	static void Send(GameObject button, GameObject target, string message, string parameter)
	{
		UIButtonMessageParam send = button.AddComponent<UIButtonMessageParam>();
		send.target = target;
		send.functionName = message;
		send.parameter = parameter;
	}

	// The keyboard's key mapping: a row per action of the XInput asset (a click waits for the next
	// key), the presets, and the notices XKeyboard shows.
	static GameObject KeyMapping(GameObject parent)
	{
		GameObject go = Child(parent, "Keyboard");
		XKeyboard keyboard = go.AddComponent<XKeyboard>();
		keyboard.info = Label(go, "Info", "Press a key").gameObject;
		keyboard.ThurstMasterConnected = Label(go, "ThurstMasterConnected", "Wheel connected").gameObject;
		keyboard.NoThurstMaster = Label(go, "NoThurstMaster", "No wheel").gameObject;
		foreach (XInput.ActionKey action in ((XInput)XInputAsset()).defaultMapping)
		{
			GameObject row = Button(go, action.name, null, false);
			XInputKey key = row.AddComponent<XInputKey>();
			key.action = action.name;
			key.label = Label(row, "Key", string.Empty);
			Send(row, go, "GetKeyForAction", action.name);
		}
		foreach (string preset in new[] { "Default", "PresetA", "PresetB" })
			Send(Button(go, preset, null, false), go, "SetPreset", preset);
		return go;
	}

	// A button that sends reply (with parameter) to target.
	static GameObject SendsTo(GameObject parent, string name, GameObject target, string reply, string parameter = null)
	{
		GameObject button = Button(parent, name, null, false);
		Send(button, target, reply, parameter);
		return button;
	}

	static void Back(GameObject parent)
	{
		Child(parent, "Back").AddComponent<BoxCollider>().gameObject.AddComponent<BackWhenClicked>();
	}

	// A label whose text the game types in (at once here).
	static UILabel Typed(GameObject parent, string name)
	{
		UILabel label = Label(parent, name, string.Empty);
		label.gameObject.AddComponent<UILabelAnimated>().CPS = 1000;
		return label;
	}

	// A meter of ten pieces.
	static progressBarGUI Meter(GameObject parent, string name)
	{
		progressBarGUI meter = Child(parent, name).AddComponent<progressBarGUI>();
		for (int i = 0; i < 10; i++)
			Child(meter.gameObject, "piece" + i).AddComponent<UISprite>();
		return meter;
	}

	// A button marked while it is the one chosen.
	static T Marked<T>(GameObject button, out GameObject mark) where T : Component
	{
		mark = Child(button, "Selected");
		return button.AddComponent<T>();
	}

	/// <summary>
	/// A player's profile: the player's own (me: rename, new picture) or another's (report, rate).
	/// </summary>
	static GameObject Profile(string name, bool me)
	{
		GameObject go = new GameObject(name);
		UserInfo info = go.AddComponent<UserInfo>();
		info.me = me;
		info.avatar = Child(go, "Avatar").AddComponent<UITexture>();
		info.flag = Child(go, "Flag").AddComponent<UITextureDynamic>();
		info.favCarIcon = Child(go, "FavouriteCar").AddComponent<UITextureDynamic>();
		info.favAreaIcon = Child(go, "FavouriteArea").AddComponent<UITextureDynamic>();
		info.PlayerName = Label(go, "PlayerName", string.Empty);
		info.overallRank = Typed(go, "OverallRank");
		info.overallRank.gameObject.AddComponent<UILabelRankScale>();
		info.countryRank = Typed(go, "CountryRank");
		info.currentXP = Typed(go, "XP");
		info.likesCount = Typed(go, "Likes");
		info.conesCount = Typed(go, "Cones");
		info.joinDate = Label(go, "JoinDate", string.Empty);
		info.lastOnline = Label(go, "LastOnline", string.Empty);
		info.isOnline = Label(go, "Online", "Online");
		info.winloseRatio = Label(go, "WinLoseRatio", string.Empty);
		info.winlooseProgress = Meter(go, "WinLoseBar");
		info.ratedGames = Label(go, "RatedGames", string.Empty);
		info.averageRatings = Label(go, "Rating", string.Empty);
		info.ratingsProgress = Meter(go, "RatingBar");
		info.totalRatingCounts = Label(go, "RatingCount", string.Empty);
		info.carsCount = Label(go, "Cars", string.Empty);
		info.daysPlayed = Label(go, "DaysPlayed", string.Empty);
		info.friendsCount = Label(go, "Friends", string.Empty);
		info.noClub = Child(go, "NoClub");
		Label(info.noClub, "Label", "No club");
		info.club = Child(go, "Club");
		info.clubImage = Child(info.club, "ClubImage").AddComponent<UITexture>();
		info.clubName = Label(info.club, "ClubName", string.Empty);
		info.clubRank = Label(info.club, "ClubRank", string.Empty);
		info.clubMembersCount = Label(info.club, "ClubMembers", string.Empty);
		if (me)
		{
			SendsTo(go, "EditName", go, "EditPlayerName");
			SendsTo(go, "UploadImage", go, "OnUploadImage");
		}
		else
		{
			SendsTo(go, "Report", go, "DoReport");
			SendsTo(go, "Reviews", go, "LoadReviews");
			GameObject reviews = Child(go, "ReviewsPanel");
			ReviewSystem review = reviews.AddComponent<ReviewSystem>();
			review.gui = Child(reviews, "Stars");
			for (int i = 1; i <= 5; i++)
				SendsTo(review.gui, "Star" + i, reviews, "PostReview", i.ToString());
			review.gui.SetActive(false);
		}
		Back(go);
		return go;
	}

	// The stats page: a row (name and value) for each stat of the player's game data.
	static GameObject StatsPage()
	{
		GameObject go = new GameObject("StatsPage");
		StatsView view = go.AddComponent<StatsView>();
		GameObject list = Child(go, "List");
		view._CreditScrollUp = list.AddComponent<CreditScrollUp>();
		view._CreditScrollUp.enabled = false;
		string[] stats = { "MYXP", "XP", "GamesPlayed", "Games played", "GamesWon", "Games won", "ConeEasyCount", "Cones (easy)",
			"ConeMediumCount", "Cones (medium)", "ConeHardCount", "Cones (hard)", "DonutCount", "Donuts", "TimePlayed", "Seconds played" };
		view.allStats = new StatsView.Stat[stats.Length / 2];
		for (int i = 0; i < view.allStats.Length; i++)
		{
			StatsView.Stat stat = new StatsView.Stat();
			stat.key = stats[2 * i];
			stat.name = stats[2 * i + 1];
			stat.type = stat.key == "TimePlayed" ? PlayerPrefsWrapper.DataType.FloatType : PlayerPrefsWrapper.DataType.IntType;
			stat.statObject = Child(list, stat.key);
			Child(stat.statObject, "nameLabel").AddComponent<UILabelDynamic>();
			Child(stat.statObject, "valueLabel").AddComponent<UILabelDynamic>();
			Child(stat.statObject, "flag");
			view.allStats[i] = stat;
		}
		Back(go);
		return go;
	}

	// A row of the tabbed leaderboard: place, name, score, flag and picture.
	static void BoardRow(GameObject page, string name)
	{
		GameObject row = Child(page, name);
		Label(row, "idLabel", "-");
		Label(row, "playerlabel", "-");
		Label(row, "scoreLabel", "-");
		Child(row, "flag").AddComponent<UITexture>();
		LeaderBoardItemIcon icon = row.AddComponent<LeaderBoardItemIcon>();
		icon.avatar = Child(row, "avatar");
		icon.avatar.AddComponent<UITexture>();
		// Join or watch the race the player is in (shown by the board while it runs).
		GameObject joinWatch = Child(row, "JoinWatch");
		joinWatch.AddComponent<BoxCollider>();
		icon.joinWatchButton = joinWatch.AddComponent<JoinWatchButton>();
		icon.joinWatchButton.joinLabel = Label(joinWatch, "Join", "Join");
		icon.joinWatchButton.watchLabel = Label(joinWatch, "Watch", "Watch");
	}

	/// <summary>
	/// The tabbed leaderboard: a page of ten rows for each board (the grid's items) and its tab, the
	/// player's rank and XP, the competition's time left, and a button for each build's boards.
	/// </summary>
	static GameObject DriftKingBoard(string name, bool ingame)
	{
		GameObject go = new GameObject(name);
		LeaderBoardView2 view = go.AddComponent<LeaderBoardView2>();
		view.ingame = ingame;
		view.rankLabel = Child(go, "Rank").AddComponent<UILabelDynamic>();
		view.xpLabel = Child(go, "XP").AddComponent<UILabelDynamic>();
		view.competitionTimeLabel = Label(go, "CompetitionTime", string.Empty);
		GameObject mark;
		view.ddButton = Marked<leaderBoardChange>(SendsTo(go, "DD", go, "ChangeToDD"), out mark);
		view.ddButton.selectedMark = mark;
		view.ddgButton = Marked<leaderBoardChange>(SendsTo(go, "DDG", go, "ChangeToDDG"), out mark);
		view.ddgButton.selectedMark = mark;
		view.ddPCButton = Marked<leaderBoardChange>(SendsTo(go, "DDPC", go, "ChangeToDDPC"), out mark);
		view.ddPCButton.selectedMark = mark;
		view.grid = Child(go, "Pages").AddComponent<UIGridSelected>();
		view.grid.targets = new[] { go };
		GameObject tabs = Child(go, "Tabs");
		var types = (LeaderBoardView2.LeaderboardType[])System.Enum.GetValues(typeof(LeaderBoardView2.LeaderboardType));
		view.difficultyButtons = new leaderBoardDifficultyButton2[types.Length];
		for (int i = 0; i < types.Length; i++)
		{
			GameObject page = Child(view.grid.gameObject, types[i].ToString());
			for (int r = 0; r < 10; r++)
				BoardRow(page, "player_" + r);
			leaderBoardDifficultyButton2 tab = Marked<leaderBoardDifficultyButton2>(Button(tabs, types[i].ToString(), null, false), out mark);
			tab.selectedMark = mark;
			tab.offset = page;
			tab.lType = types[i];
			tab.view = view;
			view.difficultyButtons[i] = tab;
		}
		Back(go);
		return go;
	}

	/// <summary>
	/// The cone board: its rows (made from a row of its own), the player's rank and a button for
	/// each difficulty.
	/// </summary>
	static GameObject ConeBoard()
	{
		GameObject go = new GameObject("leaderboard_Label");
		LeaderBoardView view = Child(go, "Rows").AddComponent<LeaderBoardView>();
		GameObject row = new GameObject("row");
		Label(row, "idLabel", "-");
		Label(row, "playerlabel", "-");
		Label(row, "scoreLabel", "-");
		Child(row, "flag").AddComponent<UITextureDynamic>();
		view.leaderBoardItemIcon = row;
		view.rankLabel = Label(go, "Rank", string.Empty);
		view.cellSize = new Vector2(0f, 40f);
		foreach (string difficulty in new[] { "Easy", "Medium", "Hard" })
		{
			GameObject mark;
			leaderBoardDifficultyButton button = Marked<leaderBoardDifficultyButton>(Button(go, difficulty, null, false), out mark);
			button.selectedMark = mark;
			button.difficulty = difficulty;
			button.view = view;
		}
		Back(go);
		return go;
	}

	// The rewards page: the login streak, and the check for rewards won (it opens the claim screen).
	static GameObject RewardsPage()
	{
		GameObject go = new GameObject("RewardsPage");
		RewardsChecker checker = go.AddComponent<RewardsChecker>();
		checker.checkRewardsButton = SendsTo(go, "CheckRewards", go, "CheckMyRewards");
		RewardMeter meter = Child(go, "Streak").AddComponent<RewardMeter>();
		meter.label = Label(meter.gameObject, "Days", string.Empty);
		meter.bar = Meter(meter.gameObject, "Bar");
		Back(go);
		return go;
	}

	// The claim screen: the rewards won, OK claims them, Close leaves them for later.
	static GameObject RewardClaim()
	{
		GameObject go = new GameObject("RewardClaim");
		RewardClaimGui gui = go.AddComponent<RewardClaimGui>();
		gui.CompetitionImage = Child(go, "CompetitionImage").AddComponent<UITexture>();
		gui.rewardsLabel = Label(go, "Rewards", string.Empty);
		SendsTo(go, "OK", go, "OnClaim");
		Button(go, "Close", null, true);
		return go;
	}

	/// <summary>
	/// The inbox: its tabs (global chat, inbox, friends, news) over their pages, the private chat and
	/// the news item the pages open, the settings page, Back and Close; the global chat page holds
	/// the saved friends' and groups' lists.
	/// </summary>
	static GameObject Inbox()
	{
		GameObject go = new GameObject("Inbox");
		InboxUIHandler inbox = go.AddComponent<InboxUIHandler>();
		GameObject view = inbox.guiCamera = Child(go, "Camera");
		view.SetActive(false);
		inbox.adBannerBg = Child(view, "AdBannerBg");
		inbox.bgGarage = Child(view, "BgGarage");

		inbox.globalChatRoom = InboxGlobalChat(view);
		inbox.inbox = Child(view, "InboxPage").AddComponent<InboxPage>();
		inbox.inbox.betterList = InboxList(inbox.inbox.gameObject, "List", row =>
		{
			InboxFriendRow<InboxItem>(row);
			InboxButton(row, "Chat", "OnChat");
			InboxButton(row, "Delete", "OnDelete");
			InboxButton(row, "ViewProfile", "OnViewProfile");
		});
		FriendsPage friends = inbox.friends = Child(view, "FriendsPage").AddComponent<FriendsPage>();
		friends.requestsList = InboxList(friends.gameObject, "Requests", row =>
		{
			InboxFriendRow<FriendRequestInboxItem>(row);
			InboxButton(row, "Accept", "OnAccept");
			InboxButton(row, "Delete", "OnDelete");
		});
		friends.blockedList = InboxList(friends.gameObject, "Blocked", row =>
		{
			InboxFriendRow<BlockInboxItem>(row);
			InboxButton(row, "Unblock", "OnDelete");
		});
		friends.searchInput = Child(friends.gameObject, "SearchInput").AddComponent<UIInput>();
		InboxButton(friends.gameObject, "Search", "DoSearch");
		friends.searchList = InboxList(friends.gameObject, "Found", InboxSearchRow);
		inbox.news = Child(view, "NewsPage").AddComponent<NewsPage>();
		inbox.news.betterList = InboxList(inbox.news.gameObject, "List", row =>
		{
			row.AddComponent<BoxCollider>();
			UIButtonMessageParam open = row.AddComponent<UIButtonMessageParam>();
			open.target = inbox.news.gameObject;
			open.functionName = "OpenNews";
			Label(row, "label", string.Empty);
		});
		inbox.newsDetails = Child(view, "NewsDetails").AddComponent<NewsDetails>();
		inbox.newsDetails.title = Label(inbox.newsDetails.gameObject, "Title", string.Empty);
		inbox.newsDetails.message = Label(inbox.newsDetails.gameObject, "Message", string.Empty);
		inbox.settings = Child(view, "SettingsPage").AddComponent<SettingsPage>();
		InboxChatRoom chat = inbox.chatRoom = Child(view, "ChatRoom").AddComponent<InboxChatRoom>();
		chat.friendName = Label(chat.gameObject, "FriendName", string.Empty);
		chat.messages = Label(chat.gameObject, "Messages", string.Empty);
		chat.input = Child(chat.gameObject, "Input").AddComponent<UIInput>();
		chat.input.eventReceiver = chat.gameObject;
		InboxButton(chat.gameObject, "Send", "Submit").GetComponent<UIButtonMessageParam>().target = chat.input.gameObject;
		foreach (Transform page in view.transform)
			page.gameObject.SetActive(false);

		GameObject tabs = Child(view, "Tabs");
		inbox.tabs = tabs.transform;
		inbox.globalChatButton = InboxTab(tabs, "GlobalChatTab", inbox.globalChatRoom);
		inbox.inboxButton = InboxTab(tabs, "InboxTab", inbox.inbox.gameObject);
		inbox.friendsReqButton = InboxTab(tabs, "FriendsTab", friends.gameObject);
		inbox.newsButton = InboxTab(tabs, "NewsTab", inbox.news.gameObject);
		InboxButton(view, "Back", "OnBack").GetComponent<UIButtonMessageParam>().target = go;
		InboxButton(view, "Close", "OnClose").GetComponent<UIButtonMessageParam>().target = go;
		return go;
	}

	// A button that sends reply to the object it is on (a list row, a page).
	static GameObject InboxButton(GameObject parent, string name, string reply)
	{
		GameObject button = Button(parent, name, reply, false);
		button.GetComponent<UIButtonMessageParam>().target = parent;
		return button;
	}

	static GameObject InboxTab(GameObject tabs, string name, GameObject page)
	{
		GameObject button = Button(tabs, name, null, false);
		button.AddComponent<Tab>().page = page;
		return button;
	}

	// A list of rows (two more than it shows) that its page fills.
	static BetterList InboxList(GameObject page, string name, System.Action<GameObject> row)
	{
		BetterList list = Child(page, name).AddComponent<BetterList>();
		list.UpdateItemsTarget = page;
		list.rowsCount = 5;
		list.cellSize = new Vector2(0f, 60f);
		for (int i = 0; i < list.rowsCount + 2; i++)
			row(Child(list.gameObject, "Row" + i));
		return list;
	}

	// A friend's row: name, last message, unread count, picture, flag and online state.
	static void InboxFriendRow<T>(GameObject row) where T : InboxItem
	{
		T item = row.AddComponent<T>();
		item.backImage = Child(row, "Background");
		item.name = Label(row, "Name", string.Empty);
		item.shortMsg = Label(row, "ShortMessage", string.Empty);
		item.unreadCount = Label(row, "UnreadCount", string.Empty);
		item.unreadBg = Child(row, "UnreadBg").AddComponent<UITextureDynamic>();
		item.avatar = Child(row, "Avatar").AddComponent<UITexture>();
		item.flag = Child(row, "Flag").AddComponent<UITextureDynamic>();
		item.statusON = Child(row, "Online").AddComponent<UITextureDynamic>();
		item.statusOff = Child(row, "Offline").AddComponent<UITextureDynamic>();
		item.statusAway = Child(row, "Away").AddComponent<UITextureDynamic>();
	}

	static void InboxSearchRow(GameObject row)
	{
		SearchItem item = row.AddComponent<SearchItem>();
		item.backImage = Child(row, "Background");
		item.name = Label(row, "Name", string.Empty);
		item.avatar = Child(row, "Avatar").AddComponent<UITexture>();
		item.flag = Child(row, "Flag").AddComponent<UITextureDynamic>();
		InboxButton(row, "Message", "OnMessage");
		InboxButton(row, "ViewProfile", "OnViewProfile");
	}

	// The global chat page: the chat view, the saved friends and groups (a button each), and a
	// button that opens the dialog making a group. The chat view shows the rows of the global
	// channel (ChatViewer), newest first, with a row above and one below those shown, for
	// scrolling; Send publishes the input's text. The lists' managers are on the inbox itself, so
	// they load with it and take a friend accepted on another page.
	static GameObject InboxGlobalChat(GameObject view)
	{
		GameObject inbox = view.transform.parent.gameObject;
		GameObject go = Child(view, "GlobalChat");
		ChatView chatView = go.AddComponent<ChatView>();
		chatView.anchor = go;
		go.AddComponent<ChatViewer>().chatView = chatView;
		for (int i = 0; i < chatView.rowsCount + 2; i++)
			chatView.children.Add(ChatRow(go, "Row" + (i + 1)));
		chatView.userInput = Child(go, "Input").AddComponent<UIInputDynamic>();
		Send(Button(go, "Send", null, false), go, "DoSend", null);
		FriendsManager friends = inbox.AddComponent<FriendsManager>();
		friends.Table = Child(go, "Friends").AddComponent<UITable>();
		friends.FriendPrefab = InboxChatListRow("Friend");
		GroupsManager groups = inbox.AddComponent<GroupsManager>();
		groups.Table = Child(go, "Groups").AddComponent<UITable>();
		groups.GroupPrefab = InboxChatListRow("Group");
		Button(go, "NewGroup", "Do", false).AddComponent<CreatePrefabCommand>().create = new string[] { "CreateGroup" };
		return go;
	}

	// A chat row: its background and a layout for each text direction.
	static ChatIcon ChatRow(GameObject list, string name)
	{
		GameObject row = Child(list, name);
		ChatIcon icon = row.AddComponent<ChatIcon>();
		icon.backImage = Child(row, "Background");
		icon.backImage.AddComponent<UISprite>();
		icon.LeftToRight = ChatLayout(row, "LeftToRight");
		icon.RightToLeft = ChatLayout(row, "RightToLeft");
		return icon;
	}

	// The sender's name, the text and its age, and the buttons of the row's actions, each a message
	// to the row; Report is on the frame of others' messages. The code only ever hides the options
	// and their popup (the report field).
	static ChatIcon.LangeGuiItems ChatLayout(GameObject row, string name)
	{
		GameObject layout = Child(row, name);
		ChatIcon.LangeGuiItems items = new ChatIcon.LangeGuiItems();
		items.messageOut = Child(layout, "Out");
		items.messageIn = Child(layout, "In");
		items.messageName = Label(layout, "Name", string.Empty);
		items.messageText = Label(layout, "Text", string.Empty);
		items.messageTime = Label(layout, "Time", string.Empty);
		items.messageOptions = Child(layout, "Options");
		items.report = Child(items.messageOptions, "Popup");
		items.messageOptions.AddComponent<ChatOptions>().Popup = items.report;
		Send(Button(items.messageIn, "Report", null, false), row, "DoReport", null);
		items.mute = Button(layout, "Mute", null, false);
		Send(items.mute, row, "DoMute", null);
		items.pm = Button(layout, "PM", null, false);
		Send(items.pm, row, "DoPM", null);
		items.invite = Button(layout, "Invite", null, false);
		Send(items.invite, row, "DoInvite", null);
		items.join = Button(layout, "Join", null, false);
		Send(items.join, row, "DoJoin", null);
		return items;
	}

	static GameObject InboxChatListRow(string name)
	{
		GameObject row = new GameObject(name);
		row.AddComponent<BoxCollider>();
		Label(row, "label", string.Empty);
		Child(row, "texture").AddComponent<UITextureDynamic>();
		return row;
	}

	// Names a new group (the input's label shows the name typed).
	static GameObject CreateGroupDialog()
	{
		GameObject go = Message("CreateGroup", "Name the group");
		CreateGroup create = go.AddComponent<CreateGroup>();
		UIInput input = Child(go, "Input").AddComponent<UIInput>();
		input.label = create.inputLabel = Child(input.gameObject, "Label").AddComponent<UILabelDynamic>();
		InboxButton(go, "Create", "DoCreate");
		InboxButton(go, "Cancel", "DoCancel");
		return go;
	}

	/// <summary>
	/// The support chat: the list of the messages (a bubble each), the input and Send, and Back.
	/// </summary>
	static GameObject SupportChat()
	{
		GameObject go = new GameObject("SupportChat");
		SupportChatView view = Child(go, "Messages").AddComponent<SupportChatView>();
		view.cellSize = new Vector3(0f, 40f, 20f);
		view.iconPrefab = new GameObject("SupportChatIcon");
		SupportChatIcon icon = view.iconPrefab.AddComponent<SupportChatIcon>();
		icon.backImage = Child(view.iconPrefab, "Background");
		icon.backImage.AddComponent<UISprite>();
		icon.LeftToRight = SupportBubble(view.iconPrefab, "LeftToRight");
		icon.RightToLeft = SupportBubble(view.iconPrefab, "RightToLeft");
		view.userInput = Child(go, "Input").AddComponent<UIInputDynamic>();
		InboxButton(go, "Send", "DoSend").GetComponent<UIButtonMessageParam>().target = view.gameObject;
		Child(go, "Back").AddComponent<BoxCollider>().gameObject.AddComponent<BackWhenClicked>();
		return go;
	}

	// A bubble's layout: the outgoing and incoming backgrounds, the text and its age.
	static SupportChatIcon.LangeGuiItems SupportBubble(GameObject icon, string name)
	{
		GameObject layout = Child(icon, name);
		SupportChatIcon.LangeGuiItems items = new SupportChatIcon.LangeGuiItems();
		items.messageOut = Child(layout, "Out");
		items.messageIn = Child(layout, "In");
		items.messageText = Label(layout, "Text", string.Empty);
		items.messageTime = Child(layout, "Time").AddComponent<UILabelDynamic>();
		return items;
	}

	/// <summary>
	/// The drift club screen: its tabs (the join list, the create form, my club and the event page),
	/// of which DriftClubUIHandler shows one, and Back.
	/// </summary>
	static GameObject DriftClubScreen()
	{
		GameObject go = new GameObject("DriftClub");
		DriftClubUIHandler handler = go.AddComponent<DriftClubUIHandler>();
		handler.joinClub = ClubTab<JoinClub>(go, "JoinClub");
		handler.createClub = ClubTab<CreateClub>(go, "CreateClub");
		handler.myClub = ClubTab<MyClub>(go, "MyClub");
		handler.createEvent = ClubTab<CreateEvent>(go, "CreateEvent");
		JoinClubTab(handler);
		CreateClubTab(handler.createClub);
		MyClubTab(handler);
		EventTab(handler);
		Back(go);
		return go;
	}

	static T ClubTab<T>(GameObject screen, string name) where T : Component
	{
		GameObject tab = Child(screen, name);
		tab.SetActive(false);
		tab.AddComponent<UIPanel>();
		return tab.AddComponent<T>();
	}

	// A button that shows one of the screen's tabs.
	static GameObject TabButton(GameObject parent, string name, DriftClubUIHandler handler, Component tab)
	{
		GameObject button = Button(parent, name, null, false);
		UIButtonMessageObject show = button.AddComponent<UIButtonMessageObject>();
		show.target = handler.gameObject;
		show.functionName = "EnableTab";
		show.parameter = tab.gameObject;
		return button;
	}

	// A list of six rows (the first above the view) that target fills from UpdateItems.
	static BetterList ClubList(GameObject target, System.Action<GameObject> row)
	{
		BetterList list = Child(target, "List").AddComponent<BetterList>();
		list.rowsCount = 5;
		list.cellSize = new Vector2(0f, 40f);
		list.UpdateItemsTarget = target;
		for (int i = 0; i <= list.rowsCount; i++)
			row(Child(list.gameObject, "Row" + i));
		return list;
	}

	// The join list: a search, and a row per club with its rank, points, lock and Join.
	static void JoinClubTab(DriftClubUIHandler handler)
	{
		JoinClub join = handler.joinClub;
		GameObject go = join.gameObject;
		join.searchInput = Child(go, "Search").AddComponent<UIInputDynamic>();
		// What is typed there brings the search button back for a new search.
		MessageInput typed = join.searchInput.gameObject.AddComponent<MessageInput>();
		typed.target = go;
		typed.functionName = "OnSearchInputChanged";
		join.searchButton = SendsTo(go, "SearchButton", go, "DoSearch");
		join.resetButton = SendsTo(go, "ResetButton", go, "DoReset");
		join.createButton = TabButton(go, "CreateButton", handler, handler.createClub);
		join.myclubButton = TabButton(go, "MyClubButton", handler, handler.myClub);
		join.betterList = ClubList(go, row =>
		{
			ClubItem item = row.AddComponent<ClubItem>();
			item.backImage = Child(row, "Back");
			item.rank = Child(row, "Rank").AddComponent<UILabelDynamic>();
			item.name = Label(row, "Name", string.Empty);
			item.points = Child(row, "Points").AddComponent<UILabelDynamic>();
			item.avatar = Child(row, "Avatar");
			item.avatar.AddComponent<UITexture>();
			item.flag = Child(row, "Flag").AddComponent<UITextureDynamic>();
			item.locker = Child(row, "Lock").AddComponent<UITextureDynamic>();
			item.joinButton = SendsTo(row, "Join", row, "OnJoinClicked");
		});
	}

	// The create form behind the club's purchase: the info page with Buy, the form, and the page of
	// the club created.
	static void CreateClubTab(CreateClub create)
	{
		GameObject go = create.gameObject;
		create.registerationInfoPage = Child(go, "Info");
		Label(create.registerationInfoPage, "Label", "Buy a drift club of your own.");
		SendsTo(create.registerationInfoPage, "Buy", go, "buyClub");
		SendsTo(create.registerationInfoPage, "More", go, "ShowInfo");
		create.infoPage = ClosingMessage("ClubInfo", "Your club has a name, a title and a description; a private club has a PIN.");
		create.createClubPage = Child(go, "Form");
		create.nameInput = Child(create.createClubPage, "Name").AddComponent<UIInputDynamic>();
		create.titleInput = Child(create.createClubPage, "Title").AddComponent<UIInputDynamic>();
		create.descInput = Child(create.createClubPage, "Description").AddComponent<UIInputDynamic>();
		create.isPublic = Button(create.createClubPage, "Public", null, false).AddComponent<UICheckbox>();
		create.isPublic.isChecked = true;
		create.avatarImage = Child(create.createClubPage, "avatar").AddComponent<UITexture>();
		SendsTo(create.createClubPage, "Create", go, "OnSubmit");
		create.alreadyRegisteredPage = Child(go, "Registered");
		Label(create.alreadyRegisteredPage, "Label : yourclubinfo", string.Empty);
		SendsTo(create.alreadyRegisteredPage, "Rejoin", go, "OnRejoin");
	}

	// My club: its name, title and description, its buttons and a row per member (or event score).
	static void MyClubTab(DriftClubUIHandler handler)
	{
		MyClub club = handler.myClub;
		GameObject go = club.gameObject;
		club.clubName = Label(go, "Name", string.Empty);
		club.clubTitle = Label(go, "Title", string.Empty);
		club.clubDescription = Label(go, "Description", string.Empty);
		foreach (string button in new[] { "Settings", "Kick", "Lock", "Leave", "EventResults" })
			SendsTo(go, button, go, "On" + button);
		club.eventButton = TabButton(go, "Event", handler, handler.createEvent);
		club.betterList = ClubList(go, row =>
		{
			MemberItem item = row.AddComponent<MemberItem>();
			item.backImage = Child(row, "Back");
			item.rank = Child(row, "Rank").AddComponent<UILabelDynamic>();
			item.name = Label(row, "Name", string.Empty);
			item.points = Child(row, "Points").AddComponent<UILabelDynamic>();
			item.avatar = Child(row, "Avatar").AddComponent<UITexture>();
			item.flag = Child(row, "Flag").AddComponent<UITextureDynamic>();
			item.statusON = Child(row, "Online").AddComponent<UITextureDynamic>();
			item.statusOff = Child(row, "Offline").AddComponent<UITextureDynamic>();
			item.statusAway = Child(row, "Away").AddComponent<UITextureDynamic>();
			item.playButton = SendsTo(row, "Play", row, "OnPlay");
			item.kickButton = SendsTo(row, "Kick", row, "OnKick");
			item.select = Button(row, "Select", null, false).AddComponent<UICheckbox>();
			item.select.eventReceiver = row;
			item.select.functionName = "OnChecked";
		});
	}

	// The event page: a tab per tier with its reward, and Buy (Start for the free event).
	static void EventTab(DriftClubUIHandler handler)
	{
		GameObject go = handler.createEvent.gameObject;
		BuyEventPage page = go.AddComponent<BuyEventPage>();
		page.free = EventTier(go, "Free", out page.freeReward);
		page.premium = EventTier(go, "Premium", out page.premiumReward);
		page.gold = EventTier(go, "Gold", out page.goldReward);
		page.platinum = EventTier(go, "Platinum", out page.platinumReward);
		page.buyButton = Child(go, "Buy");
		page.buyButton.AddComponent<BoxCollider>();
		Child(page.buyButton, "Label").AddComponent<UILabelDynamic>().text = "BUY";
		Send(page.buyButton, go, "BuyEvent", null);
		TabButton(go, "MyClubButton", handler, handler.myClub);
	}

	static GameObject EventTier(GameObject page, string tier, out GameObject reward)
	{
		GameObject button = SendsTo(page, tier, page, "On" + tier);
		Child(button, "Icon").AddComponent<UITextureDynamic>();
		reward = Label(page, tier + "Reward", tier + " event rewards").gameObject;
		return button;
	}

	// Buy first: Buy asks the store for the arena (the dialog stays until the purchase is
	// verified), OK closes it.
	static GameObject SoccerArenaMessage()
	{
		GameObject go = ClosingMessage("YouDontHaveSoccerArena", "You don't have the soccer arena: buy it first.");
		GameObject buy = Button(go, "Buy", null, false);
		buy.AddComponent<ToggleUnlockButton>();
		buy.AddComponent<BuyArena>();
		return go;
	}

	/// <summary>
	/// The online menu: all rooms, the modes that lead to the track screen, and the form that
	/// creates a room.
	/// </summary>
	static GameObject OnlineMenu()
	{
		GameObject go = new GameObject("photon_multiplayer_menu");
		GameObject showAll = Button(go, "ShowAllRooms", null, false);
		showAll.AddComponent<PhotonShowAllRoomsButton>();
		// The menu's opening activates it (PhotonStartMultiPlayer).
		showAll.AddComponent<UIRadioButton>();
		Picker("Modes", OnlineModes(),
			(item, i) => item.AddComponent<PhotonModeButton>().index = i).transform.parent = go.transform;

		GameObject form = Child(go, "CreateGame");
		PhotonCreateGame create = form.AddComponent<PhotonCreateGame>();
		create.password = Child(Child(form, "PasswordRow"), "Password").AddComponent<UIInput>();
		create.password.label = Label(create.password.gameObject, "Label", string.Empty);
		create.privateGame = Checkbox(form, "PrivateGame", "room_private", "OnPrivateGame");
		create.cycleMaps = Checkbox(form, "CycleMaps", "room_cycle_maps", "OnCycleMaps");
		create.proMode = Checkbox(form, "ProMode", "room_pro_mode", string.Empty);
		create.arena = FormGrid(form, "Arena", OnlineTracks());
		create.mode = FormGrid(form, "Mode", OnlineModes());
		// A free-roam room has no maps to cycle.
		foreach (IndexValue mode in create.mode.GetComponentsInChildren<IndexValue>(true))
			if (mode.name == "Free Mode")
				mode.disableObjects = new GameObject[] { create.cycleMaps.gameObject };
			else
				mode.enableObjects = new GameObject[] { create.cycleMaps.gameObject };
		Send(Button(form, "Apply", null, false), form, "OnApply", null);

		Child(go, "Back").AddComponent<BoxCollider>().gameObject.AddComponent<BackWhenClicked>();
		return go;
	}

	// A grid of a form: a click selects an item (none for a null name), whose IndexValue holds its
	// place, and the form hears the selection.
	static UIGridSelected FormGrid(GameObject form, string name, string[] items)
	{
		UIGridSelected grid = Child(form, name).AddComponent<UIGridSelected>();
		grid.targets = new GameObject[] { form };
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i] == null)
				continue;
			GameObject item = Button(grid.gameObject, items[i], null, false);
			item.AddComponent<IndexValue>().index = i;
			UIButtonMessageObject select = item.AddComponent<UIButtonMessageObject>();
			select.target = grid.gameObject;
			select.functionName = "ForceSelected";
			select.parameter = item;
		}
		return grid;
	}

	// The rooms of the lobby, found by a part of their name (Return or Search); the rows' hints
	// are drawn over them from ServersHints.
	static GameObject RoomList()
	{
		GameObject go = new GameObject("photon_multiplayer_hosts");
		go.AddComponent<UIPanel>();
		Child(go, "ServersHints");
		UIInput filter = Child(go, "Filter").AddComponent<UIInput>();
		filter.functionName = "DoFilter";
		filter.gameObject.AddComponent<HostsFilter>().inputField = filter;
		Send(Button(go, "Search", null, false), filter.gameObject, "DoFilter", null);
		PhotonNetworkHostsFiller rooms = Child(go, "Rooms").AddComponent<PhotonNetworkHostsFiller>();
		rooms.row = RoomRow(rooms.gameObject);
		Child(go, "Back").AddComponent<BoxCollider>().gameObject.AddComponent<BackWhenClicked>();
		return go;
	}

	// A room's row: its host, track, counts and icons, the join button, and the hints (a newer or
	// an older version, the arena to buy).
	static GameObject RoomRow(GameObject list)
	{
		GameObject go = Child(list, "Room");
		go.SetActive(false);
		PhotonHostIcon row = go.AddComponent<PhotonHostIcon>();
		row.hostLabel = Label(go, "Host", string.Empty);
		row.playersLabel = Label(go, "Players", string.Empty);
		row.pingLabel = Label(go, "Ping", string.Empty);
		row.gameStateLabel = Child(go, "State").AddComponent<UILabelDynamic>();
		row.trackIcon = Child(go, "Track").AddComponent<UITextureDynamic>();
		row.flagIcon = Child(go, "Flag").AddComponent<UITextureDynamic>();
		row.clubIcon = Child(go, "Club").AddComponent<UITextureDynamic>();
		row.proIcon = Child(go, "Pro").AddComponent<UITextureDynamic>();
		row.footballIcon = Child(go, "Football").AddComponent<UITextureDynamic>();
		row.signalStrengthIcon = Child(go, "Signal").AddComponent<UITextureDynamic>();
		row.privateIcon = Child(go, "Private").AddComponent<UITextureDynamic>();
		GameObject join = Child(go, "Join");
		join.AddComponent<BoxCollider>();
		row.joinRoomButton = join.AddComponent<PhotonRoomGui>();
		row.joinRoomButton.joinMe = Label(join, "JoinMe", "Join");
		row.joinRoomButton.watchMe = Label(join, "WatchMe", "Watch");
		row.newClient = Label(go, "NewClient", "A newer version: update to join").gameObject;
		row.oldClient = Label(go, "OldClient", "An older version").gameObject;
		row.buy = Label(go, "Buy", "Buy the soccer arena to join").gameObject;
		return go;
	}

	/// <summary>
	/// The waiting room: Start (the master client) or Ready, pro mode, the players' rows and the
	/// room's options (laps, players, mode, difficulty).
	/// </summary>
	static GameObject WaitingRoom()
	{
		GameObject go = new GameObject("photon_multiplayer_players");
		GameObject start = Button(go, "StartGame", null, false);
		Child(start, "Icon").AddComponent<UITextureDynamic>();
		Label(start, "Start", "Start");
		Label(start, "Ready", "Ready");
		start.AddComponent<PhotonStart>();

		GameObject pro = Child(go, "ProMode");
		pro.AddComponent<BoxCollider>();
		ProModeButton proMode = pro.AddComponent<ProModeButton>();
		proMode.icon = Child(pro, "On").AddComponent<UITextureDynamic>();
		proMode.icon_d = Child(pro, "Off").AddComponent<UITextureDynamic>();
		proMode.label = Label(pro, "Label", "Pro mode");

		PhotonNetworkPlayersFiller players = Child(go, "Players").AddComponent<PhotonNetworkPlayersFiller>();
		players.row = PlayerRow(players.gameObject);

		multiplayer_changeLap laps = Button(go, "Laps", null, false).AddComponent<multiplayer_changeLap>();
		laps.lapes = new int[] { 1, 3, 5 };
		laps.pref = "multiplayerLaps";
		multiplayer_changeMaxPlayers max = Button(go, "MaxPlayers", null, false).AddComponent<multiplayer_changeMaxPlayers>();
		max.players = new int[] { 2, 4, 6, 8 };
		max.pref = "multiplayerMaxPlayers";
		GameObject modeButton = Button(go, "Mode", null, false);
		multiplayer_changeModeButton mode = modeButton.AddComponent<multiplayer_changeModeButton>();
		mode.label = modeButton.GetComponentInChildren<UILabel>();
		mode.pref = "gameMode";
		mode.modes = System.Array.ConvertAll(System.Array.FindAll(OnlineModes(), m => m != null), m => new multiplayer_changeModeButton.Mode { name = m });
		GameObject difficultyButton = Button(go, "Difficulty", null, false);
		multiplayer_changeDifficultyButton difficulty = difficultyButton.AddComponent<multiplayer_changeDifficultyButton>();
		difficulty.label = difficultyButton.GetComponentInChildren<UILabel>();
		difficulty.pref = "gameDifficulty";
		difficulty.difficulties = System.Array.ConvertAll(DifficultyListData.Get().difficulties,
			d => new multiplayer_changeDifficultyButton.Difficulty { name = d.name });
		difficulty.label.text = difficulty.difficulties[0].name;

		Child(go, "Back").AddComponent<BoxCollider>().gameObject.AddComponent<BackWhenClicked>();
		return go;
	}

	// A player's row: the name, the master's icon, waiting, ready or start, the ping, and the kick
	// button that the master client sees on the others' rows.
	static GameObject PlayerRow(GameObject list)
	{
		GameObject go = Child(list, "Player");
		go.SetActive(false);
		go.AddComponent<PhotonPlayerInformation>();
		PhotonUpdatePlayerIcon row = go.AddComponent<PhotonUpdatePlayerIcon>();
		row.targetScale = Vector3.one;
		row.icon = Child(go, "Master").AddComponent<UITextureDynamic>();
		row.background = Child(go, "Background").AddComponent<UITextureDynamic>();
		row.nameLabel = Child(go, "Name").AddComponent<UILabelDynamic>();
		row.readyLabel = Label(go, "Ready", "Ready");
		row.startLabel = Label(go, "Start", "Start");
		row.waitingLabel = Label(go, "Waiting", "Waiting");
		row.pingLabel = Child(go, "Ping").AddComponent<UILabelDynamic>();
		Button(go, "Kick", null, false).AddComponent<PhotonCickPlayer>();
		return go;
	}

	// The online track screen: its pages are the tracks.
	static GameObject OnlineTrackScreen()
	{
		GameObject go = Picker("photon_select_track_gui", OnlineTracks(),
			(item, i) => item.AddComponent<PhotonTrackButton>().index = i);
		go.AddComponent<UIGridPaging>().icons = Child(go, "Pages").transform;
		return go;
	}

	// The online loading screen: it loads the room's level behind the shutter.
	static GameObject OnlineProgressBar()
	{
		GameObject go = new GameObject("progressBarMeshedMulti");
		go.AddComponent<ProgressLoadingMultiLevel>();
		Label(go, "Tip", "Loading...");
		return go;
	}
}
