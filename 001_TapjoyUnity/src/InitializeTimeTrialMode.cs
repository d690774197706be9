using UnityEngine;

/// <summary>
/// Time trial: for the saved game time ("gameTime", in seconds) the player collects as many
/// cones as they can. One cone at a time stands somewhere within coneSpawnRadius of
/// coneSpawnPoint; driving within collectDistance of it collects it and the next one appears.
/// The car's pointer shows the cone, or the portal while one is open. When the time is out the
/// result is recorded and uploaded.
/// </summary>
public class InitializeTimeTrialMode : MonoBehaviour
{
	private static InitializeTimeTrialMode _instance;

	public static InitializeTimeTrialMode instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(InitializeTimeTrialMode)) as InitializeTimeTrialMode;
			}
			return _instance;
		}
	}

	public GameObject playerCar;
	public CamSmoothLookAtFromPos camLookAt;
	public GameObject nextCone;
	public Transform coneSpawnPoint;
	public float coneSpawnRadius = 100f;
	public string conePrefab = "Cone";
	public float collectDistance = 3f;
	public TimedObject styleGui;

	float timeLeft;
	float totalTime;
	bool running;

	void OnEnable()
	{
		camLookAt = FindObjectOfType(typeof(CamSmoothLookAtFromPos)) as CamSmoothLookAtFromPos;
	}

	/// <summary>
	/// Spawns the saved car at carSpawnPoint for CarMain to drive, and flies the camera in; the
	/// run starts when the intro sends StartGame.
	/// </summary>
	void Start()
	{
		if (enabled == false) return;
		GameObject prefab = Resources.Load(PlayerPrefsWrapper.GetString("car_body_model", "LandCruiser")) as GameObject;
		Transform spawn = GameObject.Find("carSpawnPoint").transform;
		playerCar = (GameObject)Instantiate(prefab, spawn.position, spawn.rotation);
		CarMain carMain = GetComponent<CarMain>();
		carMain.Cars[0] = playerCar.GetComponent<CarControl>();
		carMain.DisableCar(carMain.Cars[0]);
		carMain.SelectCar(carMain.Cars[0]);
		GetComponent<RelayGUIInput>().callStart();
		PlayMakerProxy intro = FindObjectOfType(typeof(PlayMakerProxy)) as PlayMakerProxy;
		if (intro == null) return;
		intro.storePlayerCar = playerCar;
		intro.StartFlyBy();
	}

	/// <summary>
	/// Starts the run with the car CarMain drives, at the difficulty saved as "gameDifficulty".
	/// </summary>
	public void StartTimetrialMode()
	{
		if (enabled == false) return;
		CarMain carMain = GetComponent<CarMain>();
		if (playerCar == null && carMain != null && carMain.getSelectedCar() != null)
			playerCar = carMain.getSelectedCar().gameObject;

		GameData.SessionStarted(SessionV0.GameMode.TimeTrial, SavedDifficulty());
		GameData.JoinArea(Application.loadedLevelName);

		timeLeft = PlayerPrefsWrapper.GetInt("gameTime", 60);
		totalTime = 0f;
		running = true;
		SpawnCone();
	}

	/// <summary>The difficulty named by "gameDifficulty" (Easy, Medium, Hard); None for any other name.</summary>
	public static SessionV0.GameDifficulty SavedDifficulty()
	{
		string name = PlayerPrefsWrapper.GetString("gameDifficulty", string.Empty);
		foreach (SessionV0.GameDifficulty d in System.Enum.GetValues(typeof(SessionV0.GameDifficulty)))
			if (string.Equals(d.ToString(), name, System.StringComparison.OrdinalIgnoreCase))
				return d;
		return SessionV0.GameDifficulty.None;
	}

	void Update()
	{
		if (!running) return;
		timeLeft -= Time.deltaTime;
		totalTime += Time.deltaTime;

		if (nextCone != null && playerCar != null &&
			Vector3.Distance(playerCar.transform.position, nextCone.transform.position) <= collectDistance)
		{
			GameData.ConeCollected();
			Destroy(nextCone);
			SpawnCone();
		}

		if (timeLeft <= 0f)
		{
			running = false;
			if (nextCone != null)
				Destroy(nextCone);
			nextCone = null;
			GameData.EndGame((int)SessionV0.GameMode.TimeTrial, 1, 1, totalTime);
			GameData.SessionFinished();
			GameData.Upload();
		}
	}

	void SpawnCone()
	{
		Vector3 position = coneSpawnPoint != null ? coneSpawnPoint.position : Vector3.zero;
		position.x += Random.Range(-coneSpawnRadius, coneSpawnRadius);
		position.z += Random.Range(-coneSpawnRadius, coneSpawnRadius);
		nextCone = (GameObject)Instantiate(Resources.Load<GameObject>(conePrefab), position, Quaternion.identity);
		LookAtCone();
	}

	CarInterior Pointer()
	{
		if (playerCar == null) return null;
		CarInterior interior = playerCar.GetComponent<CarInterior>();
		return interior != null && interior.coneDir != null ? interior : null;
	}

	public void LookAtCone()
	{
		CarInterior interior = Pointer();
		if (interior != null)
			interior.coneDir.target = nextCone != null ? nextCone.transform : null;
	}

	/// <summary>Points at the entrance of the portal PortalSpawner has opened.</summary>
	public void LookAtPortal()
	{
		CarInterior interior = Pointer();
		PortalEnter portal = PortalSpawner.instance != null ? PortalSpawner.instance.GetComponentInChildren<PortalEnter>() : null;
		if (interior != null && portal != null)
			interior.coneDir.target = portal.transform;
	}

	/// <summary>Leaving the level (GoToFirstScene) saves what it spent of the stock.</summary>
	public void RegisterStats()
	{
		if (enabled == false) return;
		GetComponent<RelayGUIInput>().SaveConsumed();
	}

	public void ShowStyleGuiForGoal()
	{
		if (enabled == false) return;
		if (styleGui != null)
			styleGui.Set(string.Empty, "goalscore");
	}
}
