/*
 * Runs a free camera mode over a racing scene. Open pauses play when offline, adds a rigidbody and
 * sphere collider to the camera rig, and picks a guide transform (SelfieStickObject) for the
 * camera to chase. On-screen buttons, keyboard and mouse, and finger gestures write into
 * moveVector, rotateVector and the zoom counters. Update reads gestures and keys and fades gesture
 * input; FixedUpdate, which Update also calls while time is frozen, moves the guide through
 * updateMovement and moveWithCollision and pulls the camera after it. The follow, look-at and link
 * toggles decide whether the guide rides on the target car, faces it, and whether the camera
 * copies it directly. Close undoes Open's setup and resumes play.
 */
using UnityEngine;
using System.Collections.Generic;
#pragma warning disable
public class Director : MonoBehaviour
{
	/// <summary>
	/// Set by Open and cleared by Close; OnDestroy reads it so Close runs only when the mode is
	/// open.
	/// </summary>
	public static bool IsVisible;
	private static Director _instance;

	/// <summary>
	/// Looks up the scene instance on first use and caches it; if none exists it returns null and
	/// searches again on the next call.
	/// </summary>
	public static Director instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<Director>();
			}
			return _instance;
		}
	}

	public float movementSpeed = 10f;
	/// <summary>
	/// Scales the yaw and pitch applied by RotateAround when look-at is off.
	/// </summary>
	public float rotationSpeed = 10f;
    /// <summary>
    /// Multiplies the change in two-finger spread to give the zoom axis, moveVector.z.
    /// </summary>
    public float pinchSpeed = 1f;
	public GameObject targetButton;
	public GameObject gestureButton;
	public GameObject lookatButton;
	public GameObject followButton;
	public GameObject linkButton;
	
	public GameObject stepButton;
	public GameObject playpauseButton;
	public GameObject pauseButton;
	
	public GameObject effectsPanel;
	/// <summary>
	/// Indexed by FocusClicked, BlurClicked and DOFClicked as 0, 1 and 2; each entry needs "icon"
	/// and "icon_d" children.
	/// </summary>
	public GameObject[] defaultEffects;
	public GameObject DOFsliderObject;
    public UISlider DOFslider;
	
	public GameObject moveLeftButton;
	public GameObject moveRightButton;
	public GameObject moveUpButton;
	public GameObject moveDownButton;
	
	public GameObject rotateLeftButton;
	public GameObject rotateRightButton;
	public GameObject rotateUpButton;
	public GameObject rotateDownButton;
	
	public GameObject zoomInButton;
	public GameObject zoomOutButton;

	public Transform targetCam;
	public Transform targetHelmet;
	public UILabel targetName;
    public bool controlPosition = true;
    public bool controlRotation = false;
    /// <summary>
    /// Physics material given to the sphere collider that Open adds to the camera rig.
    /// </summary>
    public PhysicMaterial mater;
	private Rigidbody rig;
	private SphereCollider sp;
	
	public UITextureDynamic toggleGestureIcon;
	public GameObject pinchTip;
	public GameObject rotateTip;
	public GameObject panTip;
	/// <summary>
	/// Cached copies of the "PinchTip", "RotateTip" and "PanTip" prefs; 1 means that tip was
	/// already dismissed and stays hidden.
	/// </summary>
	private int pinchDone;
	private int rotateDone;
	private int panDone;
	
	public GameObject mobileTips;
	public GameObject pcTips;
	
	/// <summary>
	/// Starts true, so the mode starts in play state; Open calls PauseClicked to switch it to
	/// paused.
	/// </summary>
	private bool _shouldPlay = true;
	/// <summary>
	/// Net keyboard zoom, _zoomIn minus _zoomOut, which updateMovement adds to moveVector.z on each
	/// call.
	/// </summary>
	private float keyboardZoom;
	private bool snapShotMode;

	
	private bool autoRotateCamera;
	private Vector3 autoRotateCameraPos;
	/// <summary>
	/// Orbit radius for auto-rotate, measured from the car to the camera when orbiting starts.
	/// </summary>
	private float autoRotateDistance = 1.0f;
	
	private float followHeight;
	
	/// <summary>
	/// Real seconds left in a single-step advance; negative means no step is running.
	/// </summary>
	private float pauseFor = -1;
	/// <summary>
	/// Slow-motion factor chosen by ToggleTimeX and applied to time when play resumes.
	/// </summary>
	private float timeXScale = Settings.DirectorTimeScale;
	
	private bool _shouldFollow;
	private bool _shouldLookAt;
		
	/// <summary>
	/// Leaving snapshot mode redraws the look-at icon, because the shouldLookAt setter skips icon
	/// updates while snapshot mode is on.
	/// </summary>
	public bool SnapShotMode
	{
		get { return snapShotMode; }
		set
		{
			snapShotMode = value;
			if(snapShotMode)
			{
			}
			else
			{
				
				if(_shouldLookAt)
				{
					utiles.enableChildrenByName(lookatButton.transform, true, "icon_d");
					utiles.enableChildrenByName(lookatButton.transform, false, "icon");
				}
				else
				{
					utiles.enableChildrenByName(lookatButton.transform, false, "icon_d");
					utiles.enableChildrenByName(lookatButton.transform, true, "icon");
				}

			}
			
		}
	}
	
	/// <summary>
	/// Turning it on needs Target and targetCam set; it stores the starting camera position and
	/// distance that updateMovement keeps on a sphere around the car.
	/// </summary>
	public bool AutoRotateCamera
	{
		get {return autoRotateCamera;}
		set
		{
			autoRotateCamera = value;
			// A nonzero x drives the orbit each physics step; turning auto-rotate off sets x back
			// to 0 so the orbit stops.
			rotateVector.x = autoRotateCamera?0.1f:0f;
			if(autoRotateCamera)
			{
				shouldLookAt = true;
				autoRotateCameraPos = targetCam.transform.position;
				autoRotateDistance = (Target.transform.position - targetCam.transform.position).magnitude;
			}
		}
	}

	void OnDestroy()
	{
		
		if(IsVisible) Close();
		// Resets the shared time scale so nothing left in the scene stays slowed or frozen after
		// this object is gone.
		Settings.DirectorTimeScale = 1f;
		snapShotMode = false;
		UnregisterInput();
	}
	/// <summary>
	/// When on, the guide is parented to the target car, so it moves with the car and the camera
	/// follows; when off, it is unparented and stays put.
	/// </summary>
	public bool shouldFollow
	{
		get
		{
			return _shouldFollow;
		}
		set
		{
			_shouldFollow = value;
			if(_shouldFollow)
			{
				var pos = SelfieStickObject.position;
				SelfieStickObject.parent = Target.transform;
				SelfieStickObject.position = pos;
				// Height of the guide above the car at the moment follow turns on.
				followHeight = SelfieStickObject.position.y - Target.transform.position.y;
				utiles.enableChildrenByName(followButton.transform, true, "icon_d");
				utiles.enableChildrenByName(followButton.transform, false, "icon");
			}
			else
			{
				SelfieStickObject.parent = null;
				utiles.enableChildrenByName(followButton.transform, false, "icon_d");
				utiles.enableChildrenByName(followButton.transform, true, "icon");
			}
		}
	}
	
	public bool shouldLookAt
	{
		get
		{
			return _shouldLookAt;
		}
		set
		{
			// Icons are updated only outside snapshot mode; the SnapShotMode setter catches up
			// when that mode ends.
			_shouldLookAt = value;
			if(_shouldLookAt)
			{
				if (snapShotMode == true)
				{}
				else
				{
				utiles.enableChildrenByName(lookatButton.transform, true, "icon_d");
				utiles.enableChildrenByName(lookatButton.transform, false, "icon");
				}
			}
			else
			{
				if (snapShotMode == true)
				{}
				else
				{
				utiles.enableChildrenByName(lookatButton.transform, false, "icon_d");
				utiles.enableChildrenByName(lookatButton.transform, true, "icon");
				}
			}
		}
	}
	
	/// <summary>
	/// Setting true hides the mode's controls for normal play; setting false shows them for editing
	/// the shot.
	/// </summary>
	public bool shouldPlay
	{
		get
		{
			return _shouldPlay;
		}
		set
		{
			_shouldPlay = value;
			if(_shouldPlay)
			{
				utiles.findChildByName<UISlicedSprite>(playpauseButton, "icon", true).spriteName = "pause_icon";
				HideAllControls();
			}
			else
			{
				utiles.findChildByName<UISlicedSprite>(playpauseButton, "icon", true).spriteName = "play_icon";
				ShowAllControls();
			}
		}
	}
	
	float lastRealtime;
	
	/// <summary>
	/// Uses unscaled real time so the camera keeps moving while Time.timeScale is 0. Each call
	/// resets the baseline, so a second caller would shorten the next interval.
	/// </summary>
	float getRealDeltaTime()
	{
		var new_ = Time.realtimeSinceStartup - lastRealtime;
		lastRealtime = Time.realtimeSinceStartup;
		return new_;
	}
	
	/// <summary>
	/// Layer mask of wall and ground; every camera raycast uses it.
	/// </summary>
	int mask;
	
	public DepthOfFieldScatter dof;
	public UILabel dofValueLabel;

    bool focusToggled = false;
    bool blurToggled = false;
    bool DOFToggled = false;
    float Dofvalue = 0f;
	public GameObject timeXGui;
	
	public int scrollSpeed = 1;
	public float panSpeed = 1f;
	float zoomFadeTime = 0.2f;
	
	private float lookAtDistance = 1f;
	private float colliderRadius = 1.0f;
	
	/// <summary>
	/// Static, so the link state carries over to later instances and openings.
	/// </summary>
	internal static bool _link;
	#region  Camera variables
	
	Vector3 camRight;
	Vector3 camUp;
	int _moveLeft;
	int _moveRight;
	int _moveUp;
	int _moveDown;
	
	int _rotateUp;
	int _rotateDown;
	
	float _zoomIn;
	float _zoomOut;
	
	int _rotateRight;
	int _rotateLeft;
	#endregion
	
	Vector3 moveVector = Vector3.zero;
	Vector2 rotateVector = Vector2.zero;
	bool useKeyboard;
	float zoomTime;

    Vector3 currentLookAt;
	Vector3 oldPos;
	Quaternion olrRot;
	bool mouseMovement = true;
	/// <summary>
	/// Throws if no object named "MainCamera" exists, because GetComponent is called on the result.
	/// </summary>
	void Awake()
	{
        GameObject mainGO = GameObject.Find("MainCamera");
        dof = mainGO.GetComponent<DepthOfFieldScatter>();

        // Each layer index becomes one bit, for example layers 8 and 9 give 0x300. If a name is
        // missing, NameToLayer returns -1 and the shift sets the top bit.
        mask = 1 << LayerMask.NameToLayer("wall") | 1 << LayerMask.NameToLayer("ground");
        // Starts the real-time clock so the first getRealDeltaTime call doesn't return the whole
        // time since startup.
        lastRealtime = Time.realtimeSinceStartup;
		RegisterInput();
		useKeyboard = false;
        
	}
	
	#region stepDirector functions
    /// <summary>
    /// Runs time at scale 1 for 0.01 real seconds. FixedUpdate then counts pauseFor down and
    /// freezes time again when offline. The icon is set directly, not through the shouldPlay
    /// setter, so the controls stay visible.
    /// </summary>
    void PlayStep()
    {
        Debug.Log("PlayStep Clicked");
        Time.timeScale = 1f;
        Settings.DirectorTimeScale = 1f;
        pauseFor = 0.01f;
        if(shouldPlay)
        {
            utiles.findChildByName<UISlicedSprite>(playpauseButton, "icon", true).spriteName = "pause_icon";
        }
        else
        {
            utiles.findChildByName<UISlicedSprite>(playpauseButton, "icon", true).spriteName = "play_icon";
        }
    }

    void FocusClicked()
    {
        // Each click flips the filter and swaps the on/off icons of defaultEffects[0] to match.
        focusToggled = !focusToggled;

        EffectsManager.instance.ToggleFilter(3, focusToggled);
		utiles.findChildByName(defaultEffects[0], "icon_d", false).SetActive(focusToggled);
		utiles.findChildByName(defaultEffects[0], "icon", false).SetActive(!focusToggled);
    }
    void BlurClicked()
    {
        blurToggled = !blurToggled;

        EffectsManager.instance.ToggleFilter(8, blurToggled);
		utiles.findChildByName(defaultEffects[1], "icon_d", false).SetActive(blurToggled);
		utiles.findChildByName(defaultEffects[1], "icon", false).SetActive(!blurToggled);
    }
    /// <summary>
    /// Besides the filter, shows or hides the focal-length slider along with the toggle.
    /// </summary>
    void DOFClicked()
    {
        DOFToggled = !DOFToggled;

        EffectsManager.instance.ToggleFilter(9, DOFToggled);
		utiles.findChildByName(defaultEffects[2], "icon_d", false).SetActive(DOFToggled);
		utiles.findChildByName(defaultEffects[2], "icon", false).SetActive(!DOFToggled);
        
		DOFsliderObject.gameObject.SetActive(DOFToggled);
    }
	
    /// <summary>
    /// Maps the slider value onto a focal length of 0 to 30; 0.2 gives 6, shown as "06" because of
    /// the two-digit format.
    /// </summary>
    void DOFChange(float val)
    {
        Dofvalue = val * 30f;
        dofValueLabel.text = Dofvalue.ToString("00");
        utiles.SetComponentFValue(dof, "focalLength", Dofvalue);
    }
    /// <summary>
    /// mouseMovement stays false while the slider is held and is set back on release.
    /// </summary>
    void OnDOFSliderPressed()
    {
        mouseMovement = false;	
    }
    void OnDOFSliderReleased()
    {
        mouseMovement = true;
    }
    /// <summary>
    /// Cycles 1, 0.5, 0.25, 0.125 and back to 1. Exact float comparison works because each step is
    /// a power of two. A value outside the cycle matches no branch and nothing changes. The live
    /// time scale changes only when it is above 0, so a pause isn't undone; the stored value is
    /// applied when play resumes.
    /// </summary>
    public void ToggleTimeX()
    {
        if (timeXScale == 1f)
        {
			if(Settings.DirectorTimeScale>0)
				Settings.DirectorTimeScale = 0.5f;
            timeXScale = 0.5f;
			utiles.findChildByName<UILabelDynamic>(timeXGui, "label", false).TextKey = "0.5x";
        }
        else if (timeXScale == 0.5f)
        {
			if(Settings.DirectorTimeScale>0)
				Settings.DirectorTimeScale = 0.25f;
            timeXScale = 0.25f;
			utiles.findChildByName<UILabelDynamic>(timeXGui, "label", false).TextKey = "0.25x";
        }
        else if (timeXScale == 0.25f)
        {
			if(Settings.DirectorTimeScale>0)
				Settings.DirectorTimeScale = 0.125f;
            timeXScale = 0.125f;
			utiles.findChildByName<UILabelDynamic>(timeXGui, "label", false).TextKey = "0.125x";
        }
        else if (timeXScale == 0.125f)
        {
			if(Settings.DirectorTimeScale>0)
            	Settings.DirectorTimeScale = 1f;
            timeXScale = 1f;
			utiles.findChildByName<UILabelDynamic>(timeXGui, "label", false).TextKey =  "1x";
        }
    }
    #endregion
	#region pauseDirector functions
	/// <summary>
	/// From paused: resumes at the chosen slow-motion scale, restores the GUI objects, releases the
	/// game's own pause by sending click and press messages to the object named "Pause Button", and
	/// hides the link button. In both cases it ends in the play state, which hides the controls.
	/// </summary>
	public void TogglePlayPause()
    {
        if(!shouldPlay)
        {
            //play then director mode
            playpauseButton.SetActive(false);

            Settings.DirectorTimeScale = timeXScale;
            Time.timeScale = Settings.DirectorTimeScale;


			//enable gui objects
			GUIManager.instance.restoreObjects[0].SetActive(true);
			GUIManager.instance.restoreObjects[1].SetActive(true);

			var carMain = SetGameMode.instance.GetComponent<CarMain>();
			//if game is paused  press
			if(carMain.gamePaused)
			{
				GameObject btn = GameObject.Find("Pause Button");
				btn.SendMessage("OnClick");
				btn.SendMessage("OnPress", true);
			}

			linkButton.SetActive(false);
        }
        
        shouldPlay = true;
	}
    /// <summary>
    /// Freezes time only when not networked, since a networked game keeps running; then hides the
    /// restore objects and shows the controls.
    /// </summary>
    public void PauseClicked()
    {
        playpauseButton.SetActive(true);
        //pause then enter director mode
        if (!PhotonNetwork.connected)
        {
            Settings.DirectorTimeScale = 0f;
            Time.timeScale = 0f;
        }

		GUIManager.instance.restoreObjects[0].SetActive(false);
		GUIManager.instance.restoreObjects[1].SetActive(false);
        shouldPlay = false;
    }
	void ToggleFollow()
	{
		shouldFollow = !shouldFollow;
		// Saved so the next Open restores the same choice.
		PlayerPrefsWrapper.SetInt("DirectorShouldFollow", shouldFollow?1:0);
	}
	void ToggleLookAt()
	{
		shouldLookAt = !shouldLookAt;
		PlayerPrefsWrapper.SetInt("DirectorShouldLookAt", shouldLookAt?1:0);
		if(shouldLookAt)
		{
			refreshTargetName();
		}
	}

	/// <summary>
	/// Turning link on also turns follow on, so the guide rides on the car and Update copies its
	/// pose to the camera every frame.
	/// </summary>
	public bool link
	{
		get { return _link; }
		set
		{
			_link = value;
			utiles.enableChildrenByName(linkButton.transform, link, "icon_d");
			utiles.enableChildrenByName(linkButton.transform, !link, "icon");
			if (link && (!shouldFollow))
			{
				ToggleFollow();
			}
		}
	}

	/// <summary>
	/// Flips link through the property, so the icon and follow rules in its setter run.
	/// </summary>
	void ToggleLink() { link = !link; }
	
	#endregion
	/// <summary>
	/// Hides the ten on-screen move, rotate and zoom buttons; gesture mode uses this because
	/// fingers replace them.
	/// </summary>
	void HideCamControls()
	{
		moveUpButton       .SetActive(false);
		moveDownButton     .SetActive(false);
		moveLeftButton     .SetActive(false);
		moveRightButton    .SetActive(false);
		rotateUpButton     .SetActive(false);
		rotateDownButton   .SetActive(false);
		rotateLeftButton   .SetActive(false);
		rotateRightButton  .SetActive(false);
		zoomInButton       .SetActive(false);
		zoomOutButton      .SetActive(false);
	}
	
	void ShowCamControls()
	{
		moveUpButton       .SetActive(true);
		moveDownButton     .SetActive(true);
		moveLeftButton     .SetActive(true);
		moveRightButton    .SetActive(true);
		rotateUpButton     .SetActive(true);
		rotateDownButton   .SetActive(true);
		rotateLeftButton   .SetActive(true);
		rotateRightButton  .SetActive(true);
		zoomInButton       .SetActive(true);
		zoomOutButton      .SetActive(true);
	}
	
	void HideAllControls()
	{
		targetButton		.SetActive(false);
		gestureButton		.SetActive(false);
		
		HideCamControls();
		
		timeXGui      		.SetActive(false);
		stepButton      	.SetActive(false);
		lookatButton      	.SetActive(false);
		followButton      	.SetActive(false);
		effectsPanel      	.SetActive(false);
		DOFslider     		.gameObject.SetActive(false);
		foreach(var eff in defaultEffects)
		{
			eff.SetActive(false);
		}
		
		rotateTip.SetActive(false);
		pinchTip.SetActive(false);
		panTip.SetActive(false);
	}
	
	/// <summary>
	/// The step and slow-motion controls appear only offline. The camera buttons appear only when
	/// gestures are off, and the focal slider only when depth of field is on.
	/// </summary>
	void ShowAllControls()
	{
		targetButton		.SetActive(true);
		gestureButton		.SetActive(true);
		
		if(!PhotonNetwork.connected)
		{
			stepButton.SetActive(true);
			timeXGui  .SetActive(true);
		}
		else
		{
			stepButton.SetActive(false);
			timeXGui  .SetActive(false);
		}
		
		lookatButton   	.SetActive(true);
		followButton   	.SetActive(true);
		effectsPanel   	.SetActive(true);
		foreach(var eff in defaultEffects)
		{
			eff.SetActive(true);
		}
		
		if(gestureEnable)
		{
			HideCamControls();
		}
		else
		{
			ShowCamControls();
		}

		DOFslider      	.gameObject.SetActive(DOFToggled);
	
		refreshTips();
	}
	
	/// <summary>
	/// The car being filmed; ChangeTarget and updateMovement can replace it.
	/// </summary>
	NetworkRigidbody Target;
	
	bool gestureEnable = true;
	
	/// <summary>
	/// The camera aims at this transform's pose: input moves the guide, and the camera is pulled
	/// toward it.
	/// </summary>
	Transform SelfieStickObject;
	/// <summary>
	/// Order matters here. Target and the camera rig are found first, the guide is reused or
	/// created, physics parts are added, saved toggles are applied, and the paused state is entered
	/// before the camera is pulled clear of walls.
	/// </summary>
	public void Open()
	{

		IsVisible = true;
		lastRealtime = Time.realtimeSinceStartup;
		if(RelayGUIInput.instance.CarObject!=null)
		{
			Target = RelayGUIInput.instance.CarObject.GetComponent<NetworkRigidbody>();
		}
		if(targetHelmet == null)
			targetHelmet = utiles.findChildByName<Transform>(Target.transform, "HelmetLookat", false);
		
		// The rig that moves is the grandparent of the main camera, not the camera itself.
		targetCam = RelayGUIInput.instance.mainCamera.transform.parent.parent;
		
		// Asks the rig's own camera scripts to stop driving it; Close sends "EnableLastCamera" to
		// hand control back.
		targetCam.gameObject.SendMessage("DisableCamera", SendMessageOptions.DontRequireReceiver);
		// Reuses a guide left under Target by an earlier Close; otherwise creates one at the
		// camera's current pose.
		SelfieStickObject = utiles.findChildByName<Transform>(Target, "SelfieStickObject");
		if(SelfieStickObject == null)
		{
			SelfieStickObject = new GameObject("SelfieStickObject").transform;
			SelfieStickObject.position = targetCam.position;
			SelfieStickObject.rotation = targetCam.rotation;
		}
		
		// rigidbody to move camera adding force
		if (targetCam.rigidbody != null) 
		{
			Debug.LogError("targetCam already has rigidbody");
			// Returns before the toggles, pause and tips below are set up.
			return;
		}

		// No gravity, with drag 10 so the chase forces settle rather than overshoot; continuous
		// detection keeps fast moves from passing through walls.
		rig = targetCam.gameObject.AddComponent<Rigidbody>();
		rig.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		rig.useGravity = false;
		rig.mass = 1;
		rig.drag = 10;
		rig.angularDrag = 10;
		rig.interpolation = RigidbodyInterpolation.Interpolate;

		sp = targetCam.gameObject.AddComponent<SphereCollider>();
		sp.radius = 1;
		sp.material = mater;

		
		shouldLookAt = PlayerPrefsWrapper.GetInt("DirectorShouldLookAt", 0) == 1;
		
		shouldFollow = PlayerPrefsWrapper.GetInt("DirectorShouldFollow", 0) == 1;
		// If not following, the guide starts at the camera's pose so the camera doesn't jump when
		// the mode opens.
		if(!shouldFollow)
		{
			SelfieStickObject.position = targetCam.position;
			SelfieStickObject.rotation = targetCam.rotation;	
		}
		
		
		if(PhotonNetwork.connected)
		{
			stepButton.SetActive(false);
			timeXGui.SetActive(false);
		}

		
		if(InteriorSwitch.instance != null)
		{
			InteriorSwitch.instance.EnableHighRes();
			
		}
		if(EffectsManager.instance != null)
		{
			EffectsManager.instance.ResetAll();
		}
		PauseClicked();
		
		RaycastHit hit;
		Vector3 carPos = Target.transform.position;

		Vector3 rayDist = targetCam.position - carPos;
		// If a wall or the ground lies between the car and the camera, the camera is set one
		// collider radius in front of it. For example, a hit 3 units from the car leaves the
		// camera 2 units from the car.
		if (Physics.Raycast(carPos, rayDist, out hit, rayDist.magnitude, mask))
		{
			
			targetCam.position = hit.point - rayDist.normalized * colliderRadius;
		}
		
		
		
		utiles.enableChildrenByName(linkButton.transform, link, "icon_d");
		utiles.enableChildrenByName(linkButton.transform, !link, "icon");
		linkButton.SetActive(false);
		
		// Hides an active change-target button and records it so Close turns it back on.
		if(GUIManager.instance != null && GUIManager.instance.ChangeTargetButton != null && GUIManager.instance.ChangeTargetButton.gameObject.activeInHierarchy)
		{
			GUIManager.instance.ChangeTargetButton.gameObject.SetActive(false);
			toEnableOnClose.Add(GUIManager.instance.ChangeTargetButton.gameObject);
		}

		gestureEnable = true;
		HideCamControls();
		pcTips.SetActive(false);
		mobileTips.SetActive(true);
		
		// The tip fields are replaced by children of mobileTips, which are the tips refreshTips
		// shows.
		panTip = utiles.findChildByName(mobileTips, "swipe", false);
		rotateTip = utiles.findChildByName(mobileTips, "rotate", false);
		pinchTip = utiles.findChildByName(mobileTips, "zoom", false);
		
		refreshTips();
	}
	
	/// <summary>
	/// Objects hidden by Open that Close turns back on; Close clears the list after doing so.
	/// </summary>
	List<GameObject> toEnableOnClose = new List<GameObject>();
    public void Close()
    {
        IsVisible = false;
        EveryplayManager.StopRecord();
        if (EffectsManager.instance != null)
        {
            EffectsManager.instance.ResetAll();
        }
        // Removes the rigidbody and collider that Open added, so the next Open can add them again.
        DestroyObject(rig);
        DestroyObject(sp);
		
        targetCam.gameObject.SendMessage("EnableLastCamera", SendMessageOptions.DontRequireReceiver);

        if (InteriorSwitch.instance != null)
        {
            InteriorSwitch.instance.DisableHighRes();
        }

        // Resumes play if the mode is closed while paused.
        if (!shouldPlay)
        {
            TogglePlayPause();
        }
		
		// Leaves the guide under the target car, where the next Open finds it by name.
		SelfieStickObject.parent = Target.transform;
		
		
		for(int i = 0; i<toEnableOnClose.Count;i++)
		{
			toEnableOnClose[i].SetActive(true);
		}
		toEnableOnClose.Clear();
    }
	
	#region director movements

	/// <summary>
	/// Button handler: a press sets the axis, a release zeroes it even if the opposite button is
	/// still held. The counter goes up on press and down on release.
	/// </summary>
	void rotateLeft(bool flag)
	{
		if (flag)
			rotateVector.x = -1;
		else
			rotateVector.x = 0;
		
		_rotateLeft += flag ? 1 : -1;
		
	}

	void rotateRight(bool flag)
	{
		if (flag)
			rotateVector.x = 1;
		else
			rotateVector.x = 0;
		
		_rotateRight += flag ? 1 : -1;
		
	}

	void rotateUp(bool flag)
	{
		if (flag)
			rotateVector.y = 1;
		else
			rotateVector.y = 0;
		
		_rotateUp += flag ? 1 : -1;
		
	}

	void rotateDown(bool flag)
	{
		
		if (flag)
			rotateVector.y = -1;
		else
			rotateVector.y = 0;
		
		_rotateDown += flag ? 1 : -1;
		
	}

	/// <summary>
	/// Also caches the camera's right axis; Update refreshes it every frame anyway.
	/// </summary>
	void moveLeft(bool flag)
	{
		if (flag)
			moveVector.x = -1;
		else
			moveVector.x = 0;
		camRight = targetCam.right;
		
		_moveLeft += flag ? 1 : -1;
	}

	void moveRight(bool flag)
	{
		if (flag)
			moveVector.x = 1;
		else
			moveVector.x = 0;
		camRight = targetCam.right;
		
		_moveRight += flag ? 1 : -1;
	}

	void moveUp(bool flag)
	{
		if (flag)
			moveVector.y = 1;
		else
			moveVector.y = 0;
		
		camUp = targetCam.up;
		_moveUp += flag ? 1 : -1;
	}

	void moveDown(bool flag)
	{
		
		if (flag)
			moveVector.y = -1;
		else
			moveVector.y = 0;
		
		camUp = targetCam.up;
		_moveDown += flag ? 1 : -1;
	}

	/// <summary>
	/// Button zoom has zoomTime at 0, so FixedUpdate's timer leaves the counter set until release.
	/// </summary>
	void zoomIn(bool flag)
	{
		if (flag)
			moveVector.z = 1;
		else
			moveVector.z = 0;
		_zoomIn += flag ? 1 : -1;
	}

	void zoomOut(bool flag)
	{
		
		if (flag)
			moveVector.z = -1;
		else
			moveVector.z = 0;
		_zoomOut += flag ? 1 : -1;
	}

	#endregion
	
	public float getSpeed() { return movementSpeed; }
	
	Vector2 twoFingerDrag;
	/// <summary>
	/// Gestures are read before the frozen-time physics step so the step uses this frame's input.
	/// </summary>
	void Update()
	{
		
		updateFingersInput();

		camRight = targetCam.right;
		camUp = targetCam.up;
		
		
		
		// update if speed = 0 as fixedUpdate don't get executed
		if (Time.timeScale == 0)
		{
			FixedUpdate();
		}
		
		// With link on, the camera copies the guide exactly, with no physics lag.
		if(link)
		{
			targetCam.position = SelfieStickObject.position;
			targetCam.rotation = SelfieStickObject.rotation;
		}
		
		#region useKeyboard
		
		// Keyboard control works only with useKeyboard on (Awake sets it off), while paused, and
		// while not orbiting.
		if (useKeyboard && !shouldPlay && !autoRotateCamera)
		{
			if (Input.GetKeyDown(KeyCode.A))
			{
				_moveLeft = 1;
			}
			if (Input.GetKeyUp(KeyCode.A))
			{
				_moveLeft = 0;
			}
			
			if (Input.GetKeyDown(KeyCode.D))
			{
				_moveRight = 1;
			}
			if (Input.GetKeyUp(KeyCode.D))
			{
				_moveRight = 0;
			}
			// Holding A and D together gives 1 - 1 = 0, so the camera doesn't drift.
			moveVector.x = _moveRight - _moveLeft;
			
			if (Input.GetKeyDown(KeyCode.W))
			{
				_moveUp = 1;
			}
			if (Input.GetKeyUp(KeyCode.W))
			{
				_moveUp = 0;
			}
			
			if (Input.GetKeyDown(KeyCode.S))
			{
				_moveDown = 1;
			}
			if (Input.GetKeyUp(KeyCode.S))
			{
				_moveDown = 0;
			}
			
			moveVector.y = _moveUp - _moveDown;
			
         

			// One scroll notch sets zoom to scrollSpeed for zoomFadeTime real seconds, after which
			// FixedUpdate zeroes it. Arrow keys set zoomTime to 0, so they zoom until the key is
			// released.
			if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
				_zoomIn = scrollSpeed;
				zoomTime = zoomFadeTime;
				checkPinchIsDone();
            }
			if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				_zoomIn = 1;
				zoomTime = 0;
			}
			if (Input.GetKeyUp(KeyCode.UpArrow))
			{
				_zoomIn = 0;
			}
			
			if (Input.GetAxis("Mouse ScrollWheel") < 0)
			{
				_zoomOut = scrollSpeed;
				zoomTime = zoomFadeTime;
				checkPinchIsDone();
			}
			if (Input.GetKeyDown(KeyCode.DownArrow))
			{
				_zoomOut = 1;
				zoomTime = 0;
			}
			if (Input.GetKeyUp(KeyCode.DownArrow))
			{
				_zoomOut = 0;
			}

			keyboardZoom = (_zoomIn - _zoomOut) ;


			
		}
		#endregion
		
		// Enter clears the UI selection so later key presses don't go to a selected widget.
		if (Input.GetKeyDown(KeyCode.Return))
		{
			UICamera.selectedObject = null;
		}

		// Gesture input only sets values for the current frame, so halving them every frame fades
		// a swipe out smoothly. For example, a speed of 1 drops below 0.01 after seven frames.
		// While auto-rotate is on, rotateVector.x holds the orbit's speed.
		if(gestureEnable)
		{
			moveVector*=0.5f;
			rotateVector.y*=0.5f;
			if(!autoRotateCamera)
				rotateVector.x*=0.5f;
			_zoomOut*=0.5f;
			_zoomIn*=0.5f;
			zoomTime*=0.5f;
		}
	}
	
	void FixedUpdate()
	{
		
		// Real time since the last step, so movement speed doesn't depend on the time scale.
		deltaTime = getRealDeltaTime();
		// The single-step timer: for example, 0.01 left and a 0.02 real step drops below zero, so
		// time freezes again.
		if(pauseFor > 0)
		{
			pauseFor -= deltaTime;
			if(pauseFor < 0)
			{
				if(!PhotonNetwork.connected)
				{
					Time.timeScale = 0;
					Settings.DirectorTimeScale = 0;
				}
			}
		}
		
		// A timed scroll zoom: with zoomTime 0.2 and 0.02-second steps, the counters are cleared
		// after 10 steps.
		if (_zoomOut > 0 || _zoomIn > 0)
		{
			if (zoomTime > 0)
			{
				zoomTime -= deltaTime;
				
				if (zoomTime <= 0)
				{
					zoomTime = _zoomOut = _zoomIn = 0;
					
				}
			}
		}

		if(targetCam == null)
			return;

		
		updateMovement();


		var carPos = getLookAtPos();
		Vector3 camToCarVec = targetCam.position - carPos;
		// Hysteresis for the link button: it appears within 3.2 units of the look-at point and
		// disappears beyond 3.4. At 3.3 it stays as it was, so it doesn't flicker at the edge.
		if(camToCarVec.magnitude < 4 - 0.8f)
		{
			if(!linkButton.activeSelf && !_shouldPlay)
				linkButton.SetActive(true);
		}
		else if (camToCarVec.magnitude > 4 - 0.6f && linkButton.activeSelf)
		{
			linkButton.SetActive(false);
			link = false;
			utiles.enableChildrenByName(linkButton.transform, link, "icon_d");
			utiles.enableChildrenByName(linkButton.transform, !link, "icon");
		}
		
	}
	
	/// <summary>
	/// Aims at the helmet point when the car has one, otherwise at the car's origin.
	/// </summary>
	Vector3 getLookAtPos()
	{
		if(targetHelmet != null)
			return targetHelmet.position;
		return Target.transform.position;
	}
	/// <summary>
	/// Picks up a car if none is set, moves the guide with collision, turns or orbits it, and then
	/// moves the camera toward it: directly while time is frozen, and through forces while time
	/// runs.
	/// </summary>
	void updateMovement()
	{
		if(Target == null && RelayGUIInput.instance.CarObject != null)
		{
			Target = RelayGUIInput.instance.CarObject.GetComponent<NetworkRigidbody>();
			refreshTargetName();
		}
		
		moveVector.z += keyboardZoom;

        // For example, moveVector (1, 0, 0) with a 0.02-second step moves 0.1 units along the
        // camera's right axis.
        var movement = ((camUp * moveVector.y + camRight * moveVector.x + targetCam.forward * moveVector.z)) * deltaTime * 5;

		// Damping that opposes the rig's current velocity, added with each spring force below.
		Vector3 velocityForce = -0.1f * rig.velocity;
		Vector3 angularVelocityForce = -1f * rig.angularVelocity;

		Vector3 moveForce = 2f * movement;
		if(movement != Vector3.zero)
		{
			moveWithCollision(SelfieStickObject, movement);
		}

		// With look-at on, rotate input slides the guide sideways or up and LookAt then turns it
		// back to the car, so it orbits. With look-at off, the guide turns in place: yaw around
		// world up, pitch around its own right axis.
		movement = (SelfieStickObject.up * rotateVector.y + SelfieStickObject.right * rotateVector.x) * deltaTime * 5;
		if (movement != Vector3.zero)
		{
			if (shouldLookAt)
            {
				moveWithCollision(SelfieStickObject, movement);
				if(link)
					SelfieStickObject.LookAt(getLookAtPos());
			}
			else
			{
				SelfieStickObject.RotateAround(Vector3.up, rotateVector.x * rotationSpeed * deltaTime);
				SelfieStickObject.RotateAround(SelfieStickObject.right, -rotateVector.y * rotationSpeed * deltaTime);
			}
		}
        
        if (shouldLookAt && !link)
        {
            SelfieStickObject.LookAt(getLookAtPos());
        }
	
		// While frozen there is no physics, so the camera moves 5×dt of the gap per step (10% at
		// 0.02 s) and rotates 3×dt of the way toward the guide.
		if (Time.timeScale == 0)
		{
			moveWithCollision(targetCam,(SelfieStickObject.position - targetCam.position) * deltaTime * 5);
			targetCam.rotation = Quaternion.Slerp(targetCam.rotation, SelfieStickObject.rotation, deltaTime * 3);
		}
		else if(!link)
		{
			Vector3 vForce = Vector3.zero;
			var lookatpos = getLookAtPos();

			Vector3 fwRotateForce = 10f * Vector3.Cross(targetCam.forward,SelfieStickObject.forward);
			Vector3 rrRotateForce = 10f * Vector3.Cross(targetCam.right,SelfieStickObject.right);
			rig.angularVelocity = fwRotateForce + rrRotateForce;
			
			moveForce = 3f * (SelfieStickObject.position - targetCam.position);
			rig.AddForce(moveForce + (velocityForce), ForceMode.Acceleration);

		}
		// Orbit step: the orbit point moves sideways, then is put back on a sphere of
		// autoRotateDistance around the car. With distance 5, the point always ends 5 units from
		// the car.
		if(autoRotateCamera && Time.timeScale>0)
		{
			Vector3 lookAt = Target.transform.position;
			var movement2 = (targetCam.up * rotateVector.y + targetCam.right * rotateVector.x) * deltaTime * 5;
			
			autoRotateCameraPos += movement2;
			autoRotateCameraPos = lookAt + (autoRotateCameraPos - lookAt).normalized * autoRotateDistance;

			moveForce = 2f * (autoRotateCameraPos - targetCam.position);
			rig.AddForce(moveForce + (velocityForce), ForceMode.Acceleration);
			
		}

	}
	
	/// <summary>
	/// Moves camera with collision detection
	/// but does not change rotation
	/// </summary>
	/// <param name="obj">transform to move</param>
	/// <param name="move">amount to move</param>
	void moveWithCollision(Transform obj, Vector3 move)
	{
		RaycastHit hit;
		// The ray reaches one collider radius past the move, so the camera stops before it touches
		// the surface.
		if (!Physics.Raycast(obj.position, move, out hit, move.magnitude + colliderRadius, mask))
		{
			obj.position += move;
		}
		else
		{
			// On a hit, the part of the move into the surface is removed so the camera slides
			// along it. For example, move (1, 0, 1) against normal (0, 0, -1) becomes (1, 0, 0).
			// If the slide is blocked too, the object stays put.
			Vector3 normalComponent = Vector3.Dot(hit.normal, move) * hit.normal;
			move -= normalComponent;
			if (!Physics.Raycast(obj.position, move, out hit, move.magnitude + colliderRadius, mask))
			{
				obj.position += move;
			}
		}
		
	}
	
	/// <summary>
	/// Wraps the angle into the range starting at min, and if it is still beyond max, returns the
	/// nearer bound measured from the range midpoint. For example, a = 200 with -30..30: it becomes
	/// -160, then 200; 200 is not under 180 from midpoint 0, so it returns -30.
	/// </summary>
	float ClampAngle(float a, float min, float max) 
	{
		while (max < min)
		{
			max += 360;
		}
		while (a > max)
		{
			a -= 360;
		}
		while (a < min)
		{
			a += 360;
		}
		if (a > max)
		{
			if (a - (max + min) * 0.5F < 180)
			{
				return max;
			}
			return min;
		}
		return a;
	}
	
		#region gesture stuffs
		void RegisterInput ()
		{
		}
		
		void UnregisterInput ()
		{
		}
		#endregion
		

	/// <summary>
	/// Reloads the tip flags from prefs and shows each undismissed tip only in gesture mode while
	/// paused.
	/// </summary>
	void refreshTips()
	{
		rotateDone = PlayerPrefsWrapper.GetInt("RotateTip", 0);
		pinchDone = PlayerPrefsWrapper.GetInt("PinchTip", 0);
		panDone = PlayerPrefsWrapper.GetInt("PanTip", 0);
		
		if(gestureEnable && !shouldPlay)
		{
			rotateTip.SetActive(rotateDone==1?false:true);
			
			pinchTip.SetActive(pinchDone==1?false:true);
			
			panTip.SetActive(panDone==1?false:true);
		}
		else
		{
			rotateTip.SetActive(false);
			
			pinchTip.SetActive(false);
			
			panTip.SetActive(false);
		}
	}
	
	/// <summary>
	/// Gesture mode and the on-screen camera buttons take turns: turning one on hides the other,
	/// and the icon changes with them.
	/// </summary>
	void GestureToggle()
	{
		gestureEnable = !gestureEnable;
		refreshTips();
		if(gestureEnable)
		{
			HideCamControls();
			toggleGestureIcon.File = "keymove";
		}
		else
		{
			ShowCamControls();
			toggleGestureIcon.File = "FingerMove";
		}
	}
	
	/// <summary>
	/// The name comes from the car's owner, the saved player name for the local car, a FollowCone
	/// component's object name, or the object name, in that order. The helmet look-at point is
	/// looked up again as well.
	/// </summary>
	void refreshTargetName()
	{
		if(Target != null)
		{
			targetHelmet = utiles.findChildByName<Transform>(Target.transform, "HelmetLookat", false);
			if(Target.owner!=null)
				targetName.text = Target.owner.name;
			else if(Target.gameObject == RelayGUIInput.instance.CarObject)
			{
				targetName.text = PlayerPrefsWrapper.GetString("playerName", "Player");
			}
			else
			{
				var par = Target.GetComponent<FollowCone>();
				if(par != null)
					targetName.text = par.name;
				else
					targetName.text = Target.name;
			}
		}
		else {}
	}


	/// <summary>
	/// Works only when the multiplayer time-trial mode exists. It steps to the next
	/// NetworkRigidbody in the order FindObjectsOfType returns and wraps from the last to the
	/// first. If the current target isn't found, it logs an error and keeps it. The view then looks
	/// at the new car, not following and not linked.
	/// </summary>
	public void ChangeTarget()
	{
		if(InitializeMultiplayerTimeTrialMode.instance == null)
			return;
		
		List<NetworkRigidbody> all = new List<NetworkRigidbody>();

		NetworkRigidbody[] allNetworkRigidBody = FindObjectsOfType(typeof(NetworkRigidbody)) as NetworkRigidbody[];
		for(int i=0;i<allNetworkRigidBody.Length;i++)
			all.Add(allNetworkRigidBody[i]);

		// set next index
		if( Target == all[all.Count-1])
		{
			Target = all[0];
		}
		else
		{
			int index = all.FindIndex(x=>x==Target);
			if(index!=-1)
			{
				Target = all[index+1];
			}
			else
			{
				Debug.LogError("Can not find target in list");
			}
		}
		
		shouldLookAt = true;
		shouldFollow = false;
		link = false;
		refreshTargetName();
	}

	/// <summary>
	/// Moves the guide onto the current Target, reusing the car's own guide or creating one
	/// parented under it. It then turns follow off, snaps the guide to the camera pose, and turns
	/// look-at on.
	/// </summary>
	void UpdateCarTarget()
	{
		autoRotateDistance = (Target.transform.position - targetCam.transform.position).magnitude;
		
		followHeight = SelfieStickObject.position.y - Target.transform.position.y;
		
		targetHelmet = utiles.findChildByName<Transform>(Target.transform, "HelmetLookat", false);
		SelfieStickObject = utiles.findChildByName<Transform>(Target, "SelfieStickObject");
		
		if(SelfieStickObject == null)
		{
			SelfieStickObject = new GameObject("SelfieStickObject").transform;
			SelfieStickObject.position = targetCam.position;
			SelfieStickObject.rotation = targetCam.rotation;
			
			SelfieStickObject.parent = Target.transform;
		}
		
		shouldFollow = false;
		
		PlayerPrefsWrapper.SetInt("DirectorShouldFollow", shouldFollow?1:0);
		if(!shouldFollow)
		{
			SelfieStickObject.position = targetCam.position;
			SelfieStickObject.rotation = targetCam.rotation;	
		}
		shouldLookAt = true;
	}
	
	/// <summary>
	/// Update function for finger gestures
	/// </summary>
	void updateFingersInput()
	{
		if(FingerGestures.Instance == null)
			return;
		if(!gestureEnable) 
			return;
		if(shouldPlay) 
			return;
		
		
		
		FingerGestures.Finger finger = null;
		FingerGestures.Finger second = null;

		
		if(FingerGestures.Touches.Count > 0)
			finger = FingerGestures.Touches[0];
		if(FingerGestures.Touches.Count > 1)
			second = FingerGestures.Touches[1];

		Vector2 delta1 = Vector2.zero;
		Vector2 delta2 = Vector2.zero;

		if(FingerGestures.Touches.Count==1)
		{
			if(finger.Phase == FingerGestures.FingerPhase.Moved)
				delta1 = finger.DeltaPosition;
			var deltaTot = delta1*0.1f*panSpeed;
			rotateVector.x = deltaTot.x;
			rotateVector.y = deltaTot.y;
			if(rotateDone == 0)
			{
                
				PlayerPrefsWrapper.SetInt("RotateTip", 1);
				rotateDone = 1;
				rotateTip.SendMessage("StartFading", SendMessageOptions.DontRequireReceiver);
			}

		}

		if(FingerGestures.Touches.Count==2)
		{
			if(finger.Phase == FingerGestures.FingerPhase.Moved)
				delta1 = finger.DeltaPosition;
			Vector2 delta11 = delta1*0.1f*panSpeed;

			if(second.Phase == FingerGestures.FingerPhase.Moved)
				delta2 = second.DeltaPosition;
			Vector2 delta22 = delta2*0.1f*panSpeed;
			
			Vector2 deltaTot = (delta2+delta1)*0.1f*panSpeed;
			moveVector.x = deltaTot.x;
			moveVector.y = deltaTot.y;
			
			if(panDone == 0)
			{
				// The pan tip is dismissed only after a combined two-finger move of more than 50.
				if((delta2 + delta1).magnitude > 50)
				{
					PlayerPrefsWrapper.SetInt("PanTip", 1);
					panDone = 1;
					panTip.SendMessage("StartFading", SendMessageOptions.DontRequireReceiver);
				}
			}
			var delta = (delta2 - delta1).magnitude;
			moveVector.z = delta * pinchSpeed;
			zoomTime = zoomFadeTime;

			if(delta > 50)
				checkPinchIsDone();
           
			// Compares the finger spread with last frame's: if it dropped from 200 to 180, zoom is
			// negated and the camera moves back.
			var currentDrag = second.Position - finger.Position;
			if(currentDrag.magnitude<twoFingerDrag.magnitude)
			{
				moveVector.z = -moveVector.z;
			}
			twoFingerDrag = currentDrag;
		}
	}

	/// <summary>
	/// Marks the pinch tip dismissed once, saves that, and fades the tip out.
	/// </summary>
	void checkPinchIsDone()
	{
		if(pinchDone == 0)
		{

			PlayerPrefsWrapper.SetInt("PinchTip", 1);
			pinchDone = 1;
			pinchTip.SendMessage("StartFading", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Real seconds between the last two FixedUpdate calls, including the ones Update makes while
	/// time is frozen.
	/// </summary>
	float deltaTime;

}
