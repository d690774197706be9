/*
 * Keeps a rigidbody car in step across a Photon room and dresses it with driver, flag, plate and
 * name-tag pieces. Awake and Start fit out the car; with no connection they mark it as local,
 * disable the component and set up the driver directly. Online, the owning client writes pose,
 * velocity, control inputs, a sync time and a counter in OnPhotonSerializeView; other clients read
 * them into m_State and lastCarInput, drop older packets, and FixedUpdate pulls their rigidbody
 * toward an extrapolated target. RPC methods carry setup data and events such as teleport and
 * pause, and the static list all, filled in Awake and emptied in OnDestroy, lets Get find a car by
 * its owner.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class NetworkRigidbody : Photon.MonoBehaviour
{
	public int    likes;
	/// <summary>
	/// Bit set of PlayerType values; each of the four bool properties below reads or writes one
	/// bit, while receiveInit replaces the whole set.
	/// </summary>
	int      playerType;
	public bool   IsPlayerDebug, IsAIDebug, IsMultiplayerDebug, IsMineDebug; 
	
	/// <summary>
	/// Example: with playerType 5 (Player plus MultiPlayer) IsPlayer is true; setting it false
	/// clears bit 1 and leaves 4, so the other flags survive.
	/// </summary>
	public bool   	IsPlayer{get{return (playerType & (int)PlayerType.Player) != 0; } set { if (value) playerType |= (int)PlayerType.Player      ; else playerType &= ~((int)PlayerType.Player      ); } }
	public bool   	IsAI{get{return     (playerType & (int)PlayerType.AI) != 0; } set { if (value) playerType |= (int)PlayerType.AI      ; else playerType &= ~((int)PlayerType.AI      ); } }
	public bool   	IsMultiplayer{get{return     (playerType & (int)PlayerType.MultiPlayer) != 0; } set { if (value) playerType |= (int)PlayerType.MultiPlayer      ; else playerType &= ~((int)PlayerType.MultiPlayer      ); } }
	public bool   	IsMine{get{return     (playerType & (int)PlayerType.IsMine) != 0; } set { if (value) playerType |= (int)PlayerType.IsMine      ; else playerType &= ~((int)PlayerType.IsMine      ); } }	
	
	public int networkGroupDebug;

	/// <summary>
	/// Registry shared by every instance: Awake adds the car and OnDestroy removes it; Get scans it
	/// in order.
	/// </summary>
	public static List<NetworkRigidbody> all = new List<NetworkRigidbody>();
	
	private int      oneTimeDone = 0;

	public PhotonPlayer _owner;
	public string playerId;
	public CarControl carControl;

	/// <summary>
	/// Setting the owner also copies the player's name into playerId, so the value must not be
	/// null. A floating name tag is added only for other players' cars, and only when
	/// InitializeMultiplayerTimeTrialMode.instance exists and is in free or watcher mode, or a
	/// FootballGameController exists.
	/// </summary>
	public PhotonPlayer owner
	{
		get { return _owner; }
		set
		{
			_owner = value;
			playerId = _owner.name;

			bool showPlayerName = false;
			if (InitializeMultiplayerTimeTrialMode.instance != null)
			{
				if (InitializeMultiplayerTimeTrialMode.instance.isFreeMode || InitializeMultiplayerTimeTrialMode.instance.isWatcher)
				{
					showPlayerName = true;
				}
				else if (FootballGameController.Instance != null)
				{
					showPlayerName = true;
				}
				else
				{
					showPlayerName = false;
				}
			}

			// owner returns the value just stored, so this compares the new owner with the local
			// player; the local car never gets a tag.
			if (showPlayerName && PhotonNetwork.player != owner)
			{
				GameObject namePrefab = (GameObject)Resources.Load("PlayerName");
				GameObject nameGO = null;
				if (namePrefab != null)
				{
					nameGO = (GameObject)Instantiate(namePrefab, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 0));
					// The tag sits at the car's "CoM" child with zero local offset and rotation;
					// the label lookup that follows searches the car's own hierarchy, and CarLOD
					// receives the label when both are found.
					Transform centerOfMass = utiles.findChildByName<Transform>(transform, "CoM", false);
					if (centerOfMass != null)
					{
						nameGO.transform.SetParent(centerOfMass);
						nameGO.transform.localPosition = new Vector3();
						nameGO.transform.localRotation = new Quaternion();

						UILabel nameLabel = utiles.findChildByName<UILabel>(transform, "ppname", false);
						if (nameLabel != null)
						{
							nameLabel.text = playerId;
							CarLOD lod = gameObject.GetComponent<CarLOD>();
							if (lod != null)
							{
								lod.playerName = nameLabel;
							}
						}
					}
				}
			}
		}
	}

	
	/// <summary>
	/// Values are distinct powers of two so they combine in playerType; for example Player,
	/// MultiPlayer and IsMine together make 13.
	/// </summary>
	public enum PlayerType : int
	{
		None        = 0,
		Player      = 1,
		AI          = 2,
		MultiPlayer = 4,
		IsMine      = 8,
	}

	
	
	public bool sendVel = true;

	
	private float timeLeft = 30f; // Time left in seconds
	public bool sparkFlag = true;
	
	public double m_InterpolationBackTime = 0.2d;
	public double m_ExtrapolationLimit = 0.5d;
	/// <summary>
	/// Last inputs accepted from the network; restored when a packet is rejected and pushed into
	/// carControl on each FixedUpdate of a remote copy.
	/// </summary>
	private CarInput lastCarInput = new CarInput();

	/// <summary>
	/// Start runs after Awake. Offline it repeats the local marking and stops; online it finds
	/// CarControl, makes sure a Lights component exists, tints the dirt projector and caches the AI
	/// component.
	/// </summary>
	void Start()
	{
		if (!PhotonNetwork.connected)
		{
			IsMine = true;
			enabled = false;
			return;
		}

		if (carControl == null)
		{
			carControl = GetComponent<CarControl>();
		}
			
		Lights lights = gameObject.GetComponent<Lights>();
		if (lights == null) 
		{
			lights = gameObject.AddComponent<Lights>();
		}				
		
		bool isSnowLevelFlag = SceneParameters.ParamExist("Snow");
		bool isSandFlag = SceneParameters.ParamExist("Sand");
		
		// The dirt projector children are switched on only in scenes with a Snow or Sand parameter
		// and switched off otherwise.
		utiles.enableChildrenByName(this.gameObject.transform, isSnowLevelFlag || isSandFlag, "Projector_Dirt");
		
		if(isSnowLevelFlag || isSandFlag)
		{
			Projector proj = utiles.findChildByName<Projector>(this.gameObject.transform, "Projector_Dirt", false);
			if(proj != null && proj.material!=null)
			{
				// When a scene has both parameters, the snow color is used.
				if(isSnowLevelFlag)
				{
					Color snowColor = (Color) SceneParameters.ParamValue("Snow", ParamError.DebugError);
					proj.material.color = snowColor;
				}
				else if(isSandFlag)
				{
					Color sandColor = (Color) SceneParameters.ParamValue("Sand", ParamError.DebugError);
					proj.material.color = sandColor;
				}
				else
					proj.material.color = (Color)new Color32(204, 120, 66, 200);
			}
		}
		// Cached so OnPhotonSerializeView can turn off the AI's applyInput on receiving copies.
		ai = GetComponent<AI4EdyVehiclePhysics>();		
	}
	
	/// <summary>
	/// Awake makes sure AllSpark, Airborne and SmokeTrigger exist, caches layer indices and the
	/// spark prefab, and registers the car in all before branching. Offline it links the player's
	/// plates, builds the driver outside garage scenes and applies the country flag and driver
	/// textures; online it takes an id, joins network group 10 and adds CarSmoke, leaving player
	/// data to SetMultiplayerInfo and the RPCs.
	/// </summary>
	void Awake()
	{
		allSpark = GetComponent<AllSpark>();
		if (allSpark == null)
		{
			allSpark = gameObject.AddComponent<AllSpark>();
		}
		airBorne = GetComponent<Airborne>();
		if (airBorne == null)
		{
			airBorne = gameObject.AddComponent<Airborne>();
		}	
		smokeTrigger = GetComponent<SmokeTrigger>();
		if (smokeTrigger == null)
		{
			smokeTrigger = gameObject.AddComponent<SmokeTrigger>();
		}
		carLOD = GetComponent<CarLOD>();
		// Layer indices compared against collision layers in OnCollisionEnter; NameToLayer yields
		// -1 for a name the project does not define.
		groundLayer = LayerMask.NameToLayer("ground");
		ballLayer = LayerMask.NameToLayer("soccerball");
		raceLayer = LayerMask.NameToLayer("race");
		groundouterLayer = LayerMask.NameToLayer("Groundouter");
		
		noCollisionSpark = LayerMask.NameToLayer("Ignore Collision Sparks");
		sparkModel = (GameObject)Resources.Load("sparksParticles", typeof(GameObject));
		
		all.Add(this);
		
		if (!PhotonNetwork.connected)
		{			
			NumbersPlatesPrefabs numbersPlatesPrefabs = FindObjectOfType(typeof(NumbersPlatesPrefabs)) as NumbersPlatesPrefabs;
		    if ((bool)numbersPlatesPrefabs)
			{
				numbersPlatesPrefabs.LinkToCar(gameObject, NumberPlateSetter.player_Area_plate, NumberPlateSetter.player_code_plate, NumberPlateSetter.player_number_plate);
			}

			enabled = false;
			IsMine = true;
			
			if(!NetworkChecker.IsGarage(Application.loadedLevelName))
				createRacer(PlayerPrefsWrapper.GetInt("SelectedDriver", 0));
		
			// The country code comes from the car preference first, then the encrypted "Country"
			// value, then ConfigFile.defaultFlag.
			country = PlayerPrefsWrapper.GetString("car_CountryCode");
			if (string.IsNullOrEmpty(country))
			{
				country = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);
			}
			
			// SetFlagTo polls until a "flag" child appears, so it may start before the driver
			// model exists.
			StartCoroutine(SetFlagTo(country));
			
			string current_body_texture = DriverCustomizer.DriverBodyTexture;
                    string current_helmet_texture = PlayerPrefsWrapper.GetString("driver_helmet_texture", "standardhelmet");
                    // Same resource path that SetFlagTo loads the flag texture from.
                    string current_flag_texture = "theme1/HD/flags/flag_" + country;


                    PrepareRacer prep = gameObject.GetComponentInChildren<PrepareRacer>();

			if(prep!=null)
			{
                                prep.Init(current_body_texture, string.Empty, current_helmet_texture, current_flag_texture);
                        }
		}
		else
		{	
			// myId takes the current static counter and the counter then advances, so connected
			// cars in this process get 0, 1, 2 and so on in Awake order.
			myId = id;
			id++;
			
			oneTimeDone = 0;
			
			carControl = GetComponent<CarControl>();
			plate = gameObject.GetComponentInChildren<AttachPlate>();
		
			photonView.group = 10; // Network group will be 10 	( all other are 0 and set deep within their code)
			gameObject.AddComponent<CarSmoke>();
		}
	}
	
	//set network group
	void OnPhotonInstantiate(PhotonMessageInfo info) 
	{
		// Photon calls this on a car created by network instantiation; it repeats the group
		// assignment and adds a FlameCreator.
		photonView.group = 10; // Network group will be 10 ( 0 = default )
		gameObject.AddComponent<FlameCreator>();
	}
	
	/// <summary>
	/// Does work only on the client that owns the photonView; remote copies get the same data
	/// through the receive RPCs. All of it runs synchronously before the single one-frame yield at
	/// the end.
	/// </summary>
	public IEnumerator SetMultiplayerInfo()
	{
		// remote car needs to receive information too by sent from the clients
		if (photonView.isMine)
		{			
			IsMine = true;
			// Goes through the owner setter, which skips the name tag because this is the local
			// player.
			owner =  PhotonNetwork.player;
				
			if (IsPlayer)
			{
				// Renames the GameObject; receiveName does the same on other clients.
				name = PlayerPrefsWrapper.GetString("playerName");
			}
			
			country = PlayerPrefsWrapper.GetString("car_CountryCode");
			if (string.IsNullOrEmpty(country))
			{
				country = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);
			}
			
			if (IsPlayer) // only for local players
			{
				NumbersPlatesPrefabs numbersPlatesPrefabs = FindObjectOfType(typeof(NumbersPlatesPrefabs)) as NumbersPlatesPrefabs;
			    if ((bool)numbersPlatesPrefabs)
				{
					numbersPlatesPrefabs.LinkToCar(gameObject, NumberPlateSetter.player_Area_plate, NumberPlateSetter.player_code_plate, NumberPlateSetter.player_number_plate);
				}
				
				createRacer(PlayerPrefsWrapper.GetInt("SelectedDriver", 0));
				

					string current_body_texture = DriverCustomizer.DriverBodyTexture;
                    string current_helmet_texture = PlayerPrefsWrapper.GetString("driver_helmet_texture", "standardhelmet");
                    string current_flag_texture = "theme1/HD/flags/flag_" + country;


                    PrepareRacer prep = gameObject.GetComponentInChildren<PrepareRacer>();

                                if (prep != null) {
                                        prep.Init(current_body_texture, string.Empty, current_helmet_texture, current_flag_texture);

                                }
				else
				{
					Debug.LogError("PrepareRacer is null");
				}
				
				string flag = "";
				
				// setCarTexture addresses these by their position in this array, so the child
				// order of the texture setters must match between clients.
				SetTextureFromPlayerPref[] sets = gameObject.GetComponentsInChildren<SetTextureFromPlayerPref>();
				
				foreach (SetTextureFromPlayerPref bodyTexture in sets)
				{
					if((bool)bodyTexture)
					{
						bodyTexture.LoadLocal();
					}
				}
				
				Transform infoBoard = transform.FindChild("InfoBoard");
				if (infoBoard != null)
				{
					string selectedCar = PlayerPrefsWrapper.GetString("car_body_model", string.Empty);
					string driverName = PlayerPrefsWrapper.GetString("playerName");
					string playerImage = PlayerPrefsWrapper.GetString("playerImage", string.Empty);
					infoBoard.gameObject.SendMessage("SetCarName", selectedCar, SendMessageOptions.DontRequireReceiver);
					infoBoard.gameObject.SendMessage("SetDriverName", driverName, SendMessageOptions.DontRequireReceiver);
					infoBoard.gameObject.SendMessage("SetImageName", playerImage, SendMessageOptions.DontRequireReceiver);
				}
			}
			
			if (gameObject.GetComponent<GravityPull>() == null)
			{
				gameObject.AddComponent<GravityPull>();
			}
			
			AmplifyMotionEffectBase.TryRegister(gameObject, true, true);
		}

		yield return null;
	}
	
	
	/// <summary>
	/// Adds the event to the Tiger child's list, finding and caching the child on first use; with
	/// no Tiger child the event is dropped.
	/// </summary>
	[PunRPC]
	void syncTigerEvent(string eventName)
	{
		if (tiger == null)
			tiger = gameObject.GetComponentInChildren<Tiger>();
		if ((bool)tiger)
		{
			tiger.Events.Add(eventName);
		}	
	}
	
	/// <summary>
	/// Sets up a remote copy. The flags come from the owner, where IsMine is set, so it is cleared
	/// here: 13 (Player, MultiPlayer, IsMine) becomes 5. The car is then parented under "cars",
	/// loses its UIPanel, gets a red minimap-only cone, joins the RacingSystem's aiCars and has its
	/// NOS child deactivated.
	/// </summary>
	[PunRPC]
	void receiveInit(int playerType)
	{
		this.playerType = playerType;
		IsMine = false;
		GameObject parentGO = GameObject.Find("cars");
		if ((bool)parentGO)
		{
			transform.parent = parentGO.transform;
		}

		UIPanel uiPanel = transform.GetComponent<UIPanel>();
		if ((bool)uiPanel)
		{
			Destroy(uiPanel);
		}

		Transform _cone = transform.FindChild("cone");
		if (_cone != null)
		{	
			_cone.gameObject.layer = LayerMask.NameToLayer("miniMap");	 // render to mini map only
			_cone.renderer.material = new Material(_cone.renderer.material);
			_cone.renderer.material.color = Color.red;
		}

		RacingSystem racingSystem = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;

		if (racingSystem != null)
		{
			racingSystem.aiCars.Add(gameObject);
		}

		Transform NOS = transform.FindChild("NOS");
		if ((bool)NOS)
		{
			NOS.gameObject.SetActiveRecursively(false);
		}
	}

	[PunRPC]
	void receiveOwner(PhotonPlayer owner)
	{
		this.owner = owner;
	}

	[PunRPC]
	void receiveName(string name)
	{
		this.name = name;
	}

	/// <summary>
	/// The flag is reloaded from the new code each time this arrives.
	/// </summary>
	[PunRPC]
	void receiveCountry(string _country)
	{
		country = _country;	
		StartCoroutine(SetFlagTo(country));
	}

	[PunRPC]
	void receiveNumberPlate(string player_Area_plate, string player_code_plate, string player_number_plate)
	{
		NumbersPlatesPrefabs numbersPlatesPrefabs = FindObjectOfType(typeof(NumbersPlatesPrefabs)) as NumbersPlatesPrefabs;
		if ((bool)numbersPlatesPrefabs)
		{
			numbersPlatesPrefabs.LinkToCar(gameObject, player_Area_plate, player_code_plate, player_number_plate);
		}
	}

	/// <summary>
	/// Online, only the owner may teleport; the RPC goes to all clients including the caller, so
	/// the owner also moves through teleportRPC. Calls on other clients are ignored. Offline the
	/// move and velocity reset happen at once.
	/// </summary>
	public void Teleport(Vector3 pos, Quaternion rot)
	{
		if (PhotonNetwork.connected)
		{
			if (!photonView.isMine)
			{
				return;
			}
			photonView.RPC("teleportRPC", PhotonTargets.All, pos, rot);
		}
		else
		{
			transform.position = pos;
			transform.rotation = rot;	
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
	}

	[PunRPC]
	void teleportRPC(Vector3 pos, Quaternion rot)
	{
		transform.position = pos;
		transform.rotation = rot;	
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}

	/// <summary>
	/// Driver 1 selects the "Footballracer" prefab and any other value selects "Racer". Without a
	/// RacerSeatPosition child it logs an error and creates nothing.
	/// </summary>
	public void createRacer(int driver)
	{
		Transform seatPositionTransform = transform.FindChild("RacerSeatPosition");

		if(seatPositionTransform==null)
		{
			Debug.LogError("Racer seat position not found.");
			return;
		}

		string racerStr = "Racer";
		if(driver == 1 ) racerStr= "Footballracer";

		GameObject racerGO = null;
		GameObject driverPrefab = (GameObject)Resources.Load(racerStr);
		if (driverPrefab != null && seatPositionTransform != null)
		{
			racerGO = (GameObject)Instantiate(driverPrefab, driverPrefab.transform.position, driverPrefab.transform.rotation);
		}

		racerGO.transform.parent = seatPositionTransform.transform;

		// The prefab's own position and rotation serve as the offset relative to the seat.
		racerGO.transform.localPosition = driverPrefab.transform.position;
		racerGO.transform.localRotation = driverPrefab.transform.rotation;
		racerGO.transform.localScale = driverPrefab.transform.localScale;
	}

	/// <summary>
	/// Builds a driver when no PrepareRacer child exists, picking the football racer when the body
	/// texture name contains "Driver" (for example "DriverBody" gives createRacer(1)), then
	/// initialises it with the four textures.
	/// </summary>
	[PunRPC]
	public void InitRacer(string c_body_t,string c_face_t, string c_helmet_t, string c_flag_t )
	{
		PrepareRacer prep = gameObject.GetComponentInChildren<PrepareRacer>();
		if(prep == null)
		{
			if(c_body_t.Contains("Driver"))
			{
				createRacer(1);
			}
			else
			{
				createRacer(0);
			}
		}
		prep = gameObject.GetComponentInChildren<PrepareRacer>();

		prep.Init(c_body_t, c_face_t, c_helmet_t, c_flag_t);
	}

	[PunRPC]
	public void setCarTexture(string text, int index)
	{
		SetTextureFromPlayerPref[] sets = gameObject.GetComponentsInChildren<SetTextureFromPlayerPref>();
		if (sets == null || index < 0 || index >= sets.Length || sets[index] == null)
		{
			return;
		}
		sets[index].doSet(text);
	}

	/// <summary>
	/// Mirrors the info board setup done locally in SetMultiplayerInfo; DontRequireReceiver lets
	/// the board lack any of the handlers.
	/// </summary>
	[PunRPC]
	void receiveBoardInfo(string selectedCar, string driverName, string playerImage)
	{	
		Transform infoBoard = transform.FindChild("InfoBoard");
		if (infoBoard != null)
		{
			infoBoard.gameObject.SendMessage("SetCarName", selectedCar, SendMessageOptions.DontRequireReceiver);
			infoBoard.gameObject.SendMessage("SetDriverName", driverName, SendMessageOptions.DontRequireReceiver);
			infoBoard.gameObject.SendMessage("SetImageName", playerImage, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// These setters only raise flags on carControl; OnPhotonSerializeView sends the flags to the
	/// other clients.
	/// </summary>
	public void SetHonkHorn()
	{

		carControl.honkHorn = true;
	}

	/// <summary>
	/// Also reapplies the flag texture for the stored country.
	/// </summary>
	public void SetFlagOut()
	{
		carControl.flagOut = true;
		StartCoroutine(SetFlagTo(country));
	}

	public void SetLightsOn()
	{
		carControl.lightsOn = true;
	}

	public void SetSirenOn()
	{
		carControl.sirenOn = true;
	}
	public void SetHazardsOn()
	{
		carControl.hazardsOn = true;
	}

	/// <summary>
	/// Waits until a "flag" child exists, then gives its SkinnedMeshRenderer a new unlit material
	/// carrying the flag texture for the code. Each call builds a new Material; if no texture with
	/// that name loads, the material has no texture.
	/// </summary>
	private IEnumerator SetFlagTo(string _flag)
	{
		Transform flag = null;
		// Waits in 0.5 s steps until the car's "flag" child is there.
		while ((flag = utiles.findChildByName<Transform>(transform, "flag", false)) == null)
		{
			yield return new WaitForSeconds(0.5f);
		}

		Transform fpole = utiles.findChildByName<Transform>(transform, "pole", false);
		
		SkinnedMeshRenderer carflagMesh = null;
		if (flag!=null)
		{
			carflagMesh = flag.GetComponent<SkinnedMeshRenderer>();
		}
		
		Material flagMat = new Material(Shader.Find("Unlit/Texture"));
		Texture2D t2d = (Texture2D)Resources.Load("theme1/HD/flags/flag_" + _flag, typeof(Texture2D));
		flagMat.mainTexture = t2d;

		if (flagMat!=null && carflagMesh!=null)
		{				
			carflagMesh.renderer.material = flagMat;
		}
	}
	
	[PunRPC]
	void receiveFlag(string data)
	{
	}
	
	/// <summary>
	/// Both Pause and Resume do nothing offline. Each client that receives receivePause freezes its
	/// copy at the local pose it has at that moment, so copies may stop at slightly different
	/// places.
	/// </summary>
	public void Pause()
	{
		if (PhotonNetwork.connected) photonView.RPC("receivePause", PhotonTargets.All);
	}
	
	[PunRPC]
	void receivePause()
	{
		// FixedUpdate pins the car to this pose with zero velocity until receiveResume clears the
		// flag, for owner and remote copies alike.
		freez = true;
		freezPos = transform.localPosition;
		freezRot = transform.localRotation;
	}

	public void Resume()
	{
		if (PhotonNetwork.connected) photonView.RPC("receiveResume", PhotonTargets.All);
	}

	[PunRPC]
	void receiveResume()
	{
		freez = false;
	}

	[PunRPC]
	void fireToggle()
	{
		gameObject.SendMessage("FireToggle", SendMessageOptions.DontRequireReceiver);
	}
	
	public int ConeCollected
	{	get { return coneCollected; }
		set { coneCollected = value; }
	}
	
	public int ConeSpreeCount
	{	get { return coneSpreeCount; }
		set { coneSpreeCount = value; }
	}
	
	public double RallyTime
	{	get { return rallyTime; }
		set { rallyTime = value; }
	}
	
	public float TimeLeft
	{	get { return timeLeft; }
		set { timeLeft = value; }
	}
		
	/// <summary>
	/// Returns the first registered car whose owner equals player, or null when none matches.
	/// </summary>
	public static NetworkRigidbody Get(PhotonPlayer player)
	{
		for (int i = 0; i < all.Count; i++)
		{
			if (all[i].owner == player)
			{
				return all[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// A record is added only in multiplayer and only when the passed playerCount is above 1; the
	/// stored PlayerCount is the room's current player list length, not the argument. Example:
	/// playerCount 1 adds nothing.
	/// </summary>
	public void ConeIsCollectedByMe(int playerCount)
	{
		if(NetworkLobby.IsMultiplayer()) 
		{
			DriftOnlineConeCollect collectedByMe = new DriftOnlineConeCollect();
			collectedByMe.CollectedByMe = true;
			collectedByMe.PlayerCount = PhotonNetwork.playerList.Length;
			
			if(playerCount>1) driftOnlineMatch.PlayConeCollected.Add(collectedByMe);
		}
	}
	
	/// <summary>
	/// Same as ConeIsCollectedByMe, with CollectedByMe left at its default.
	/// </summary>
	public void ConeIsCollectedByOther(int playerCount)
	{
		if(NetworkLobby.IsMultiplayer()) 
		{
			DriftOnlineConeCollect collectedByOther = new DriftOnlineConeCollect();
			collectedByOther.PlayerCount = PhotonNetwork.playerList.Length;
			
			if(playerCount>1) driftOnlineMatch.PlayConeCollected.Add(collectedByOther);
		}
	}

	public int SnowmanBusted
	{
		get { return snowmanBusted; }
		set { snowmanBusted = value; }
	}
	public int HatsOff
	{
		get { return hatsOff; }
		set { hatsOff = value; }
	}

	/// <summary>
	/// The writer sends sixteen values in a fixed order: position, velocity, rotation, angular
	/// velocity, five inputs, five flags, sync time and message count. The reader must read in the
	/// same order, as each value is taken by position.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			Vector3 pos = transform.position;
			Quaternion rot = transform.rotation;
			Vector3 vel = rigidbody.velocity;
			Vector3 ang = rigidbody.angularVelocity;
			
			stream.Serialize(ref pos);
			stream.Serialize(ref vel);
			stream.Serialize(ref rot);
			stream.Serialize(ref ang);

			float motorInput = carControl.motorInput; 
			float steerInput = carControl.steerInput;
			int gearInput = carControl.gearInput;
			float brakeInput = carControl.brakeInput;
			float handbrakeInput = carControl.handbrakeInput;		
			
			bool flagOut = carControl.flagOut; 
			bool honkHorn = carControl.honkHorn;
			bool lightsOn = carControl.lightsOn;
			bool hazardsOn = carControl.hazardsOn;
			bool sirenOn = carControl.sirenOn;


			stream.Serialize(ref motorInput);
			stream.Serialize(ref steerInput);
			stream.Serialize(ref gearInput);
			stream.Serialize(ref brakeInput);
			stream.Serialize(ref handbrakeInput);
			
			stream.Serialize(ref flagOut);
			stream.Serialize(ref honkHorn);
			stream.Serialize(ref lightsOn);
			stream.Serialize(ref hazardsOn);
			stream.Serialize(ref sirenOn);

			// Counter rises once per written packet; receivers compare it with the last accepted
			// count.
			m_msgCount++;
			float syncTime = Time.timeSinceLevelLoad;
			stream.Serialize(ref syncTime);
			stream.Serialize(ref m_msgCount);
		}
		else
		{
			if (ai)
			{
				ai.applyInput = false;
			}
			Vector3 pos = Vector3.zero;
			Vector3 vel = Vector3.zero;
			Quaternion rot = Quaternion.identity;
			Vector3 ang = Vector3.zero;

			
			stream.Serialize(ref pos);
			stream.Serialize(ref vel);
			stream.Serialize(ref rot);
			stream.Serialize(ref ang);
			
			// Inputs are read straight into carControl, before the packet has been checked.
			stream.Serialize(ref carControl.motorInput);
			stream.Serialize(ref carControl.steerInput);
			stream.Serialize(ref carControl.gearInput);
			stream.Serialize(ref carControl.brakeInput);
			stream.Serialize(ref carControl.handbrakeInput);
			
			stream.Serialize(ref carControl.flagOut);
			stream.Serialize(ref carControl.honkHorn);
			stream.Serialize(ref carControl.lightsOn);
			
			// The Count checks allow a sender that writes 14 or 15 values: with 14 (no hazards or
			// siren) both reads are skipped, so sync time and count still come from the right
			// slots.
			if (stream.Count >= 15)
			{
				stream.Serialize(ref carControl.hazardsOn);
			}
			
			if (stream.Count >= 16)
			{
				stream.Serialize(ref carControl.sirenOn);
			}
		
			int msgCount = 0;
			float synctime = Time.timeSinceLevelLoad;
			stream.Serialize(ref synctime);
			stream.Serialize(ref msgCount);
			
			// A packet older than the last one (by sync time or count) is skipped; a sender that
			// sends no count (0) is not checked. A rejected packet puts back the last accepted
			// inputs, because the reads above have already overwritten carControl.
			if (m_HasState && msgCount != 0)
			{
				// Example: if the last accepted sync time was 12.4 and this one is 12.3, or the
				// count is 40 after 41, the packet is dropped and m_State is left as it was, so
				// FixedUpdate keeps extrapolating from the last accepted packet.
				if (m_State.timestampSrv > synctime || msgCount < m_lastMsg)
				{
					Debug.Log("skip package");
					carControl.motorInput = lastCarInput.motorInput;
					carControl.steerInput = lastCarInput.steerInput;
					carControl.gearInput = lastCarInput.gearInput;
					carControl.brakeInput = lastCarInput.brakeInput;
					carControl.handbrakeInput = lastCarInput.handbrakeInput;
					carControl.flagOut = lastCarInput.flagOut;
					carControl.honkHorn = lastCarInput.honkHorn;
					carControl.lightsOn = lastCarInput.lightsOn;
					carControl.hazardsOn = lastCarInput.hazardsOn;
					carControl.sirenOn = lastCarInput.sirenOn;
					return;
				}
			}

			m_lastMsg = msgCount;

			lastCarInput.motorInput = carControl.motorInput;
			lastCarInput.steerInput = carControl.steerInput;
			lastCarInput.gearInput = carControl.gearInput;
			lastCarInput.brakeInput = carControl.brakeInput;
			lastCarInput.handbrakeInput = carControl.handbrakeInput;
			lastCarInput.flagOut = carControl.flagOut;
			lastCarInput.honkHorn = carControl.honkHorn;
			lastCarInput.lightsOn = carControl.lightsOn;
			lastCarInput.hazardsOn = carControl.hazardsOn;
			lastCarInput.sirenOn = carControl.sirenOn;
						
			// timeProcess restarts at zero; FixedUpdate adds each fixed step to it to extrapolate
			// from this packet.
			m_State.timeProcess = 0;
			m_State.timestampCln = Time.timeSinceLevelLoad;
			m_State.timestampSrv = synctime;
			m_State.pos = pos;
			m_State.velocity = vel;
			m_State.rot = rot;
			m_State.angularVelocity = ang;

			if (m_HasPrevState)
			{
				// Half the gap between the sender's and receiver's intervals. Example: sender
				// times 10.0 then 10.1 and receive times 5.00 then 5.14 give (0.1 - 0.14) / 2 =
				// -0.02, which FixedUpdate adds to the elapsed time.
				m_State.timestampCorrection = ((m_State.timestampSrv - m_PrevState.timestampSrv) - (m_State.timestampCln - m_PrevState.timestampCln))/2;
			}
			// State is a struct, so this stores a copy that the next packet's correction is
			// measured against.
			m_PrevState = m_State;
			m_HasPrevState = true;
			m_HasState = true;
		}
	}

	/// <summary>
	/// Order matters: owner check, debug mirrors, pause pinning, then an early return for the
	/// owner, which is driven locally. Remote copies with a state are frozen after a long gap or
	/// otherwise steered toward the extrapolated target.
	/// </summary>
	void FixedUpdate()
	{	
		hasOwnerElapsed += Time.fixedDeltaTime;
		if (hasOwnerElapsed > 3)
		{
			hasOwnerElapsed = 0;
			if(PhotonNetwork.connected)
			{
				// Roughly every three seconds of fixed steps the car checks that its owner is
				// still in the room and destroys itself if not; offline the check is skipped.
				int i = System.Array.IndexOf(PhotonNetwork.playerList, owner);
				if (i == -1)
				{
					Debug.LogError("================ car " + gameObject.name + " has no owner =========== " );
					Destroy(gameObject);
					return;
				}
			}
		}

		IsPlayerDebug = IsPlayer;
		IsAIDebug =IsAI;
		IsMineDebug = IsMine;
		IsMultiplayerDebug = IsMultiplayer;

		ConeCollectedDebug = coneCollected;
		networkGroupDebug = photonView.group;

		if (freez)
		{
			transform.localPosition = freezPos;
			transform.localRotation = freezRot;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			return;
		}
		
		if (photonView.isMine)
		{	
			return;
		}
		
		if (!m_HasState)
		{
			return;
		}
		
		// With no packet for more than 2 s (for example the last at 20.0 and now 22.1) the car
		// stops where it is; the return skips steering for this step.
		if (!freezeByDelay)
		{
			freezeByDelay = Time.timeSinceLevelLoad - m_State.timestampCln > 2;
			
			if (freezeByDelay)
			{
				Debug.Log("freezeByDelay" );
				freezByDelayPos = rigidbody.position;
				freezByDelayRot = rigidbody.rotation;
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
				return;
			}
		}

		// While frozen the pose is pinned; once a packet makes the gap 2 s or less, the car snaps
		// to the received pose and velocities rather than the extrapolated ones.
		if (freezeByDelay)
		{
			transform.localPosition = freezByDelayPos;
			transform.localRotation = freezByDelayRot;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			
			freezeByDelay = Time.timeSinceLevelLoad - m_State.timestampCln > 2;

			if (!freezeByDelay)
			{
				transform.localPosition = m_State.pos;
				transform.localRotation = m_State.rot;
				rigidbody.velocity = m_State.velocity;
				rigidbody.angularVelocity = m_State.angularVelocity;
			}

			return;
		}

		// Reapplies the last accepted inputs each step so carControl on this copy holds the
		// sender's values.
		carControl.motorInput = lastCarInput.motorInput;
		carControl.steerInput = lastCarInput.steerInput;
		carControl.gearInput = lastCarInput.gearInput;
		carControl.brakeInput = lastCarInput.brakeInput;
		carControl.handbrakeInput = lastCarInput.handbrakeInput;
		carControl.flagOut = lastCarInput.flagOut;
		carControl.honkHorn = lastCarInput.honkHorn;
		carControl.lightsOn = lastCarInput.lightsOn;
		carControl.hazardsOn = lastCarInput.hazardsOn;
		carControl.sirenOn = lastCarInput.sirenOn;


		m_State.timeProcess += Time.fixedDeltaTime;
				

		// Target position: received position moved by received velocity over elapsed time plus
		// correction. Example: position (0,0,0), velocity (10,0,0), timeProcess 0.06 and
		// correction -0.02 give (0.4,0,0).
		Vector3 pos = m_State.pos + m_State.velocity * (float)(m_State.timeProcess + m_State.timestampCorrection);
		// The rigidbody's own position one step ahead, compared with the target.
		Vector3 currPos = rigidbody.position + rigidbody.velocity * Time.fixedDeltaTime;
				
		// These two look one second ahead, so their difference mainly reflects a velocity
		// mismatch.
		Vector3 currPosNext = rigidbody.position + rigidbody.velocity;
		Vector3 posNext = m_State.pos + m_State.velocity * (float)(m_State.timeProcess + m_State.timestampCorrection + 1);

		// A quarter of the near error and a tenth of the one-second error are applied as a
		// velocity change.
		Vector3 errorA = (pos - currPos) * 0.25f;
		Vector3 errorB = (posNext - currPosNext) * 0.1f;

		float distance = (pos - rigidbody.position).magnitude;
		
		// Beyond 5 units the car is moved toward the target by a factor of fixedDeltaTime*10 (0.2
		// at a 0.02 s step), takes the received velocities and skips the force path.
		if(distance>5)
		{
			transform.position = Vector3.Slerp(rigidbody.position, pos, Time.fixedDeltaTime*10);

			Quaternion rot1 = m_State.rot;
			Quaternion rot2 = Quaternion.Euler(transform.localEulerAngles);

			rigidbody.rotation = Quaternion.Slerp(rot2, rot1, Time.fixedDeltaTime*10);
			rigidbody.velocity = m_State.velocity;
			rigidbody.angularVelocity = m_State.angularVelocity;
			return;
		}
		
		rigidbody.AddForce(errorA + errorB, ForceMode.VelocityChange);
     
		
		Quaternion rot1b = m_State.rot;
		Quaternion rot2b = Quaternion.Euler(transform.localEulerAngles);
		
		

		// One fixed step of angular velocity is applied to the received and the current rotation,
		// and their difference is taken.
		Quaternion angRotEx =  Quaternion.Euler(m_State.angularVelocity * Time.fixedDeltaTime);
		Quaternion rotateAngularVelocityExtError = rot1b * angRotEx;
		
		Quaternion angRotCurr = Quaternion.Euler(rigidbody.angularVelocity * Time.fixedDeltaTime);
		Quaternion rotateAngularVelocityCurr = rot2b * angRotCurr;
				
		Quaternion errorAngularVelocity = Quaternion.Inverse(rotateAngularVelocityExtError) * rotateAngularVelocityCurr;
		
		Vector3 error = errorAngularVelocity.eulerAngles;
		
		// Wraps each angle into -180..180, so 350 becomes -10.
		if (error.x > 180) error.x -= 360;
		if (error.y > 180) error.y -= 360;
		if (error.z > 180) error.z -= 360;
		
		
		// Only the yaw difference is kept, so the 45-degree test below looks at yaw alone.
		error.z  = error.x = 0;
		Vector3 errorAngularVelocityCorrection = error* -0.1f;
		
		

		// Predicted orientations nine fixed steps ahead, for the received and the current motion.
		Quaternion errorRotationExt =  rot1b * angRotEx*angRotEx*angRotEx*
			angRotEx*
			angRotEx*
			angRotEx*
			angRotEx*
			angRotEx*
			angRotEx;

		Quaternion errorRotationCurr = rot2b * angRotCurr*angRotCurr*angRotCurr*
			angRotCurr*
			angRotCurr*
			angRotCurr*
			angRotCurr*
			angRotCurr*
			angRotCurr;
		
		Quaternion drifRot = Quaternion.Inverse(errorRotationExt) * errorRotationCurr;
		Vector3 angRot = drifRot.eulerAngles;
				
		if (angRot.x > 180) angRot.x -= 360;
		if (angRot.y > 180) angRot.y -= 360;
		if (angRot.z > 180) angRot.z -= 360;

		bool ap = false;
		// Pitch or roll drift under 25 degrees is ignored; larger drift in either sets ap and
		// forces the slerp below.
		if (Mathf.Abs(angRot.z)  < 25)
		{
			angRot.z  = 0;
		}
		else
		{
			ap = true;
		}

		if (Mathf.Abs(angRot.x) < 25)
		{
			angRot.x = 0;
		}
		else
		{
			ap = true;
		}
		
		// In the torque branch ap is false, so x and z are zero and only yaw drift is turned back.
		Vector3 errorRotationCorrection = angRot* -0.007f;
		
		// Example: a yaw difference of 50 degrees slerps the rotation toward the received one by
		// fixedDeltaTime*2 (0.04 at a 0.02 s step).
		if (error.magnitude > 45 || ap)
		{
			rigidbody.rotation = Quaternion.Slerp(rot2b, rot1b, Time.fixedDeltaTime*2);
		}
		else
		{
			rigidbody.AddTorque(errorRotationCorrection, ForceMode.VelocityChange);
		}
	}
		
	/// <summary>
	/// Removing the car keeps Get from returning destroyed cars.
	/// </summary>
	void OnDestroy()
	{	
		all.Remove(this);
	}

	void hide()
	{
	}

	void show()
	{
	}

	
	PlateData plateData = new PlateData();
	AttachPlate plate;
	
	/// <summary>
	/// Pose captured by receivePause and held by FixedUpdate while freez is true.
	/// </summary>
	bool freez = false;
	Vector3 freezPos;
	Quaternion freezRot;
	public FootballTeam lastFootballEntranceTouch = FootballTeam.None;
	public FootballTeam footballTeam = FootballTeam.None;
	
	AI4EdyVehiclePhysics ai;
	/// <summary>
	/// Cone records from ConeIsCollectedByMe and ConeIsCollectedByOther collect here.
	/// </summary>
	public DriftOnlineMatch driftOnlineMatch = new DriftOnlineMatch();

	
	/// <summary>
	/// The FreeWillyWindow child is found on first use and cached; the call expects the child to
	/// exist.
	/// </summary>
	[PunRPC]
	void openWeelyWindow()
	{
		if (weelyWindow == null)
		{
			weelyWindow = gameObject.GetComponentInChildren<FreeWillyWindow>();
		}

		weelyWindow.OpenWindow();
	}
	
	[PunRPC]
	void closeWeelyWindow()
	{
		if (weelyWindow == null)
		{
			weelyWindow = gameObject.GetComponentInChildren<FreeWillyWindow>();
		}
		
		weelyWindow.CloseWindow();
	}

	/// <summary>
	/// Same lazy caching for the SlamJam child, shared by playSlamJam and stopSlamJam.
	/// </summary>
	[PunRPC]
	void playSlamJam(string songname)
	{
		if(slamJam == null)
		{
			slamJam = gameObject.GetComponentInChildren<SlamJam>();
		}
		
		slamJam.PlaySong(songname);
	}
	[PunRPC]
	void stopSlamJam()
	{
		if(slamJam == null)
		{
			slamJam = gameObject.GetComponentInChildren<SlamJam>();
		}
		
		slamJam.StopSong();
	}

	/// <summary>
	/// Spawns a spark effect at the first contact of a qualifying hit. Ground, race and Groundouter
	/// layers count as ground unless the car is airborne with positive air time, so landings spark;
	/// ball and Ignore Collision Sparks hits never do. AllSpark, when present, gates the rate
	/// through IsReady and RegisterSpark.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if (airBorne == null)
		{
			airBorne = GetComponent<Airborne>();
		}

		int hitLayer = collision.gameObject.layer;
		bool groundHit = hitLayer == groundLayer || hitLayer == raceLayer || hitLayer == groundouterLayer;
		if (airBorne != null && airBorne.isAirborne && airBorne.currentAirTime > 0)
		{
			groundHit = false;
		}

		if (groundHit || hitLayer == ballLayer || hitLayer == noCollisionSpark)
		{
			return;
		}

		if (collision.contacts == null || collision.contacts.Length == 0)
		{
			return;
		}

		if (allSpark != null)
		{
			if (!allSpark.IsReady())
			{
				return;
			}
			allSpark.RegisterSpark();
		}

		float speed = transform.rigidbody.velocity.magnitude;
		GameObject spark = (GameObject)Instantiate(sparkModel);
		AudioSource sparkAudio = spark.GetComponent<AudioSource>();
		ParticleSystem sparkParticles = spark.GetComponent<ParticleSystem>();
		spark.name = "spark";
		spark.transform.parent = transform;
		spark.transform.position = collision.contacts[0].point;

		// Airborne sparks point along the car's down direction, others point backward.
		if (airBorne.isAirborne)
		{
			spark.transform.forward = -transform.up;
		}
		else
		{
			spark.transform.forward = -transform.forward;
		}

		// Effects scale with car speed: at 20 units/s the start speed is random in 2..25, emission
		// 500 per second and volume 0.2; the spark is destroyed after 2 s.
		sparkParticles.startSpeed = Random.Range(2f, speed + 5f);
		sparkParticles.emissionRate = speed * 25f;
		sparkParticles.maxParticles = carLOD.SparksLODCount;
		sparkAudio.volume = speed * 0.01f;
		Destroy(spark, 2f);
	}

	public string CarId = string.Empty;
	public string CarName = string.Empty;
	public int CarIconIndex = 0;
	internal Texture2D faceImage = null;

	CarLOD carLOD;
	GameObject sparkModel;
	int groundLayer;
	int ballLayer;
	int raceLayer;
	int groundouterLayer;
	int noCollisionSpark;
	public string country;

	Tiger tiger;
	float hasOwnerElapsed = 0;
	FreeWillyWindow weelyWindow;
	SlamJam slamJam;
	SmokeTrigger smokeTrigger;
	Airborne airBorne;
	AllSpark allSpark;
		
	/// <summary>
	/// Counter shared by all instances; Awake hands it out as myId when connected.
	/// </summary>
	private static int id = 0;
	private int myId;

	/// <summary>
	/// Set when no packet has arrived for over 2 s; the pose captured at that moment is held until
	/// packets resume.
	/// </summary>
	bool freezeByDelay = false;
	Vector3 freezByDelayPos;
	Quaternion freezByDelayRot;
	
	int snowmanBusted = 0;
	int hatsOff = 0;
	
	public Transform lastConeTransform;
	public int ConeCollectedDebug;
	private int coneCollected = 0;
	private int coneSpreeCount = 0;
	private double rallyTime = 0;
	public float coneValue = 0;
	public string itemCollected = "";
	private List<AudioSource> allPlayedAudio = new List<AudioSource>();
	private bool visible = true;
	
	/// <summary>
	/// Copy of the carControl values that travel in each packet.
	/// </summary>
	internal struct CarInput
	{
		internal float motorInput;
		internal float steerInput;
		internal int gearInput;
		internal float brakeInput;
		internal float handbrakeInput;
		internal bool flagOut;
		internal bool honkHorn;
		internal bool lightsOn;	
		internal bool hazardsOn;
		internal bool sirenOn;
	}
	
	/// <summary>
	/// One accepted packet with its timing data, used by FixedUpdate for extrapolation.
	/// </summary>
	internal struct State
	{
		/// <summary>
		/// Seconds of fixed steps since this packet was accepted.
		/// </summary>
		internal double timeProcess; 
		internal double timestampCln; // local receive time
		internal double timestampSrv; // sender's sync time from OnPhotonSerializeView
		internal double timestampCorrection; 
		internal Vector3 pos;
		internal Vector3 velocity;
		internal Quaternion rot;
		internal Vector3 angularVelocity;
	}
	State m_State = new State();
	State m_PrevState = new State();
	/// <summary>
	/// m_HasState stays false until the first packet, so FixedUpdate does nothing on a remote copy
	/// before then and the first packet skips the staleness check.
	/// </summary>
	bool m_HasState = false;
	bool m_HasPrevState = false;
	/// <summary>
	/// m_msgCount is this client's send counter; m_lastMsg is the count of the last accepted packet
	/// from the owner.
	/// </summary>
	int m_msgCount = 0;
	int m_lastMsg = 0;
}
