/*
 * Spawns the player's saved car for free-roam driving, connects scene systems to it, and drives
 * the trick popups during play. Awake fills in the spawn point and starts a coroutine that waits
 * until Start has created playerCar, then refreshes the portal button once a second. Start calls
 * InitCar to load the prefab and attach the trick detectors, then hands the car to CarMain and
 * RelayGUIInput and points the lasers and camera at it. It then runs the camera fly-by, or calls
 * StartFreeMode when the camera has no LookAtTheTarget. Each trick callback sets its own
 * countdown, and Update shows live wheelie or air time only once every countdown has run out.
 * RegisterStats writes this session's consumable use back to the stored counts and ends the
 * session, once per instance.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class InitializeFreeMode : MonoBehaviour
{
	private static InitializeFreeMode _instance;

	public Transform  spawnPosition;
	
	public GameObject playerCar;

	public static InitializeFreeMode instance
	{
		get
		{
			// Caches the first InitializeFreeMode found in the scene. While none exists the result
			// stays null, so each access searches again.
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(InitializeFreeMode)) as InitializeFreeMode;
			}
			return _instance;
		}
	}
	
	public string	current_body_model;
	
	public string	defaultCar = "LandCruiser";
	
	public LookAtTheTarget	smLookAt;
	
	public GameObject		targetFSMObject;
	
	public UILabel highScoreLabel;
	
	private Airborne airTime;
	
	private SkidChange skidChange;
	
	private SmokeTrigger smokeTrigger;
	
	private WheelieTime wheelieTime;
	
	private DetectDonut detectDonut;

   	private AxleSupport _axleSupport;
    public AxleSupport axleSupport
	{
		get
		{
	      // Reads the component from playerCar on first use. It stays null until InitCar has
	      // spawned the car; the setter lets Start overwrite the cache.
	      if(_axleSupport == null && playerCar != null)
            _axleSupport = playerCar.GetComponent<AxleSupport>();
			return _axleSupport;
		}
		set
		{
			_axleSupport = value;
		}
	}
	
	private PoliceSiren _policeSiren;
    public PoliceSiren policeSiren
	{
		get
		{
	      if(_policeSiren == null && playerCar != null)
            _policeSiren = playerCar.GetComponent<PoliceSiren>();
			return _policeSiren;
		}
		set
		{
			_policeSiren = value;
		}
	}
	
	public TimedObject		styleGui;

	public TimedObject		donutGui;
	public TimedObject		wheelieGui;
	
	CarControl currentCarControl;
	
	private RelayGUIInput rlInput;
	
	public LookAtTarget[] 	laserLookAtTarget;
	
	public GameObject 		timeIcon;
	public GameObject 		coneIcone;
	
	public GameObject[]		freemodeTutorials;
	
	/// <summary>
	/// Camera look at pos, keep track to keep it distant on all scene, for dust
	/// </summary>
	public CamSmoothLookAtFromPos	camLookAt;
	
	void OnEnable()
	{
		// Looked up again each time this component is enabled, so the reference follows whatever
		// camera helper is in the current scene.
		camLookAt = FindObjectOfType(typeof(CamSmoothLookAtFromPos)) as CamSmoothLookAtFromPos;
	}
	
	void SetDirty()
	{
	}
	
	void OnValidate()
	{
		// Awake also calls this. It fills spawnPosition from an object named carSpawnPoint only
		// when the field is empty; InitCar needs spawnPosition to place the car.
		if(spawnPosition == null)
		{
			GameObject t = GameObject.Find("carSpawnPoint");
			if(t)
			{
				spawnPosition = t.transform;
				SetDirty();
			}
		}

	}
	
	void Awake()
	{
		OnValidate();
		StartCoroutine(refreshPortal());
	}
	
	IEnumerator refreshPortal()
	{
		// playerCar is assigned by InitCar during Start, so the portal checks must wait at least
		// until then.
		while(playerCar==null)
		{
			yield return null;
		}
		
		while (true)
		{
			// If the car has no PortalSupport or the scene has no spawner, the button is hidden
			// and the coroutine ends for good. Later changes are not picked up.
			PortalSupport ps = playerCar.GetComponent<PortalSupport>();
			if(ps==null)
			{
				RelayGUIInput.instance.portalButton.SetActive(false);
				yield break;
			}
		
			if(PortalSpawner.instance == null)
			{
				RelayGUIInput.instance.portalButton.SetActive(false);
				yield break;
			}
		
			RelayGUIInput.instance.portalButton.SetActive(true);
			// While a PortalEnter instance exists, the button shows its icon children, cannot be
			// clicked and shows 0 progress. Otherwise it reads "Ready" in green, shows 100 and can
			// be clicked.
			if(PortalEnter.instance != null)
			{
				utiles.enableChildrenByName(RelayGUIInput.instance.portalButton.transform, true, "icon");
				RelayGUIInput.instance.portalButton.collider.enabled = false;
				RelayGUIInput.instance.portalLabel.color = Color.white;
				RelayGUIInput.instance.portalLabel.text = string.Empty;
				RelayGUIInput.instance.portalProgress.progress = 0;
			}
			else
			{
				utiles.enableChildrenByName(RelayGUIInput.instance.portalButton.transform, false, "icon");
				RelayGUIInput.instance.portalButton.collider.enabled = true;
				RelayGUIInput.instance.portalLabel.color = Color.green;
				RelayGUIInput.instance.portalLabel.text = "Ready";
				RelayGUIInput.instance.portalProgress.progress = 100;
			}

			
			yield return new WaitForSeconds(1f);
		}
	}
	
	
	// Use this for initialization
	void Start ()
	{
		if(enabled == false) return;

		ChatManager.showChat = false;
		ChatManager.enableChat = false;
		
		Time.timeScale = 1.0f;
		
		// Must run first, because every later step reads playerCar.
		InitCar();
		
		CarMain carMain = (CarMain)GetComponent("CarMain");
		
		currentCarControl = playerCar.GetComponent<CarControl>();
		
		// Slot 0 is replaced with the spawned car's controller, which is then disabled and
		// selected.
		carMain.Cars[0] = currentCarControl;
		
		carMain.DisableCar(carMain.Cars[0]);
		carMain.SelectCar(carMain.Cars[0]);
		
		if(rlInput == null)
			rlInput = GetComponent<RelayGUIInput>();
		
		rlInput.callStart();
		
		if(axleSupport == null)
			axleSupport = playerCar.GetComponent<AxleSupport>();
		
		// A car with axle support shows the axle button and has ToggleAxle called on it once at
		// startup.
		if(axleSupport != null)
		{
			if(RelayGUIInput.instance != null)
			{
				RelayGUIInput.instance.axleButton.SetActive(true);
				RelayGUIInput.instance.ToggleAxle();
			}
		}
		else
		{
			if(RelayGUIInput.instance != null)
				RelayGUIInput.instance.axleButton.SetActive(false);
		}
		
		if(policeSiren == null)
			policeSiren = playerCar.GetComponent<PoliceSiren>();
		
		if(policeSiren != null)
		{
			if(RelayGUIInput.instance != null)
				RelayGUIInput.instance.sirenButton.gameObject.SetActive(true);
		}
		else
		{
			if(RelayGUIInput.instance != null)
				RelayGUIInput.instance.sirenButton.gameObject.SetActive(false);
		}
		
		// Every LookAtTarget in the scene aims at the car until StartFreeMode or LaserOnCone
		// clears it.
		laserLookAtTarget = FindObjectsOfType(typeof(LookAtTarget)) as LookAtTarget[];
		
		foreach(LookAtTarget l in laserLookAtTarget)
		{
			l.target = playerCar.transform;
		}

		// The key is built per scene, so a scene named "Desert" reads "Desert_Score". With nothing
		// stored the label shows "Highest Score: 0".
		string high_score_key = Application.loadedLevelName+"_Score";
		
		float highScore = PlayerPrefsWrapper.GetFloat(high_score_key, 0f);
		
		if(highScoreLabel != null)
			highScoreLabel.text = "Highest Score: "+highScore;
		
		// on all scene when the camera start, it has to track something or the particle can get distorted..
		smLookAt = GameObject.Find("MainCamera").GetComponent<LookAtTheTarget>();
		// StartFreeMode is called here only when the camera has no LookAtTheTarget; otherwise the
		// fly-by starts instead.
		if(smLookAt != null)
		{
			smLookAt.target = playerCar.transform;
			smLookAt.enabled=true;
			
			InitCameraFlyBy();
		}
		else	
			StartFreeMode();
		
		// Opens a free-mode session, records the area and subscribes to XP gains; OnDestroy
		// removes the handler.
		GameData.SessionStarted(SessionV0.GameMode.Free, SessionV0.GameDifficulty.None);
		GameData.JoinArea(Application.loadedLevelName);
		GameData.Current.OnAddXP += onXPAdded;
				
		rlInput.effectsButton.gameObject.SetActive(false);
			
		timeIcon.SetActive(false);
		coneIcone.SetActive(false);
		
		if(GoalMarker.instance != null)
			GoalMarker.instance.Hide();

	}
	
	void onXPAdded(object sender, object data)
	{
		// The GUIManager is looked up on every XP event, and missing pieces are logged and
		// skipped.
		GUIManager gm = FindObjectOfType(typeof(GUIManager)) as GUIManager;
		if(gm == null)
		{
			Debug.LogError("GUIManager is null");
			return;
		}
		
		if(gm.xpAnimation == null)
		{
			Debug.LogError("XpAnimation is null");
			return;
		}
		
		gm.xpAnimation.SetActive(true);
		// Stopping by name and restarting means a new XP gain resets the 1.5 second hide delay, so
		// repeated gains keep the animation visible.
		StopCoroutine("disableXpAnimation");
		StartCoroutine("disableXpAnimation", gm);
		
		// data must be a boxed int, or the cast throws; a value of 25 shows "25XP".
		UILabel label = utiles.findChildByName<UILabel>(gm.xpAnimation, "Xpcount", false);
		if(label!=null)
			label.text = ((int)data).ToString() + "XP";

	}
	
	IEnumerator disableXpAnimation(GUIManager gm)
	{
		yield return new WaitForSeconds(1.5f);
		gm.xpAnimation.SetActive(false);
	}

	void OnDestroy()
	{
		GameData.Current.OnAddXP -= onXPAdded;
	}
	
	/// <summary>
	/// Starts the free mode.
	/// </summary>
	public void StartFreeMode()
	{
		if(enabled == false) return;
		Debug.Log("Calling StartGame from "+name);
		
		// Releases the lasers that Start aimed at the car.
		foreach(LookAtTarget l in laserLookAtTarget)
		{
			l.target = null;
		}
		
	}
	
	/// <summary>
	/// Laser from dreammail laser on player
	/// </summary>
	public void LaserOnPlayer()
	{
		foreach(LookAtTarget l in laserLookAtTarget)
		{
			l.target = playerCar.transform;
		}
		
		// Cancelling first restarts the 4 second timer, so repeated calls extend the aim rather
		// than stacking release calls.
		CancelInvoke("LaserOnCone");
		Invoke("LaserOnCone", 4f);
	}
	
	public void LaserOnCone()
	{
		// The check covers calls made before Start has filled the array.
		if(laserLookAtTarget != null)
		{
			foreach(LookAtTarget l in laserLookAtTarget)
			{
				l.target = null;
			}
		}
	}
	
	/// <summary>
	/// Inits the car.
	/// </summary>
	private void InitCar()
	{
		// The stored model name, "LandCruiser" by default, is also the Resources path of the
		// prefab.
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model", defaultCar);

		Debug.Log("current_body_model: "+current_body_model);
		
		if(current_body_model == "Lowrider")
		{
			RadioChanger rc = FindObjectOfType(typeof(RadioChanger)) as RadioChanger;
			if(rc)
				rc.LoadSong("StillDR");
		}
		
		GameObject g = Resources.Load(current_body_model) as GameObject;
		if(g == null)
		{
			Debug.LogError("Can not load prefab "+current_body_model);
			return;
		}
		
		// These changes are made on the prefab asset before Instantiate, so the copy starts
		// disabled with an ID in 2..99 (the int Range excludes 100). Re-enabling afterwards
		// changes only the asset.
		PhotonView pv = g.GetComponent<PhotonView>();
		if(pv != null)
		{
			pv.enabled = false;
			pv.viewID = UnityEngine.Random.Range(2,100);
		}
		
		playerCar = (GameObject)Instantiate(g, spawnPosition.position, spawnPosition.rotation);
		
		if(pv != null)
		{
			pv.enabled = true;
		}
		
		AmplifyMotionEffectBase.TryRegister(playerCar);
		
		
		// A ball is spawned only in scenes with a football controller, and it is registered as the
		// local NetworkBall.
		if(FootballGameController.Instance!=null)
		{
			GameObject ballProxy = Resources.Load<GameObject>("SoccerBall");
			GameObject ball = (GameObject)Instantiate(ballProxy);
			if(ball != null)
			{
				ball.name = "SoccerBall";
				NetworkBall.MyBall = ball.GetComponent<NetworkBall>();
			}
			else
			{
				Debug.LogError("ball is null");
			}
		}
		
		if(playerCar.GetComponent<GravityPull>()==null)
		{
			playerCar.AddComponent<GravityPull>();
		}
		//load nos
		int nos =  PlayerPrefsWrapper.GetInt("NOS");
		int consumed = PlayerPrefsWrapper.GetInt("ConsumedNos");
		// Remaining NOS is bought minus used; for example, 5 bought and 3 used leaves 2, so the
		// kit is attached.
		int left = nos - consumed;
		
		if(left>0)
		{
			GameObject nosTank = utiles.findChildByName(playerCar, "nostank", false);
			if(nosTank != null)
			{
				GameObject nosKit = Resources.Load("NOS_kit") as GameObject;
				if(nosKit != null)
				{
					GameObject kitInst = Instantiate(nosKit) as GameObject;
					// Setting parent keeps the world pose, so the prefab's local position, scale
					// and rotation are copied afterwards to place the kit relative to the tank.
					kitInst.transform.parent = nosTank.transform;
					kitInst.transform.localPosition = nosKit.transform.localPosition;
					kitInst.transform.localScale = nosKit.transform.localScale;
					kitInst.transform.localRotation = nosKit.transform.localRotation;
				}
			}
		}
		
		//fog projector
		Lights lights = playerCar.GetComponent<Lights>();
		if(lights == null)
			lights = playerCar.AddComponent<Lights>();

		bool snow_environment_params = SceneParameters.ParamExist("Snow");
		bool sand_environment_params = SceneParameters.ParamExist("Sand");
		// Dirt projector children are enabled only in Snow or Sand scenes. The material takes that
		// scene parameter's color, and Snow wins when both are present.
		bool needFogProjector = snow_environment_params || sand_environment_params;
			
		utiles.enableChildrenByName(playerCar.transform, needFogProjector, "Projector_Dirt");
		if(needFogProjector)
		{
			Projector p = utiles.findChildByName<Projector>(playerCar.transform, "Projector_Dirt", false);
			if(p!=null && p.material!=null)
			{
				if(snow_environment_params)
				{
					Color fogColor = (Color)SceneParameters.ParamValue("Snow");
					p.material.color = fogColor;
				}
				else if(sand_environment_params)
				{
					Color fogColor = (Color)SceneParameters.ParamValue("Sand");
					p.material.color = fogColor;
				}
				else
					p.material.color = new Color32 (204, 120, 66, 200);
			}
		}
		
		CarAnimations ca = playerCar.GetComponentInChildren<CarAnimations>();
		if(ca)
		{
			ca.StartAnimation();
		}
		
		string DriftBehaviour = PlayerPrefsWrapper.GetString("DriftBehaviour");
		// Drift handling is added only when the stored string is exactly "true".
		if(DriftBehaviour == "true")
		{
			playerCar.AddComponent<DriftBehaviour>();
		}
		
		// Each detector below is reused if the prefab has it, or added if not. Update, didDonut
		// and RegisterStats read these cached references.
		wheelieTime = playerCar.GetComponent<WheelieTime>();
		if(wheelieTime == null)
		{
			wheelieTime = playerCar.AddComponent<WheelieTime>();
		}
		
		airTime = playerCar.GetComponent<Airborne>();
		if(airTime == null)
		{
			airTime = playerCar.AddComponent<Airborne>();
		}
		
		detectDonut = playerCar.GetComponent<DetectDonut>();
		if(detectDonut == null)
		{
			detectDonut = playerCar.AddComponent<DetectDonut>();
		}
		
		skidChange = playerCar.GetComponent<SkidChange>();
		if(skidChange == null)
		{
			skidChange = playerCar.AddComponent<SkidChange>();
		}
		
		smokeTrigger = playerCar.GetComponent<SmokeTrigger>();
		if(smokeTrigger == null)
		{
			smokeTrigger = playerCar.AddComponent<SmokeTrigger>();
		}
			
		Transform neon = playerCar.transform.FindChild("Neon");
		if(neon != null && neon.light != null)
		{
			// Each channel defaults to 1, so with nothing saved the neon is opaque white.
			Color col = new Color();
			col.a = PlayerPrefsWrapper.GetFloat("NeonColor_a", 1);
			col.r = PlayerPrefsWrapper.GetFloat("NeonColor_r", 1);
			col.g = PlayerPrefsWrapper.GetFloat("NeonColor_g", 1);
			col.b = PlayerPrefsWrapper.GetFloat("NeonColor_b", 1);
			neon.light.color = col;
		}
	}
	
	//////////////////////////////////////////////////////////////////////////
	// style gui methods
	//////////////////////////////////////////////////////////////////////////
	private float lastGoalScore = 0;
	/// <summary>
	/// Each trick method shows its popup on the shared styleGui and sets a hold time in seconds: 4
	/// for goal, eagle and tiger, 2 for the rest. Update won't replace the popup with live readouts
	/// until every hold has expired.
	/// </summary>
	public void ShowStyleGuiForGoal()
	{
		if(enabled == false) return;
		Debug.Log("ShowStyleGuiForGoal");
		styleGui.Set(string.Empty,"goalscore");
		lastGoalScore = 4f;
	}
	
	private float lastDonut = 0f;
	public void didDonut()
	{
		if(enabled == false) return;
		Debug.Log("Donut!");
		GameData.Donut();

		// The popup shows the detector's totalRotation, for example "x2".
		styleGui.Set("x"+detectDonut.totalRotation,"car360");
		lastDonut=2f;
	}
	
	private bool hasFalconSit = false;
	private float lastEagleSit = 0;
	public void EagleSits()
	{
		// Counted only once per instance because of hasFalconSit.
		if(enabled == false || hasFalconSit) return;
		Debug.Log("Eagle Sits!");
		hasFalconSit=true;
		GameData.FalconSitsOnCarHood();
		
		styleGui.Set(string.Empty,"eaglesits");
		lastEagleSit = 4f;
	}
	
	/// <summary>
	/// Static, so it survives across instances and scene loads; nothing in this class sets it back
	/// to false.
	/// </summary>
	public static bool hasTigerHit = false;
	private float lastTigerHits = 0;
	public void TigerHit()
	{
		if(enabled == false || hasTigerHit) return;
		Debug.Log("TigerHit!");
		hasTigerHit=true;
		
		GameData.TigerHits();
		styleGui.Set(string.Empty,"tigerhits");
		lastTigerHits = 4f;
	}
	
	private float lastHatHit = 0;	
	public void hitHat(NetworkRigidbody player)
	{
		if(enabled == false) return;
		Debug.Log("Hats Off!");
		// The count lives on the player's NetworkRigidbody, so each car object keeps its own
		// tally.
		player.HatsOff++;
		GameData.HatsOff();
		styleGui.Set("x"+player.HatsOff.ToString(), "hithat");
		lastHatHit = 2f;
	}
	
	private float lastSnowmanHit = 0;
	public void bustedSnowman(NetworkRigidbody player)
	{
		if(enabled == false) return;
		player.SnowmanBusted++;
		GameData.SnowManBursted();
		styleGui.Set("x"+player.SnowmanBusted.ToString(), "snowman");
		lastSnowmanHit = 2f;
	}
	
	private float lastBulbTaken = 0f;
	private int bulbCount = 0;
	public void HitBulb()
	{
		if(enabled == false) return;
		// Counted per instance for the "x" label.
		bulbCount++;
		GameData.BulbBurst();
		styleGui.Set("x"+bulbCount.ToString(), "bulbburst");
		lastBulbTaken = 2f;
	}
	
	public void RegisterStats()
	{
		// Runs once per instance, guarded by statsRegistered.
		if(enabled == false || statsRegistered) return;
		
		if(rlInput == null)
			rlInput = GetComponent<RelayGUIInput>();
		
		int nos =  PlayerPrefsWrapper.GetInt("NOS");
		int consumed = PlayerPrefsWrapper.GetInt("ConsumedNos");
		int newConsumedValue = consumed + rlInput.consumedNos;
		// A new total is stored only if it doesn't exceed the amount bought. For example, 5
		// bought, 4 used before and 2 this session gives 6, so the stored 4 stays unchanged. Smoke
		// and effect below follow the same rule.
		if(newConsumedValue <= nos)
		{
			PlayerPrefsWrapper.SetInt("ConsumedNos", newConsumedValue);
		}
		
			
		int smk =  PlayerPrefsWrapper.GetInt("SMOKE");
		int smkconsumed = PlayerPrefsWrapper.GetInt("ConsumedSmoke");
		int smknewConsumedValue = smkconsumed + rlInput.consumedSmoke;
		if(smknewConsumedValue <= smk)
		{
			PlayerPrefsWrapper.SetInt("ConsumedSmoke", smknewConsumedValue);
		}
		
		int eft =  PlayerPrefsWrapper.GetInt("EFFECT");
		int eftconsumed = PlayerPrefsWrapper.GetInt("ConsumedEffect");
		int eftnewConsumedValue = eftconsumed + rlInput.consumedEffect;
		if(eftnewConsumedValue <= eft)
		{
			PlayerPrefsWrapper.SetInt("ConsumedEffect", eftnewConsumedValue);
		}
		
		
		int totalDonut = detectDonut.getFinalScore();
		
		float totalWheelieDistance = wheelieTime.getFinalScore();
		
		int totalBulb = bulbCount;
		
		float totalAirTime = airTime.getFinalScore();
		
		
		carBodyStatus bs = FindObjectOfType(typeof(carBodyStatus)) as carBodyStatus;
		if(bs!=null)
		{
		}
		

		// Set before finishing and uploading, so a repeat call returns at the guard.
		statsRegistered = true;

		GameData.SessionFinished();

		GameData.Upload();
	}
	
	private bool statsRegistered = false;
	
	// timed object GUI update
	void Update()
	{
		// Each hold counts down by frame time and stops once it reaches zero or goes just below.
		if(lastDonut>0)
			lastDonut-=Time.deltaTime;
		
		if(lastBulbTaken>0)
			lastBulbTaken-=Time.deltaTime;
		
		if(lastHatHit>0)
			lastHatHit-=Time.deltaTime;
		
		if(lastSnowmanHit>0)
			lastSnowmanHit-=Time.deltaTime;
		
		if(lastEagleSit>0)
			lastEagleSit-=Time.deltaTime;
		
		if(lastTigerHits>0)
			lastTigerHits-=Time.deltaTime;
		
		if(lastGoalScore>0)
			lastGoalScore-=Time.deltaTime;
		
		
		// if a wheelie or air time is detected, clear the goal score
		if(wheelieTime.currentSideWheelieTime>0 || airTime.currentAirTime>0)
		{
			lastBulbTaken=0;
			lastHatHit = 0;
			lastSnowmanHit = 0;
			lastEagleSit = 0;
			lastTigerHits = 0;
			lastDonut=0f;
			lastGoalScore = 0;
		}
		
			

		// Live readouts replace the popup only off the dunes and when every hold has expired.
		// Front wheelie comes first, then rear, then side, then air, each shown to one decimal, so
		// 1.234 shows "1.2".
		if(rlInput.onDunes==false &&
			styleGui!=null && 
			lastBulbTaken<=0 && 
			lastHatHit<=0 && 
			lastSnowmanHit<=0 &&
			lastEagleSit <= 0 &&
			lastDonut <=0 &&
			lastTigerHits <= 0 &&
			lastGoalScore <=0
			)
		{
		
			if(wheelieTime!=null && wheelieTime.currentFrontWheelieTime>0)
			{
				styleGui.Set(string.Format("{0:0.0}",wheelieTime.currentFrontWheelieTime),"carrise");
			}
			else if(wheelieTime!=null && wheelieTime.currentRearWheelieTime>0)
			{
				styleGui.Set(string.Format("{0:0.0}",wheelieTime.currentRearWheelieTime),"carrise");
			}
			else if(wheelieTime!=null && wheelieTime.currentSideWheelieTime>0)
			{
				styleGui.Set(string.Format("{0:0.0}",wheelieTime.currentSideWheelieTime),"carside");
			}
			else if(airTime!=null && airTime.currentAirTime>0)
			{
				styleGui.Set(string.Format("{0:0.0}",airTime.currentAirTime),"carair");
			}
		}
	}

	
	
	/// <summary>
	/// Inits the camera fly by.
	/// </summary>
	private void InitCameraFlyBy()
	{
		PlayMakerProxy pmp = FindObjectOfType(typeof(PlayMakerProxy)) as PlayMakerProxy;
		// Without the proxy there is no fly-by, and StartFreeMode is not called on this path.
		if(pmp==null) return;
		
		if(freemodeTutorials.Length>0)
		{
			int showTutorial = PlayerPrefsWrapper.GetInt("TutorialFree", 0);
			// On the first visit the flag is stored as 1 and one tutorial is picked at random. The
			// exclusive upper bound of Range keeps the index in the array.
			if(showTutorial != 1)
			{
				PlayerPrefsWrapper.SetInt("TutorialFree", 1);
				pmp.tutorialObject = freemodeTutorials[UnityEngine.Random.Range(0,freemodeTutorials.Length)];
			}
		}
		
		pmp.isFreemode = true;
		// The proxy gets the car and its animation child before the fly-by starts.
		pmp.storePlayerCar = playerCar;			
		CarAnimations ca = playerCar.GetComponentInChildren<CarAnimations>();
		if(ca!=null)
		{
			pmp.AnimationObject = ca.gameObject;
		}
		
		pmp.StartFlyBy();
	}
	
	//sets the starting path marker of the given path active or inactive
	GameObject setMarker(GameObject pathObject, bool flag)
	{
		//sets StartMarker obj as null
		GameObject startMarkerObject = null;
		
		// Only direct children are searched, and the first one named StartMarker is used. If none
		// is found, nothing is toggled and null is returned.
		foreach (Transform child in pathObject.transform)
		{
			
			if (child.gameObject.name == "StartMarker")
			{
				startMarkerObject = child.gameObject;
				break;
			}
		}
		
		if(startMarkerObject != null) {
			// Switches the marker and all its descendants on or off together.
			startMarkerObject.SetActiveRecursively(flag);
		}
		
		return startMarkerObject;
	}
	
	public void setCamToPlayer(GameObject playerCar)
	{
		if(enabled == false) return;
		// smLookAt is set in Start, so this should be called after Start has run.
		smLookAt.target = playerCar.transform;
	}
}
