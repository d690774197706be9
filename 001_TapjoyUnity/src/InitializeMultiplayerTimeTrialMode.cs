using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The online game in a level. From the room it learns its kind (a hangout "Free", football
/// "Soccer", or else a cone race), whether this player only watches ("watcher") and pro mode; a
/// player who doesn't watch gets a car over the network. The game lasts the saved "gameTime"
/// seconds (a hangout never ends). In a cone race the master client keeps one cone out within
/// coneSpawnRadius of coneSpawnPoint, and the car that reaches it collects it. In football each
/// player joins the smaller team, and a goal scores for the team that doesn't defend that goal.
/// </summary>
public class InitializeMultiplayerTimeTrialMode : MonoBehaviour
{
	private static InitializeMultiplayerTimeTrialMode _instance;

	public static InitializeMultiplayerTimeTrialMode instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(InitializeMultiplayerTimeTrialMode)) as InitializeMultiplayerTimeTrialMode;
			}
			return _instance;
		}
	}

	public GameObject PlayerCar;
	public NetworkRigidbody rigidPlayer;
	public CamSmoothLookAtFromPos camLookAt;
	public GameObject nextCone;
	public Transform spawnPosition;
	public Transform coneSpawnPoint;
	public float coneSpawnRadius = 100f;
	public string conePrefab = "Cone";
	public string defaultCar = "LandCruiser";
	public float collectDistance = 3f;
	public TimedObject styleGui;

	public bool isFreeMode;
	public bool isWatcher;
	public bool isProMode;
	public bool isGameOver;
	// Set when the player leaves through the exit button, so leaving isn't taken for a lost connection.
	public bool exitProperly;
	public float totalTime;

	bool running;
	float gameTime;

	void OnEnable()
	{
		camLookAt = FindObjectOfType(typeof(CamSmoothLookAtFromPos)) as CamSmoothLookAtFromPos;
	}

	void Start()
	{
		if (enabled == false) return;
		ReadRoom();
		gameTime = PlayerPrefsWrapper.GetInt("gameTime", 420);

		if (!isWatcher)
			SpawnCar();
		if (FootballGameController.Instance != null && rigidPlayer != null)
			JoinTeam();
		Intro();
	}

	// The camera flies to the car, then counts down to the start; a watcher has no car, so its
	// countdown starts at once.
	void Intro()
	{
		PlayMakerProxy intro = PlayMakerProxy.Instance;
		if (intro == null) return;
		intro.isWatcher = isWatcher;
		intro.isHangout = isFreeMode;
		if (PlayerCar != null)
			intro.StartFlyBy();
		else
			intro.StopFlyBy();
	}

	// The game's kind and the player's part, from the room and the player's properties.
	void ReadRoom()
	{
		Room room = PhotonNetwork.room;
		object value;
		isFreeMode = room != null && room.customProperties.TryGetValue("RoomType", out value) && "Free".Equals(value);
		isProMode = room != null && room.customProperties.TryGetValue("proMode", out value) && value.Equals(true);
		isWatcher = PhotonNetwork.player.customProperties.TryGetValue("watcher", out value) && value.Equals(true);
	}

	void SpawnCar()
	{
		string model = PlayerPrefsWrapper.GetString("car_body_model", defaultCar);
		Vector3 position = spawnPosition != null ? spawnPosition.position : Vector3.zero;
		Quaternion rotation = spawnPosition != null ? spawnPosition.rotation : Quaternion.identity;
		// Each player starts a few metres from the others around the spawn point.
		position += new Vector3(Random.Range(-5f, 5f), 0f, Random.Range(-5f, 5f));
		PlayerCar = PhotonNetwork.Instantiate(model, position, rotation, 0);
		if (PlayerCar == null) return;

		rigidPlayer = PlayerCar.GetComponent<NetworkRigidbody>();
		if (rigidPlayer != null)
		{
			rigidPlayer.IsPlayer = true;
			rigidPlayer.IsMultiplayer = true;
			StartCoroutine(rigidPlayer.SetMultiplayerInfo());
		}
		CarMain carMain = GetComponent<CarMain>();
		CarControl control = PlayerCar.GetComponent<CarControl>();
		if (carMain != null && control != null)
		{
			carMain.Cars[0] = control;
			carMain.SelectCar(control);
			// The controls drive the car CarMain selected.
			RelayGUIInput input = GetComponent<RelayGUIInput>();
			if (input != null)
				input.callStart();
		}
		if (PlayMakerProxy.Instance != null)
			PlayMakerProxy.Instance.storePlayerCar = PlayerCar;
		SendCarInfo();
	}

	/// <summary>Tells the other clients whose car it is: its kind, owner, name, country and number plate.</summary>
	void SendCarInfo()
	{
		if (rigidPlayer == null) return;
		PhotonView view = rigidPlayer.photonView;
		view.RPC("receiveInit", PhotonTargets.Others, (int)(NetworkRigidbody.PlayerType.Player | NetworkRigidbody.PlayerType.MultiPlayer));
		view.RPC("receiveOwner", PhotonTargets.Others, PhotonNetwork.player);
		view.RPC("receiveName", PhotonTargets.Others, PlayerCar.name);
		view.RPC("receiveCountry", PhotonTargets.Others, rigidPlayer.country);
		view.RPC("receiveNumberPlate", PhotonTargets.Others, NumberPlateSetter.player_Area_plate, NumberPlateSetter.player_code_plate, NumberPlateSetter.player_number_plate);
	}

	// A player who comes later learns it too.
	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		if (enabled)
			SendCarInfo();
	}

	/// <summary>The master client opens the game: the room shows as playing, and a cone race gets its first cone.</summary>
	void PreStartMultiplayerMode()
	{
		if (!PhotonNetwork.isMasterClient) return;
		// SetGameMode calls this before this script's Start.
		ReadRoom();
		Hashtable playing = new Hashtable();
		playing["gameIsPlaying"] = true;
		PhotonNetwork.room.SetCustomProperties(playing);
		if (IsConeRace())
			SpawnCone();
	}

	// A player who comes to lead the room keeps the game going as the master did: the room shows
	// as playing and a cone race has its cone out (which a watcher then watches).
	void OnMasterClientSwitched(PhotonPlayer master)
	{
		if (!enabled || isGameOver || master != PhotonNetwork.player || nextCone != null) return;
		PreStartMultiplayerMode();
		if (running && isWatcher)
			Watch();
	}

	public void StartMultiplayerMode()
	{
		if (enabled == false) return;
		GameData.SessionStarted(SessionV0.GameMode.Multiplayer, InitializeTimeTrialMode.SavedDifficulty());
		GameData.JoinArea(Application.loadedLevelName);
		totalTime = 0f;
		isGameOver = false;
		running = true;
		if (FootballGameController.Instance != null)
			SetFootballCarPos(rigidPlayer);
		if (isWatcher)
			Watch();
	}

	// A watcher follows the race through the watcher camera, from the cone on.
	void Watch()
	{
		if (nextCone == null)
			nextCone = GameObject.Find(conePrefab);
		if (nextCone != null && GUIManager.instance != null)
			GUIManager.instance.showWatcherGUI(true);
	}

	bool IsConeRace()
	{
		return !isFreeMode && FootballGameController.Instance == null;
	}

	void Update()
	{
		if (!running) return;
		totalTime += Time.deltaTime;

		if (IsConeRace())
		{
			if (nextCone == null)
				nextCone = GameObject.Find(conePrefab);
			if (nextCone != null && PlayerCar != null &&
				Vector3.Distance(PlayerCar.transform.position, nextCone.transform.position) <= collectDistance)
			{
				PhotonView view = RoomView();
				if (view != null)
					view.RPC("ReceiveConeCollected", PhotonTargets.All, PhotonNetwork.player.name);
				else
					ReceiveConeCollected(PhotonNetwork.player.name);
			}
		}

		// Under two minutes from the end, the master client closes the room to newcomers.
		if (!isFreeMode && PhotonNetwork.isMasterClient && gameTime - totalTime < 120f && !true.Equals(PhotonNetwork.room.customProperties["sessionIsBlocked"]))
		{
			Hashtable blocked = new Hashtable();
			blocked["sessionIsBlocked"] = true;
			PhotonNetwork.room.SetCustomProperties(blocked);
		}
		if (!isFreeMode && totalTime >= gameTime)
			GameOver();
	}

	void SpawnCone()
	{
		Vector3 position = coneSpawnPoint != null ? coneSpawnPoint.position : Vector3.zero;
		position.x += Random.Range(-coneSpawnRadius, coneSpawnRadius);
		position.z += Random.Range(-coneSpawnRadius, coneSpawnRadius);
		nextCone = PhotonNetwork.Instantiate(conePrefab, position, Quaternion.identity, 0);
		if (nextCone != null)
			nextCone.name = conePrefab;
	}

	// The PhotonView that tells every client of the room; without one (or a room) calls run here alone.
	PhotonView RoomView()
	{
		PhotonView view = GetComponent<PhotonView>();
		return view != null && PhotonNetwork.inRoom ? view : null;
	}

	[PunRPC]
	void ReceiveConeCollected(string playerName)
	{
		if (nextCone == null) return;
		int players = PhotonNetwork.playerList.Length;
		if (rigidPlayer != null)
		{
			if (playerName == PhotonNetwork.player.name)
			{
				rigidPlayer.ConeCollected++;
				rigidPlayer.ConeIsCollectedByMe(players);
				GameData.ConeCollected();
			}
			else
			{
				rigidPlayer.ConeIsCollectedByOther(players);
			}
		}
		if (PhotonNetwork.isMasterClient)
		{
			PhotonNetwork.Destroy(nextCone);
			SpawnCone();
		}
		else
		{
			nextCone = null;
		}
	}

	/// <summary>
	/// The game is over: the place is counted from the cones collected (in football, from the
	/// team scores), recorded and uploaded.
	/// </summary>
	void GameOver()
	{
		running = false;
		isGameOver = true;
		if (PhotonNetwork.isMasterClient)
		{
			Hashtable over = new Hashtable();
			over["gameIsPlaying"] = false;
			PhotonNetwork.room.SetCustomProperties(over);
		}
		int place = 1;
		int players = Mathf.Max(1, PhotonNetwork.playerList.Length);
		FootballGameController football = FootballGameController.Instance;
		if (football != null && rigidPlayer != null)
		{
			int mine = rigidPlayer.footballTeam == FootballTeam.Red ? football.redTeamScore : football.blueTeamScore;
			int theirs = rigidPlayer.footballTeam == FootballTeam.Red ? football.blueTeamScore : football.redTeamScore;
			place = mine >= theirs ? 1 : 2;
			players = 2;
		}
		else if (rigidPlayer != null)
		{
			foreach (NetworkRigidbody car in NetworkRigidbody.all)
				if (car != rigidPlayer && car.ConeCollected > rigidPlayer.ConeCollected)
					place++;
		}
		GameData.EndGame((int)SessionV0.GameMode.Multiplayer, place, players, totalTime);
		GameData.SessionFinished();
		GameData.Upload();
	}

	/// <summary>Leaving the game (GoToFirstScene) saves what it spent of the stock.</summary>
	public void RegisterStats()
	{
		if (enabled == false) return;
		GetComponent<RelayGUIInput>().SaveConsumed();
	}

	void OnDestroy()
	{
		// A game left any other way than the exit button (a lost connection) still closes its session.
		if (running && !exitProperly)
			GameData.SessionFinished();
	}

	//////////////////////////////////////////////////////////////////////////
	// football
	//////////////////////////////////////////////////////////////////////////

	void JoinTeam()
	{
		int red = 0, blue = 0;
		foreach (PhotonPlayer p in PhotonNetwork.playerList)
		{
			if (p == PhotonNetwork.player || !p.customProperties.ContainsKey("FootballTeam")) continue;
			FootballTeam team = (FootballTeam)(int)p.customProperties["FootballTeam"];
			if (team == FootballTeam.Red) red++;
			else if (team == FootballTeam.Blue) blue++;
		}
		FootballTeam mine = red <= blue ? FootballTeam.Red : FootballTeam.Blue;
		Hashtable property = new Hashtable();
		property["FootballTeam"] = (int)mine;
		PhotonNetwork.player.SetCustomProperties(property);
		rigidPlayer.footballTeam = mine;
	}

	/// <summary>Puts the car on its team's half, halfway between the centre and its own goal, facing the centre.</summary>
	public void SetFootballCarPos(NetworkRigidbody car)
	{
		FootballGameController football = FootballGameController.Instance;
		if (car == null || football == null || football.CenterSpawn == null) return;
		FootballGoal own = car.footballTeam == FootballTeam.Blue ? football.blueGoal : football.redGoal;
		if (own == null) return;
		Vector3 centre = football.CenterSpawn.position;
		Vector3 position = Vector3.Lerp(centre, own.transform.position, 0.5f);
		car.Teleport(position, Quaternion.LookRotation(centre - position));
	}

	/// <summary>The master client gives the goal: every client hears it with the new score.</summary>
	public void GotFootballGoal(FootballGoal goal)
	{
		FootballGameController football = FootballGameController.Instance;
		if (goal == null || football == null) return;
		int red = football.redTeamScore, blue = football.blueTeamScore;
		if (goal.Team == FootballTeam.Red) blue++;
		else red++;
		PhotonView view = RoomView();
		if (view != null)
			view.RPC("ReceiveFootballGoal", PhotonTargets.All, (int)goal.Team, red, blue, PhotonNetwork.TimeInMilliSeconds);
		else
			ReceiveFootballGoal((int)goal.Team, red, blue, PhotonNetwork.TimeInMilliSeconds);
	}

	[PunRPC]
	void ReceiveFootballGoal(int goalTeam, int redScore, int blueScore, int serverTime)
	{
		FootballGameController football = FootballGameController.Instance;
		if (football == null) return;
		football.redTeamScore = redScore;
		football.blueTeamScore = blueScore;
		updateTeamRank();

		FootballGoal goal = goalTeam == (int)FootballTeam.Blue ? football.blueGoal : football.redGoal;
		NetworkRigidbody hitter = NetworkBall.lastBallHitted;
		PhotonPlayer scorer = hitter != null && hitter.photonView != null ? hitter.photonView.owner : null;
		if (scorer != null && scorer == PhotonNetwork.player && rigidPlayer != null && (int)rigidPlayer.footballTeam != goalTeam)
			GameData.GoalScored();
		if (goal != null)
			goal.GotFootballGoalV2(scorer, true, serverTime);
	}

	/// <summary>Shows the teams' scores on the score card.</summary>
	public void updateTeamRank()
	{
		FootballGameController football = FootballGameController.Instance;
		if (football != null)
			football.UpdateScoreBoard(football.blueTeamScore, football.redTeamScore);
	}

	//////////////////////////////////////////////////////////////////////////
	// style and likes
	//////////////////////////////////////////////////////////////////////////

	public void ShowStyleGuiForGoal()
	{
		if (enabled == false) return;
		if (styleGui != null)
			styleGui.Set(string.Empty, "goalscore");
	}

	/// <summary>A watcher likes a car, once.</summary>
	public void Like(NetworkRigidbody car)
	{
		if (car == null || car.likes > 0) return;
		car.likes++;
		// The liked car's player, as its game publishes it.
		ExitGames.Client.Photon.Hashtable liked = car.owner != null ? car.owner.customProperties : new ExitGames.Client.Photon.Hashtable();
		GameData.LikeUsed(liked["ID"] as string, liked["bundle"] as string);
	}
}
