/*
 * Sets up a driving-path game scene when it starts: reads the chosen path and car from stored
 * preferences, spawns the car at that path's spawn point, and connects it to the path follower,
 * car manager, GUI relay, laser aimers and camera fly-by. Each frame, Update reads the path
 * follower's timer and inside-path flag to update the time label, or shows the start marker and
 * restart button when the car leaves the path. Scores are score.x scaled by the follower's
 * pathDuration/duration ratio and rounded, and the best one is kept per level and path. After a
 * path is completed, unlockPath and then enableNextPath move play to the next path.
 */
using UnityEngine;

public class InitializeSystem : MonoBehaviour {

	public Transform spawnPosition;

	public playerFollowPath pfPathScript;

	public CamSmoothLookAtFromPos camLookAt;
	
	public LookAtTarget[] laserLookAtTarget;

	public GameObject playerCar;
	public string current_body_model;
	
	public LookAtTheTarget smLookAt;
	public GameObject targetFSMObject;

	public UILabel highScoreLabel;
	public UILabel finalScoreLabel;
	public UILabel currentScoreLabel;
	public UILabel currentTimeLabel;
	public UILabel isInsidePathLabel;
	

	public UIImageButton continueButton;
	public UIImageButton restartButton;


	public UISprite pathSprite;

	public GameObject marker;
	public GameObject restartPoint;
	public GameObject targetBoard;

	private float finalScore;
	private float currentScore;
	private float currentTime;

	public string defaultCar = "LandCruiser";
	public string defaultPath = "Curve";
	public float highScoreLimit = 75;


	void OnEnable()
	{
	}

	// Use this for initialization
	void Start () 
	{
		// A disabled component skips all setup, so fields set here, such as playerCar, marker and
		// restartPoint, keep their inspector values.
		if(!enabled) return;

		
		GameObject carPathSciringObj = GameObject.Find("PathGame").transform.FindChild("carPathScroringObj").gameObject;
		if(carPathSciringObj != null)
		{
			pfPathScript = carPathSciringObj.GetComponent<playerFollowPath>();

			carPathSciringObj.SetActiveRecursively(true);
		}
		else
			Debug.Log("null path obj");



		string pathToLoad = PlayerPrefsWrapper.GetString("PathToLoad");
		// An empty stored name falls back to defaultPath, which is "Curve" unless changed in the
		// inspector.
		if(pathToLoad == string.Empty)
		{
			pathToLoad = defaultPath;
		}
		
		GameObject pathToLoadObject = null;
		GameObject pathTriggerObj = null;
		// Takes the first entry whose name matches; if none matches, pathTriggerObj stays null and
		// spawnPosition keeps its inspector value.
		for(int i=0; i < pfPathScript.paths.Length; i++)
		{

			if(pfPathScript.paths[i].name == pathToLoad)
			{
				pathToLoadObject = pfPathScript.paths[i];
				break;
			}

		}

		if(pathToLoadObject != null)
		{
			// Only direct children are searched: the trigger is the first child with a
			// wayPointsPath, and the spawn point is the first child named SpawnPoint.
			foreach(Transform p in pathToLoadObject.transform)
			{
				if(p.gameObject.GetComponent<wayPointsPath>() != null)
				{
					pathTriggerObj = p.gameObject;
					break;
				}
			}

			foreach(Transform p in pathToLoadObject.transform)
			{
				if(p.gameObject.name == "SpawnPoint")
				{
					spawnPosition = p;
					break;
				}
			}

		}


		// Must run after the search above, because InitCar places the car at spawnPosition.
		InitCar();
		
		pfPathScript.path = pathTriggerObj;
		pfPathScript.playerTransform = playerCar.transform;
		
		CarMain carMain = (CarMain)this.GetComponent("CarMain");
		CarControl carControl = playerCar.GetComponent<CarControl>();
		
		// Replaces slot 0 of the car manager with the newly spawned car, then disables and selects
		// it in that order.
		carMain.Cars[0] = carControl;
		carMain.DisableCar(carMain.Cars[0]);
		carMain.SelectCar(carMain.Cars[0]);

		RelayGUIInput rgui = (RelayGUIInput) this.GetComponent<RelayGUIInput>();
		rgui.callStart();

		foreach(LookAtTarget e in laserLookAtTarget)
		{
			e.target = playerCar.transform;
		}



		// For level "Level1" and path "Curve" the key is "Level1_Curve_Score", the same key
		// showFinalScore writes to; a missing key reads as 0.
		string pathKey = Application.loadedLevelName + "_" + pfPathScript.path.name + "_Score";
		float currHighScore = PlayerPrefsWrapper.GetFloat(pathKey, 0);
		highScoreLabel.text = "Highest Score: " + currHighScore;


		// Both buttons stay hidden until the car leaves the path or the next path is unlocked.
		continueButton.gameObject.SetActiveRecursively(false);
		restartButton.gameObject.SetActiveRecursively(false);

		// The marker and restart point are siblings of the trigger object, found under the loaded
		// path object.
		marker = getChildInParent(pfPathScript.path.transform.parent.gameObject, "StartMarker");
		restartPoint = getChildInParent(pfPathScript.path.transform.parent.gameObject, "SpawnPoint");
		

		pathSprite.spriteName = pfPathScript.path.name;
		pathSprite.gameObject.SetActiveRecursively(true);


		highScoreLabel.gameObject.SetActiveRecursively(true);
		isInsidePathLabel.gameObject.SetActiveRecursively(true);
		currentTimeLabel.gameObject.SetActiveRecursively(true);
		currentScoreLabel.gameObject.SetActiveRecursively(true);
		finalScoreLabel.gameObject.SetActiveRecursively(true);


		InitCameraFlyBy();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(pfPathScript == null) return;

		// A positive startPathTime marks a run in progress; duration is shown rounded to whole
		// units.
		if(pfPathScript.startPathTime > 0f)
		{
			currentTimeLabel.text = "Current time: " + Mathf.Round(pfPathScript.duration);	
		}	

		// Leaving the path during a run clears the live labels and shows the return message; the
		// marker.active check activates the marker and restart button only once, not every frame.
		if(pfPathScript.startPathTime > 0f 
		   && !pfPathScript.isInsidePath
			)
		{
			if(currentScoreLabel != null) 
				currentScoreLabel.text = string.Empty;
			
			if(currentTimeLabel != null) 
				currentTimeLabel.text = string.Empty;
			
			if(isInsidePathLabel != null) 
			{
				isInsidePathLabel.text = "GET BACK TO START";
				
				if(!marker.active)
				{
					marker.SetActiveRecursively(true);
					restartButton.gameObject.SetActiveRecursively(true);
				}
			}
		}
		else if(isInsidePathLabel != null)
		{
			// Back on the path, or with no run in progress, the message is cleared, and the marker
			// and button are hidden again if they were shown.
			isInsidePathLabel.text = string.Empty;
			if(pfPathScript.isInsidePath)
			{
				if(marker.active)
				{
					marker.SetActiveRecursively(false);
					restartButton.gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	public void StartPathMode()
	{
		// Hands control to the player: both look-at scripts stop and GUI input is enabled;
		// enableNextPath turns input off again.
		if(!enabled) return;
		
		Debug.Log("Calling StartGame from " + name);
		highScoreLabel.gameObject.SetActiveRecursively(false);

		camLookAt.enabled = false;
		smLookAt.enabled = false;


		RelayGUIInput rgui = (RelayGUIInput) this.GetComponent<RelayGUIInput>();
		rgui.enableControls = true;
	}
	
	private void InitPath()
	{}
	
	private void InitCar()
	{
		// The stored model name is loaded by name from Resources, with defaultCar used when
		// nothing is stored.
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model", defaultCar);
		Debug.Log("current_body_model: " + current_body_model);
		GameObject playerCarPrefab = (GameObject)Resources.Load(current_body_model);
		playerCar = (GameObject) Instantiate(playerCarPrefab, spawnPosition.position, spawnPosition.rotation);


		// GravityPull is added only if the prefab lacks it; DriftBehaviour is added only when the
		// stored string is exactly "true".
		if(playerCar.GetComponent<GravityPull>()==null)
		   playerCar.AddComponent<GravityPull>();
		
		string shouldDrift = PlayerPrefsWrapper.GetString("DriftBehaviour");
		if(shouldDrift == "true")
			playerCar.AddComponent<DriftBehaviour>();

		Transform neon = playerCar.transform.FindChild("Neon");
		if(neon != null && neon.light != null)
		{
			Color neonColor = new Color();
			neonColor.a = PlayerPrefsWrapper.GetFloat("NeonColor_a", 1f);
			neonColor.r = PlayerPrefsWrapper.GetFloat("NeonColor_r", 1f);
			neonColor.g = PlayerPrefsWrapper.GetFloat("NeonColor_g", 1f);
			neonColor.b = PlayerPrefsWrapper.GetFloat("NeonColor_b", 1f);
		}
	}
	
	private void InitCameraFlyBy()
	{
		PlayMakerProxy pmp = Object.FindObjectOfType<PlayMakerProxy>();
		// Without a PlayMakerProxy in the scene, no fly-by starts.
		if(pmp == null) return;
		
		pmp.storePlayerCar = playerCar;
		
		CarAnimations anim = playerCar.GetComponentInChildren<CarAnimations>();
		if(anim != null)
			pmp.AnimationObject = anim.gameObject;
	
		pmp.StartFlyBy();
	}
	
	public void showFinalScore(Vector2 score, GameObject completedPath)
	{
		currentScoreLabel.text = string.Empty;
		currentTimeLabel.text = string.Empty;
		
		Debug.Log ("path name: " + completedPath.name);
					

		// Example: pathDuration 30, duration 40 and score.x 80 give a ratio of 0.75 and a score of
		// 60.
		float finalPathRatio = pfPathScript.pathDuration/pfPathScript.duration;
		float finalScore = Mathf.Round(finalPathRatio*score.x);
		
		if(finalScoreLabel != null)
		{
			// Same off-path condition Update uses, tested before startPathTime is zeroed below.
			if(pfPathScript.startPathTime > 0f && !pfPathScript.isInsidePath)
			{
				//no point to show it if the player's car was lifted off the path
				finalScoreLabel.text = string.Empty;
			}
			else
			{
				finalScoreLabel.text = "Final Score: " + finalScore;
			}
			
			string gameLogicType = PlayerPrefsWrapper.GetString("gameLogicType", "time");
			string pathName = PlayerPrefsWrapper.GetString("PathToLoad", "Curve");			
			string pathKey = Application.loadedLevelName + "_" + gameLogicType + "_" + pathName;
			string pathKey2 = Application.loadedLevelName + "_" + completedPath.name + "_" + "Score";
			
			float prevScore = PlayerPrefsWrapper.GetFloat(pathKey2, 0);
			Debug.Log("prev score: " + prevScore);
			// Saved only when strictly higher, so a tie keeps the stored value.
			if(prevScore < finalScore)
				PlayerPrefsWrapper.SetFloat(pathKey2, finalScore);
		}
		// Zeroed after the off-path test above, which reads it.
		pfPathScript.startPathTime = 0f;
		
		// The rounded score, not the raw score.x, decides where the camera looks.
		setCamToPath(finalScore);
	}
	
	public void showCurrentScore(Vector2 score)
	{
		float finalPathRatio = pfPathScript.pathDuration/pfPathScript.duration;
		float finalScore = Mathf.Round(finalPathRatio*score.x);
		
		if(currentScoreLabel != null) 
			currentScoreLabel.text = "Current Score: " + finalScore;
	}

	
	public void unlockPath(GameObject nextPath)
	{
		// For level "Level1" and path "Hill" the key is "Level1_Hill_Status".
		string pathKey = Application.loadedLevelName + "_" + nextPath.name + "_Status";
		Debug.Log("pathtoUnlock: " + pathKey);
		PlayerProgress.UnlockLevel(pathKey);


		continueButton.gameObject.SetActiveRecursively(true);

		// Points marker and restartPoint at the next path's children, so a later resetCarToMarker
		// uses the new spawn point.
		marker = getChildInParent(nextPath.transform.parent.gameObject, "StartMarker");
		restartPoint = getChildInParent(nextPath.transform.parent.gameObject, "SpawnPoint");
		

		if(marker != null)
			marker.SetActiveRecursively(true);
	}
	
	public void enableNextPath()
	{
		RelayGUIInput rgui = (RelayGUIInput) this.GetComponent<RelayGUIInput>();
		rgui.enableControls = false;
		
		// The path must switch before its name is read below for the sprite and the high-score
		// key.
		pfPathScript.switchToNextPath();
			
		continueButton.gameObject.SetActiveRecursively(false);
		pfPathScript.startPathTime = 0f;
		

		pathSprite.spriteName = pfPathScript.path.name;
		pathSprite.gameObject.SetActiveRecursively(true);
		
		
		string pathKey = Application.loadedLevelName + "_" + pfPathScript.path.name + "_Score";
		float currHighScore = PlayerPrefsWrapper.GetFloat(pathKey, 0);
		highScoreLabel.text = "Highest Score: " + currHighScore;
		highScoreLabel.gameObject.SetActiveRecursively(true);
		
		currentScoreLabel.text = string.Empty;
		currentTimeLabel.text = string.Empty;
		finalScoreLabel.text = string.Empty;
		

		// Moves the car to the restartPoint that unlockPath set.
		resetCarToMarker();
		

		PlayMakerProxy pmp = Object.FindObjectOfType<PlayMakerProxy>();
		// With no proxy, the UI is already reset but the camera targets are left unchanged.
		if(pmp == null) return;

		
		pmp.storePlayerCar = playerCar;

		camLookAt.enabled = false;

		smLookAt.target = pfPathScript.path.transform.parent;
		smLookAt.enabled = true;
		
		pmp.StartFlyBy();
		
	}

	public void setCamToPlayer(GameObject playerCar)
	{
		if(!enabled) return;

		
		smLookAt.target = playerCar.transform;
	}

	public void setCamToPath(float scoreX)
	{
		camLookAt.pos = pfPathScript.playerTransform;
		
		// The comparison is strict: with the default limit of 75, a score of 80 aims at the board
		// and 75 aims at the path's parent.
		if(scoreX > highScoreLimit)
		{
			camLookAt.SetTarget(targetBoard.transform);
		}
		else
		{
			camLookAt.SetTarget(pfPathScript.path.transform.parent.transform);
		}
		
		// DontRequireReceiver means nothing fails if no SwitchToPathLook handler exists.
		GameObject.Find("Main Camera")
			.SendMessage("SwitchToPathLook", SendMessageOptions.DontRequireReceiver);
	}
	
	public void resetCarToMarker()
	{
		// Passes the restart point's transform to a resetCar handler on the object named MAIN.
		GameObject.Find("MAIN").SendMessage("resetCar", restartPoint.transform, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Searches only direct children and returns the first match, or null if there is none.
	/// </summary>
	private GameObject getChildInParent(GameObject parent, string childName)
	{
		GameObject child = null;
		foreach(Transform p in parent.transform)
		{
			if(p.gameObject.name == childName)
			{
				child = p.gameObject;
				break;
			}
		}
		
		return child;
	}
	
	private GameObject setMarker(GameObject pathObject, bool flag)
	{
		// This local variable hides the marker field, so the field is not changed; the found
		// StartMarker is set active or inactive according to flag and then returned.
		GameObject marker = null;
		foreach(Transform p in pathObject.transform)
		{
			if(p.gameObject.name == "StartMarker")
			{
				marker = p.gameObject;
				break;
			}
		}

		if(marker != null)
			marker.SetActiveRecursively(flag);
		
		return marker;
	}
}
