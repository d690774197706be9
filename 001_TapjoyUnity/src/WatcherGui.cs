/*
 * Runs a spectator camera around a chosen target, which is a cone or a networked car. Open takes
 * the main camera's grandparent as the camera rig, sends it a disable message, and adds a
 * Rigidbody and a SphereCollider to it. It also finds or creates a SelfieStickObject that serves
 * as the steering point. Update turns touch gestures, on-screen buttons and optional keys into
 * moveVector and rotateVector, which fade each frame. updateMovement moves the steering point with
 * wall and ground raycasts, then pulls the rigidbody towards it, or eases the camera directly
 * while time is paused. Close removes the added components and hands the camera back.
 */
using UnityEngine;
using System.Collections.Generic;
using GoogleMobileAds.Api;


public class WatcherGui : MonoBehaviour
{
	
	public float movementSpeed = 10.0f;
	public float rotationSpeed = 10.0f;
	/// <summary>
	/// Orbit radius used by auto-rotate; it is set to the camera-to-Target distance when
	/// auto-rotate is switched on.
	/// </summary>
	private float autoRotateDistance = 1.0f;
	public float pinchSpeed = 1.0f;
	public int scrollSpeed = 1;

	private static WatcherGui _instance;

	public static WatcherGui instance
	{
		get
		{
			if (_instance == null) {
				_instance = FindObjectOfType<WatcherGui> ();            
			}
			return _instance;
		}
	}

	/// <summary>
	/// Pan and zoom input: x is right, y is up and z is forward. It is written by buttons, keys and
	/// two-finger gestures and read by updateMovement.
	/// </summary>
	private Vector3 moveVector = Vector2.zero;
	/// <summary>
	/// Orbit input: x moves around the target and y moves over it. While auto-rotate is on, x holds
	/// the constant orbit speed instead.
	/// </summary>
	private Vector2 rotateVector = Vector2.zero;
	private float lookAtDistance = 1.0f;
	/// <summary>
	/// Serves both as the radius of the added sphere collider and as the extra length on every
	/// collision raycast, so the camera stops about one radius short of a wall.
	/// </summary>
	private float colliderRadius = 1.0f;

	/// <summary>
	/// When true, touch gestures steer the camera, the direction buttons stay hidden and the input
	/// vectors decay every frame.
	/// </summary>
	private bool gestureEnable = true;

	public GameObject lookatButton;
	public GameObject followButton;
	public GameObject linkButton;
	public GameObject stepButton;
	public GameObject playpauseButton;
	public GameObject pauseButton;
	public GameObject effectsPanel;
	public GameObject[] defaultEffects;
	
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
	
	public bool controlPosition;
	public bool controlRotation;
	
	public PhysicMaterial mater;
	
	private Rigidbody rig;
	private SphereCollider sp;

	public GameObject Target;
	public NetworkRigidbody TargetCar;
	public GameObject LikeButton;
	public UILabel TargetLabel;
    private bool snapShotMode = false;
	private bool autoRotateCamera = false;
	private Vector3 autoRotateCameraPos;
	
	float followHeight;
	public float panSpeed = 1.0f;

	private int mask;
	private bool focusToggled;
	private bool blurToggled;

	public bool SnapShotMode
	{ 
		get
		{
			return snapShotMode;
		} 
		set
		{
			snapShotMode = value;
		}
	}
	
	/// <summary>
	/// Switching on seeds an orbit speed of 0.1 and records the camera position and its distance to
	/// Target; both targetCam and Target must already be set. Switching off zeroes the orbit.
	/// </summary>
	public bool AutoRotateCamera { get{ return autoRotateCamera; } set{
			autoRotateCamera = value;
			if (!autoRotateCamera) {
				rotateVector.x = 0;
			} 
			else {
				rotateVector.x = 0.1f;
				autoRotateCameraPos = targetCam.transform.position;
				autoRotateDistance = (Target.transform.position - targetCam.transform.position).magnitude;
			}
		} }

	private float zoomFadeTime = 0.2f;
	public UITextureDynamic toggleGestureIcon;
	public GameObject pinchTip;
	public GameObject rotateTip;
	public GameObject panTip;
	/// <summary>
	/// Per-session copies of the persisted 0/1 flags that record whether each gesture tip has been
	/// completed.
	/// </summary>
	private int pinchDone;
	private int rotateDone;
	private int panDone;
	public GameObject mobileTips;
	public GameObject pcTips;

	void OnDestroy ()
	{
		Close();
	}
	
	private float deltaTime;
	private float lastRealtime;
	
	/// <summary>
	/// Uses real time so that the camera still moves while Time.timeScale is 0. Each call resets
	/// the baseline, so it should run once per movement step, and Open resets it so the first step
	/// does not span the time the view was closed.
	/// </summary>
	private float getRealDeltaTime ()
	{
		float time = Time.realtimeSinceStartup - lastRealtime;
		lastRealtime = Time.realtimeSinceStartup;
		return time;
	}
	
	void Awake ()
	{
		
		// Bitmask with one bit for each of the "wall" and "ground" layers; all collision raycasts
		// test only these layers.
		mask = (1 << LayerMask.NameToLayer ("wall")) | (1 << LayerMask.NameToLayer ("ground")) ; 
		
		lastRealtime = Time.realtimeSinceStartup;
		useKeyboard = false;
	}
	
	void Start ()
	{
		
		Open ();
		AdManager.ShowBannerAd (AdPosition.Bottom);
		LikeButton.gameObject.SetActive(false);
	}
	
	private void FocusClicked ()
	{
		
		focusToggled = !focusToggled;
		
		EffectsManager.instance.ToggleFilter (3, focusToggled);
		utiles.findChildByName (defaultEffects [0], "icon_d", false).SetActive (focusToggled);
		utiles.findChildByName (defaultEffects [0], "icon", false).SetActive (!focusToggled);
	}
	
	/// <summary>
	/// Works only in multiplayer time-trial mode with a car targeted, and hides the button once the
	/// like has been sent.
	/// </summary>
	private void LikeClicked ()
	{
		
		if (InitializeMultiplayerTimeTrialMode.instance != null && TargetCar != null) {
			InitializeMultiplayerTimeTrialMode.instance.Like(TargetCar);
			LikeButton.SetActive(false);
		}
	}
	
	private void BlurClicked ()
	{
		
		blurToggled = !blurToggled;
		
		EffectsManager.instance.ToggleFilter (8, blurToggled);
		utiles.findChildByName (defaultEffects [1], "icon_d", false).SetActive (blurToggled);
		utiles.findChildByName (defaultEffects [1], "icon", false).SetActive (!blurToggled);
	}
	
	/// <summary>
	/// Cycles the spectated target through a list made of the next cone followed by every
	/// NetworkRigidbody in the scene. For example, with [cone, carA, carB], carB wraps to the cone
	/// and the cone advances to carA. A Target that is not in the list is logged and kept.
	/// TargetCar becomes null when the new target has no NetworkRigidbody.
	/// </summary>
	public void TogglePlayPause ()
	{
		
		if (InitializeMultiplayerTimeTrialMode.instance == null) {
			return;
		}
		List<GameObject> targets = new List<GameObject> ();
		
		targets. Add (InitializeMultiplayerTimeTrialMode.instance.nextCone);
		NetworkRigidbody[] cars = (NetworkRigidbody[])FindObjectsOfType (typeof(NetworkRigidbody));
		for (int i =0; i< cars.Length; i++) {
			
			targets. Add (cars [i].gameObject);
		}
		
		if (Target == targets [targets.Count - 1]) {
			
			Target = targets [0];
			TargetCar = Target.GetComponent<NetworkRigidbody>();
		}
		else {
			int index = targets.FindIndex (x => x == Target);
			if (index != -1) {
				Target = targets [index + 1];
				TargetCar = Target.GetComponent<NetworkRigidbody>();
			} 
			else {
				
				Debug.LogError ("Can not find target in list");
			}
		}
		// Looked up again for each target; a null result makes getLookAtPos fall back to the
		// target's own position.
		targetHelmet = utiles.findChildByName<Transform> (Target, "HelmetLookat", false);
		
		if (TargetCar != null) {
			
			TargetLabel.text = TargetCar.playerId;
		}
		else {
			
			TargetLabel.text = string.Empty;
		}

		// The like button appears only for a car that has no likes yet.
		LikeButton.gameObject.SetActive(TargetCar != null && TargetCar.likes == 0);
	}

	void ToggleLookAt ()
	{
		
	}
	
	/// <summary>
	/// When true, Update copies the SelfieStickObject's pose straight onto the camera each frame
	/// instead of letting forces pull the camera towards it.
	/// </summary>
	public bool link{ get{ return _link; } set{ _link = value; } }
	
	private bool _link;
	

	void ToggleLink ()
	{
		
		link = !link;
		
	}
	
	private void HideAllControls ()
	{

		moveUpButton.SetActive (false);
		moveDownButton.SetActive (false);
		moveLeftButton.SetActive (false);
		moveRightButton.SetActive (false);
		rotateUpButton.SetActive (false);
		rotateDownButton.SetActive (false);
		rotateLeftButton.SetActive (false);
		rotateRightButton.SetActive (false);
		zoomInButton.SetActive (false);
		zoomOutButton.SetActive (false);
		timeXGui.SetActive (false);
		
		stepButton.SetActive (false);
		lookatButton.SetActive (false);
		followButton.SetActive (false);
		
		effectsPanel.SetActive (false);
		foreach (GameObject obj in defaultEffects) {
			obj.SetActive (false);
		}
	}

	public GameObject timeXGui;
	
	private void ShowAllControls ()
	{
		

		// The step button and the time control are shown only while offline, not while connected
		// to Photon.
		if (!PhotonNetwork.connected) {
			stepButton.SetActive (true);
			timeXGui.SetActive (true);
		} else {
			stepButton.SetActive (false);
			timeXGui.SetActive (false);
		}
		
		moveUpButton.SetActive (true);
		moveDownButton.SetActive (true);
		moveLeftButton.SetActive (true);
		moveRightButton.SetActive (true);
		rotateUpButton.SetActive (true);
		rotateDownButton.SetActive (true);
		rotateLeftButton.SetActive (true);
		rotateRightButton.SetActive (true);
		zoomInButton.SetActive (true);
		zoomOutButton.SetActive (true);

	}

	/// <summary>
	/// Steering point that input moves directly and the camera then follows; Close parents it under
	/// Target so that a later Open on the same target finds it again.
	/// </summary>
	private Transform SelfieStickObject;
	
	public void Open ()
	{
		Debug.Log("=========================== open watcher =============================");
		if (Target == null) {
			Target = InitializeMultiplayerTimeTrialMode.instance.nextCone;
			TargetLabel.text = string.Empty;
		}
		
		lastRealtime = Time.realtimeSinceStartup;
		
		
		
		if (targetHelmet == null) {
			
			targetHelmet = utiles.findChildByName<Transform> (Target.transform, "HelmetLookat", false);
		}
		// The camera rig is the main camera's grandparent, and the components added below go on
		// that rig.
		targetCam = RelayGUIInput.instance.mainCamera.transform.parent.parent;
		targetCam.gameObject.SendMessage ("DisableCamera", SendMessageOptions.DontRequireReceiver);
		
		// A new point is created at the camera's pose only when the target has no child of that
		// name.
		SelfieStickObject = utiles.findChildByName<Transform> (Target, "SelfieStickObject", false);
		if (SelfieStickObject == null) {
			
			SelfieStickObject = new GameObject ("SelfieStickObject").transform;
			SelfieStickObject.position = targetCam.position;
			SelfieStickObject.rotation = targetCam.rotation;
		}
		
		// Guards against adding a second rigidbody: the rest of the setup, including the tips, is
		// then skipped.
		if (targetCam.rigidbody != null) {
			Debug.LogError("targetCam already has rigidbody");
			return;
		}
		
		/// Add rigidbody to target cam
        
		rig = targetCam.gameObject.AddComponent<Rigidbody> ();
		rig.collisionDetectionMode = CollisionDetectionMode.Continuous;
		rig.useGravity = false;
		rig.mass = 1.0f;
		rig.drag = 10.0f;
		rig.angularDrag = 10.0f;
		rig.interpolation = RigidbodyInterpolation.Interpolate;
		
		/// Add sphere collider to target cam
		sp = targetCam.gameObject.AddComponent<SphereCollider> ();
		sp.radius = colliderRadius;
		sp.material = mater;
		
		// Snapping the steering point to the camera avoids a jump on the first movement step.
		SelfieStickObject.position = targetCam.position;
		SelfieStickObject.rotation = targetCam.rotation;
		
		if (PhotonNetwork.connected) {
			
			stepButton.SetActive (false);
			timeXGui.SetActive (false);
		}
		
		RaycastHit hit;
		Vector3 lookatPoint = Target.transform.position;
		Vector3 targetVec = targetCam.position - lookatPoint;
		// Pulls the camera in front of any wall or ground between it and the target. For example,
		// target at the origin, camera at (0,0,-10) and a hit at (0,0,-6) with radius 1 moves the
		// camera to (0,0,-5).
		if (Physics.Raycast (lookatPoint, targetVec, out hit, targetVec.magnitude, mask)) {
			
			targetCam.position = hit.point - targetVec.normalized * colliderRadius;
		}
		utiles.enableChildrenByName (linkButton.transform, link, "icon_d");
		utiles.enableChildrenByName (linkButton.transform, !link, "icon");
		linkButton.SetActive (false);
		gestureEnable = true;
		// Gesture mode starts on, so the direction buttons are hidden.
		HideCamControls ();
		pcTips.SetActive (false);
		mobileTips.SetActive (true);
		
		// The tip objects are fetched here because refreshTips reads them next.
		panTip = utiles.findChildByName (mobileTips, "swipe", false);
		rotateTip = utiles.findChildByName (mobileTips, "rotate", false);
		pinchTip = utiles.findChildByName (mobileTips, "zoom", false);
		
		refreshTips ();
	}
	
	public void Close ()
	{
		
		EveryplayManager.StopRecord ();

		if (EffectsManager.instance != null) {
			EffectsManager.instance.ResetAll ();
		}

		// Removes the components Open added, then asks the rig to restore its previous camera.
		DestroyObject (rig);
		DestroyObject (sp);
		
		if (targetCam) {
			
			targetCam.gameObject.SendMessage ("EnableLastCamera", SendMessageOptions.DontRequireReceiver);
		}
		else {
			Debug.LogError("targetCam");
		}
		Debug.LogError ("Fix this");
		
		// Advances to the next target before the steering point is parented under Target.
		TogglePlayPause ();
		if (Target != null && SelfieStickObject!=null)
			SelfieStickObject.parent = Target.transform;
	}
	
	/// <summary>
	/// Held-input counters: button handlers add 1 on press and subtract 1 on release, and the keys
	/// set them to 0 or 1. The zoom counters are floats because scrolling sets them to scrollSpeed
	/// and gesture mode halves them.
	/// </summary>
	private int _moveLeft;
	private int _moveRight;
	private int _moveUp;
	private int _moveDown;
	private int _rotateUp;
	private int _rotateDown;
	private float _zoomIn;
	private float _zoomOut;
	private int _rotateRight;
	private int _rotateLeft;

	private void rotateLeft (bool flag)
	{
		// Press sets this axis outright and release zeroes it, even if the opposite button is
		// still held.
		if (flag) 
			rotateVector.x = -1; 
		else 
			rotateVector.x = 0;
		_rotateLeft += flag ? 1 : -1;
		
	}
	
	private void rotateRight (bool flag)
	{
		if (flag) 
			rotateVector.x = 1; 
		else
			rotateVector.x = 0;
		_rotateRight += flag ? 1 : -1;
		
	}
	
	private void rotateUp (bool flag)
	{
		if (flag) 
			rotateVector.y = 1; 
		else
			rotateVector.y = 0;
		_rotateUp += flag ? 1 : -1;
	}
	
	private void rotateDown (bool flag)
	{
		if (flag) 
			rotateVector.y = -1; 
		else 
			rotateVector.y = 0;
		_rotateDown += flag ? 1 : -1;
	}

	private void moveLeft (bool flag)
	{
		if (flag) 
			moveVector.x = -1; 
		else
			moveVector.x = 0;
		
		// Cached so that updateMovement pans relative to the camera's current orientation.
		camRight = targetCam.right;
		
		_moveLeft += flag ? 1 : -1;
	}
	
	private void moveRight (bool flag)
	{
		if (flag) 
			moveVector.x = 1; 
		else
			moveVector.x = 0;
		
		camRight = targetCam.right;
		
		_moveRight += flag ? 1 : -1;
	}
	
	private void moveUp (bool flag)
	{
		if (flag) 
			moveVector.y = 1; 
		else 
			moveVector.y = 0;
		
		camUp = targetCam.up;
		
		_moveUp += flag ? 1 : -1;
	}
	
	private void moveDown (bool flag)
	{
		if (flag) 
			moveVector.y = -1; 
		else
			moveVector.y = 0;
		
		camUp = targetCam.up;
		
		_moveDown += flag ? 1 : -1;
	}

	private void zoomIn (bool flag)
	{
		if (flag) 
			moveVector.z = 1; 
		else 
			moveVector.z = 0;
		
		_zoomIn += flag ? 1 : -1;
	}
	
	private void zoomOut (bool flag)
	{
		if (flag) 
			moveVector.z = -1; 
		else 
			moveVector.z = 0;
		
		_zoomOut += flag ? 1 : -1;
	}
	
	private Vector3 currentLookAt;
	
	Vector3 oldPos;
	Quaternion olrRot;
	float zoomTime = 0;
	Vector2 twoFingerDrag;

	/// <summary>
	/// Order per frame: gestures are read, a lost target falls back to the next cone, movement runs
	/// here when paused, link mode snaps the camera, keys are read, and gesture input decays.
	/// </summary>
	void Update ()
	{
		updateFingersInput ();
		
		if (Target == null) {
			Target = InitializeMultiplayerTimeTrialMode.instance.nextCone;
			TargetCar = null;
			TargetLabel.text = string.Empty;
		}
		
		if (Time.timeScale == 0) {
			
			// Unity skips FixedUpdate while Time.timeScale is 0, so Update calls it directly to
			// keep the camera moving during a pause.
			FixedUpdate ();
		}
		
		if (link) {
			targetCam.position = SelfieStickObject.position;
			targetCam.rotation = SelfieStickObject.rotation;
		}
		
		camRight = targetCam.right;
		camUp = targetCam.up;
		
		if (useKeyboard) {
			if (Input.GetKeyDown (KeyCode.A)) {

				_moveLeft = 1;

			}
			
			if (Input.GetKeyUp (KeyCode.A)) {

				_moveLeft = 0;

			}
			
			if (Input.GetKeyDown (KeyCode.D)) {

				_moveRight = 1;

			}
			
			if (Input.GetKeyUp (KeyCode.D)) {

				_moveRight = 0;

			}
			
			// Holding both keys cancels out: 1 - 1 = 0.
			moveVector.x = _moveRight - _moveLeft;
		
	
			if (Input.GetKeyDown (KeyCode.W)) {

				_moveUp = 1;

			}
			
			if (Input.GetKeyUp (KeyCode.W)) {

				_moveUp = 0;

			}
			
			if (Input.GetKeyDown (KeyCode.S)) {

				_moveDown = 1;

			}
			
			if (Input.GetKeyUp (KeyCode.S)) {

				_moveDown = 0;

			}
			
			moveVector.y = _moveUp - _moveDown;
			
			// Scrolling gives a zoom impulse of scrollSpeed, which gesture mode then halves each
			// frame: 1, 0.5, 0.25 and so on.
			if (Input.GetAxis ("Mouse ScrollWheel") > 0) {  // forward
				
				_zoomIn = scrollSpeed;

				zoomTime = zoomFadeTime;
				checkPinchIsDone();
			}
			
			if (Input.GetKeyDown (KeyCode.UpArrow)) {
				_zoomIn=1;
				zoomTime = 0;
			}
			
			if (Input.GetKeyUp (KeyCode.UpArrow)) {
				_zoomIn=0;
			}
			
			if (Input.GetAxis ("Mouse ScrollWheel") < 0) {  // backwards

				_zoomOut = scrollSpeed;

				zoomTime = zoomFadeTime;
				checkPinchIsDone();
			}
			
			if (Input.GetKeyDown (KeyCode.DownArrow)) {
				_zoomOut=1;
				zoomTime = 0;
			}
			
			if (Input.GetKeyUp (KeyCode.DownArrow)) {
				_zoomOut=0;
			}

			// Added to moveVector.z in updateMovement.
			keyboardZoom = _zoomIn - _zoomOut;
		}

		if (gestureEnable) {
		
			// Halving each frame lets gesture input fade out: a value of 1 drops to about 0.03
			// after five frames. While auto-rotate is on, rotateVector.x holds the orbit's speed.
			moveVector *= 0.5f;
			// Halving lets gesture input fade out: a value of 1 falls to about 0.03 after five
			// frames.
			rotateVector.y *= 0.5f;
			if (!autoRotateCamera)
				rotateVector.x *= 0.5f;
			_zoomOut *= 0.5f;
			_zoomIn *= 0.5f;
			zoomTime *= 0.5f;
		}
	}
	
	private bool useKeyboard = false;
	float keyboardZoom;
	Vector3 camRight;
	Vector3 camUp;

	void FixedUpdate ()
	{
		
		deltaTime = getRealDeltaTime ();
		if (targetCam == null) {
			
			return;
		}
		
		updateMovement ();
		
		Vector3 lookatPoint =  getLookAtPos ();
		Vector3 currentPos = targetCam.transform.position;
		Vector3 currentVec = currentPos - lookatPoint ;
		// Hysteresis on the link button: nothing happens inside 3.2 units, and only beyond 3.4 is
		// the button hidden and link cleared, so distances near one threshold do not flicker.
		if(currentVec.magnitude < 3.2f){
			return ;
		}else if (currentVec.magnitude > 3.4f && linkButton.activeSelf) {
			linkButton.SetActive (false);
			link = false;
			utiles.enableChildrenByName (linkButton.transform, link, "icon_d");
			utiles.enableChildrenByName (linkButton.transform, !link, "icon");
		}
	
	}

	/// <summary>
	/// Aim point: the helmet marker if there is one, otherwise the target, and the world origin
	/// when no target exists.
	/// </summary>
	Vector3 getLookAtPos ()
	{
		
		if (targetHelmet != null) {
			return targetHelmet.position;
		}
		
		if (Target == null) {
			return Vector3.zero;
		}
		return Target.transform.position;
	}

	void updateMovement ()
	{
	
		if (rig == null)
			return;
		
		moveVector.z +=  keyboardZoom;
		
		// Pan step in world space, scaled by 5 per second. For example, moveVector.x = 1 over 0.02
		// s moves the steering point 0.1 units along the camera's right.
		Vector3 moveVec = (camUp * moveVector.y + camRight *  moveVector.x + targetCam.forward * moveVector.z) * deltaTime * 5;
		Vector3 damping = -0.1f * rig.velocity;
		Vector3 downForce = 2.0f * moveVec;
		
		
		if (moveVec != Vector3.zero) {
			
			moveWithCollision (SelfieStickObject, moveVec);
		}
		// Orbit input moves the steering point sideways along its own axes; the LookAt that
		// follows re-aims it at the target, so repeated steps circle the target.
		moveVec = (SelfieStickObject.up * rotateVector.y + SelfieStickObject.right * rotateVector.x) * deltaTime * 5;
		
		if (moveVec != Vector3.zero) {
			moveWithCollision (SelfieStickObject, moveVec);
			if (link) {
				SelfieStickObject.LookAt (getLookAtPos ());
			}
		}
		
		if (!link) {
			SelfieStickObject.LookAt (getLookAtPos ());
		}
		
		if (Time.timeScale == 0) {
			
			// While paused, the camera closes a fraction deltaTime*5 of the gap to the steering
			// point each step and eases its rotation at deltaTime*3.
			moveWithCollision (targetCam, (SelfieStickObject.position - targetCam.position) * deltaTime * 5);
			targetCam.rotation = Quaternion.Slerp (targetCam.rotation, SelfieStickObject.rotation, deltaTime * 3);

		} 
		else
			if (!link) {
			
				// The cross products vanish when the camera's forward and right axes match the
				// steering point's, so this angular velocity turns the camera towards that
				// orientation.
				Vector3 lockVector = 10.0f * Vector3.Cross (targetCam.forward, SelfieStickObject.forward) + 10.0f * Vector3.Cross (targetCam.right, SelfieStickObject.right);
				rig.angularVelocity = lockVector;

				downForce = (3.0f * (SelfieStickObject.position - targetCam.position));
				
				// Velocity change towards the steering point: a camera at rest 2 units away gains
				// 6 units per second, minus 10% of its current velocity.
				rig.AddForce (downForce  + damping, ForceMode.VelocityChange);

			}
		
		if (autoRotateCamera && Time.timeScale > 0) {
			
			Vector3 lookatPoint = Target.transform.position;
			Vector3 rotationVector = (targetCam.up * rotateVector.y + targetCam.right * rotateVector.x) * deltaTime * 5;
			autoRotateCameraPos += rotationVector;
			// The orbit point is pushed along the camera's up and right axes and then projected
			// back onto the sphere around Target, so the orbit radius stays fixed.
			autoRotateCameraPos = lookatPoint + (autoRotateCameraPos - lookatPoint).normalized * autoRotateDistance;
			downForce = 2.0f * (autoRotateCameraPos - targetCam.position);
			rig.AddForce (downForce + damping, ForceMode.VelocityChange);
		}
	}
	
	private void GestureToggle ()
	{
		
		// Switches between gesture and button control; the icon named is the one for switching
		// back.
		gestureEnable = !gestureEnable;
		refreshTips ();
		
		if (gestureEnable) {
			HideCamControls ();
			toggleGestureIcon.File = "keymove";
		} else {
			ShowCamControls ();
			toggleGestureIcon.File = "FingerMove";
		}
	}
	
	/// <summary>
	/// Reads the persisted flags and shows only the tips not yet completed; outside gesture mode
	/// all tips are hidden.
	/// </summary>
	private void refreshTips ()
	{
		
		rotateDone = PlayerPrefsWrapper.GetInt ("watcher_RotateTip", 0);
		pinchDone=PlayerPrefsWrapper.GetInt ("watcher_PinchTip", 0);
		panDone=PlayerPrefsWrapper.GetInt ("watcher_PanTip", 0);
		
		if (gestureEnable) {
			rotateTip.SetActive (rotateDone == 1 ? false : true);
			
			pinchTip.SetActive (pinchDone == 1 ? false : true);
			
			panTip.SetActive (panDone == 1 ? false : true);
			
		} else {
			rotateTip.SetActive (false);
			
			pinchTip.SetActive (false);
			
			panTip.SetActive (false);
		}
	}
	
	private void HideCamControls ()
	{
		moveUpButton.SetActive (false);
		moveDownButton.SetActive (false);
		moveLeftButton.SetActive (false);
		moveRightButton.SetActive (false);
		rotateUpButton.SetActive (false);
		rotateDownButton.SetActive (false);
		rotateLeftButton.SetActive (false);
		rotateRightButton.SetActive (false);
		zoomInButton.SetActive (false);
		zoomOutButton.SetActive (false);
	}
	
	private void ShowCamControls ()
	{
		moveUpButton.SetActive (true);
		moveDownButton.SetActive (true);
		moveLeftButton.SetActive (true);
		moveRightButton.SetActive (true);
		rotateUpButton.SetActive (true);
		rotateDownButton.SetActive (true);
		rotateLeftButton.SetActive (true);
		rotateRightButton.SetActive (true);
		zoomInButton.SetActive (true);
		zoomOutButton.SetActive (true);
	}

	/// <summary>
	/// Casts along the move, lengthened by the collider radius. A clear path moves the object the
	/// full distance. On a hit, the part of the move along the surface normal is removed and the
	/// rest is tried again; if that is also blocked, the object stays put. For example, (1,0,-1)
	/// against a wall with normal (0,0,1) slides as (1,0,0).
	/// </summary>
	private void moveWithCollision (Transform obj, Vector3 move)
	{
		
		RaycastHit hit;
		
		if (!Physics.Raycast (obj.position, move, out hit, move.magnitude + colliderRadius, mask)) {
			obj.position += move;
		} else {
			Vector3 normal = Vector3.Dot (hit.normal, move) * hit.normal;
			
			move -= normal;
			if (!Physics.Raycast (obj.position, move, out hit, move.magnitude + colliderRadius, mask)) {
				obj.position += move;
			}
		}
	}
	
	/// <summary>
	/// Wraps the angle by 360 into the range starting at min, and returns the nearer bound when it
	/// falls outside min..max. With -30..30, 100 returns 30 and 300 returns -30.
	/// </summary>
	float ClampAngle (float a, float min, float max)
	{
		while (max < min) {
			max += 360;
		}
		while (a > max) {
			a -= 360;
		}
		while (a < min) {
			a += 360;
		}
		
		if (a > max) {
			if (a - (max + min) * 0.5f < 180) {
				return max;
			} else {
				return min;
			}
		}
		return a;
	}

	private void updateFingersInput ()
	{
	
		if (FingerGestures.Instance == null)
			return;
		
		if (gestureEnable == false)
			return;
		
		FingerGestures.Finger finger0 = null;
		FingerGestures.Finger finger1 = null;
		
		if (FingerGestures.Touches.Count > 0)
			finger0 = FingerGestures.Touches [0];
		
		if (FingerGestures.Touches.Count > 1)
			finger1 = FingerGestures.Touches [1];
		
		Vector2 deltaPos0 = Vector2.zero;
		Vector2 deltaPos1 = Vector2.zero;
		// One finger orbits: a 20-pixel drag with panSpeed 1 gives a rotation input of 2. Any
		// single touch, moving or not, completes the rotate tip.
		if (FingerGestures.Touches.Count == 1) {

			if (finger0.Phase == FingerGestures.FingerPhase.Moved)
				deltaPos0 = finger0.DeltaPosition;
			
			Vector2 rotateVec = deltaPos0 * 0.1f * panSpeed;
			rotateVector.x = rotateVec.x;
			rotateVector.y = rotateVec.y;
			
			if (rotateDone == 0) {
				PlayerPrefsWrapper.SetInt ("watcher_RotateTip", 1);
				rotateDone = 1;
				rotateTip.SendMessage ("StartFading", SendMessageOptions.DontRequireReceiver);
			}
			
		} 
		else
			if (FingerGestures.Touches.Count == 2) {
			
				if (finger0.Phase == FingerGestures.FingerPhase.Moved)
					deltaPos0 = finger0.DeltaPosition;
				
				if (finger1.Phase == FingerGestures.FingerPhase.Moved)
					deltaPos1 = finger1.DeltaPosition;
				
				// Two fingers moving together pan by the sum of their deltas; the pan tip
				// completes once that sum exceeds 50 pixels in one frame.
				Vector2 resultVec = (deltaPos1 + deltaPos0) * 0.1f * panSpeed;
				moveVector.x = resultVec.x;
				moveVector.y = resultVec.y;
				
				
				if (panDone == 0) {
					if ((deltaPos1 + deltaPos0).magnitude > 50) {
						PlayerPrefsWrapper.SetInt ("watcher_PanTip", 1);
						panDone = 1;
						panTip.SendMessage ("StartFading", SendMessageOptions.DontRequireReceiver);
					}
				}
				
				// Zoom strength is how far the fingers moved relative to each other this frame.
				float movement = (deltaPos1 - deltaPos0).magnitude;
				moveVector.z = movement * pinchSpeed;
				zoomTime = zoomFadeTime;
				if (movement > 50) {
					checkPinchIsDone();
				}
				Vector2 currentPos = finger0.PreviousPosition - finger1.PreviousPosition;
				Vector2 oldPos = twoFingerDrag;
				// The sign comes from the finger spacing: spacing smaller than the spacing stored
				// on the previous two-finger frame reverses the zoom to zoom out.
				if (currentPos.magnitude < oldPos.magnitude) {
					moveVector.z = -moveVector.z;
				}
				twoFingerDrag = currentPos;
			}
	}
	
	/// <summary>
	/// Persists the pinch tip as done once and starts its fade; later calls do nothing.
	/// </summary>
	private void checkPinchIsDone(){
		if (pinchDone == 0) {
			PlayerPrefsWrapper.SetInt ("watcher_PinchTip", 1);
			pinchDone = 1;
			pinchTip.SendMessage ("StartFading", SendMessageOptions.DontRequireReceiver);
		}
	}

}
