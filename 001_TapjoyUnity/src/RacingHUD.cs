/*
 * Drives the in-race HUD each frame from the player's car and the racing system. Velocity becomes
 * a speedometer needle angle, throttle and steering slide the HUD objects and the camera, and both
 * shake along a random Catmull-Rom spline whose cycle shortens as speed rises. Labels and
 * normal/highlighted sprite pairs are filled from racingSystem. The car's CarControl and
 * OutOfRoadChecking are cached in Start or through the Car setter, and Update dereferences
 * carControl, so one of them must have run with a car first. OnGameObjectCollision restarts a
 * timer that keeps the HUD shaking for about a second, and RaceIsFinished swaps the 3D UI root for
 * the 2D one and fills in the final results.
 */
using UnityEngine;

public class RacingHUD : MonoBehaviour 
{
	public RacingSystem 	racingSystem;
	public GameObject 		car;
	private CarControl 		carControl;
	private OutOfRoadChecking checker;
	
	public GameObject 		speedoNeedle;
	public int				speedoMaxAngle;
	public int 				speedoMaxSpeed;
	private Vector2			speedoVel;
	private Vector3			speedoAngles;
	private Vector3			speedoStartAngles;
	
	public float 			hudMoveDist;
	public float			hudMoveSpeed;
	public float 			hudSteerDist;
	private Vector3			hudMoveVec;
	private Vector3			orginalPos;
	public GameObject 		cameraObject;
	public float			shakeTime = 1;
	public Vector3 			cameraShakeAmount;
	private Vector3			orginalCameraPosition;
	public float 			camMoveDist;
	public float 			camMoveSpeed;
	private Vector3			camMoveVec;
	public GameObject[]		shakingObjects;
	private Vector3[]		originalShakingPositions;
	public Vector3 			shakeAmount;
	private float			elapsedShakeTime;
	public iTween.LoopType	shakeLoopType;
	public Space 			shakeSpace;
	private CatmullRomSplines shakeSpline;
	private Vector3			shakeVec;
	private Vector3			inputVec;
	
	public UILabel			speedLabel;
	public UILabel			wrongWayCountLabel;
	public UILabel			outOfTrackCountLabel;
	public UILabel			speedFinesLabel;
	
	public UILabel			lapCounter;
	public UILabel			order;
	public UILabel			trackPercentage;
	public UILabel			time;
	
	public UISprite			wrongWayStop;
	public UISprite			steering;
	public UISprite			steering_h;
	public UISprite			wrongWay;
	public UISprite			wrongWay_h;
	public UISprite			outOfTrack;
	public UISprite			outOfTrack_h;
	public UISprite			speedFine;
	public UISprite			speedFine_h;
	public UISprite			brake;
	public UISprite			brake_h;
	
	private float			lastCarCollisionTime;
	
	public GameObject		finalResultHud;
	
	public UILabel			finalPosLabel;
	public UILabel			finalTimeLabel;
	public UILabel			finalWrongWayLabel;
	public UILabel			finalOutOfTrackLabel;
	public UILabel			finalSpeedFinesLabel;
	public UILabel			finalScoreValue;

	/// <summary>
	/// Assigning through this setter re-caches CarControl and OutOfRoadChecking; writing the public
	/// car field directly after Start leaves the old components cached.
	/// </summary>
	public GameObject Car
	{
		set
		{
			car = value;
			carControl = car.GetComponent<CarControl>();
			checker = car.GetComponent<OutOfRoadChecking>();			
		}
	}

	/// <summary>
	/// Builds a 20-point spline of random offsets. The integer Random.Range excludes its max, so
	/// each axis is -5..4 divided by 5, giving -1.0 to 0.8 in steps of 0.2. It runs in both Awake
	/// and Start, so Start replaces Awake's spline.
	/// </summary>
	void createShakeSpline()
	{
		shakeSpline = new CatmullRomSplines();
		
		for(int i=0; i<20; i++)
		{
			float x = Random.Range(-5, 5)/5.0f; 
			float y = Random.Range(-5, 5)/5.0f; 
			float z = Random.Range(-5, 5)/5.0f; 
			
			shakeSpline.AddPoint(new Vector3(x,y,z));
		}
	}

	// Use this for initialization
	void Start ()
	{
		// car may still be null here when it is assigned later through Car.
		if(car != null)
		{
			carControl = car.GetComponent<CarControl>();
			checker = car.GetComponent<OutOfRoadChecking>();
		}
		
		speedoAngles = Vector3.zero;
		// The needle's inspector pose is stored as the zero-speed angle, and each frame adds an
		// offset to it instead of accumulating.
		speedoStartAngles = speedoNeedle.transform.localEulerAngles;
		hudMoveVec = Vector3.zero;
		if(cameraObject != null) orginalCameraPosition = cameraObject.transform.localPosition;
		// Base positions are recorded so that each frame's offsets are applied absolutely rather
		// than piling up frame after frame.
		if(shakingObjects.Length > 0)
		{
			originalShakingPositions = new Vector3[shakingObjects.Length];
			for(int i = 0; i<shakingObjects.Length; ++i)
			{
				originalShakingPositions[i] = shakingObjects[i].transform.localPosition;
			}
		}
		
		createShakeSpline();
		
		wrongWayStop.enabled = false;
		finalResultHud.SetActiveRecursively(false);
	}
	
	void Awake()
	{
		createShakeSpline();
	}
	
	void Update () 
	{
		// Only the forward and sideways parts of the velocity count, so vertical motion does not
		// move the needle.
		speedoVel.x = Vector3.Dot(car.rigidbody.velocity, car.transform.forward);
		speedoVel.y = Vector3.Dot(car.rigidbody.velocity, car.transform.right);
		
		// 3.6 converts metres per second to kilometres per hour, for example 10 m/s becomes 36.
		float carSpeed = speedoVel.magnitude*3.6f;
		// The angle is not clamped. With speedoMaxAngle 270 and speedoMaxSpeed 200, a speed of 100
		// gives -135, and speeds above 200 swing the needle past its end.
		speedoAngles.x = -speedoMaxAngle*(carSpeed/speedoMaxSpeed);
		speedoNeedle.transform.localEulerAngles = speedoStartAngles + speedoAngles;
		
		// Throttle above half pushes the HUD forward and the camera back at their speeds per
		// second up to their distances, and releasing it eases both back toward zero.
		if(carControl.motorInput > 0.5f)
		{
			hudMoveVec.z += Time.deltaTime*hudMoveSpeed;
			hudMoveVec.z = Mathf.Clamp(hudMoveVec.z, 0, hudMoveDist);
			
			camMoveVec.z += Time.deltaTime*camMoveSpeed;
			camMoveVec.z = Mathf.Clamp(camMoveVec.z, 0, camMoveDist);
			
			inputVec.z = 1.0f; 
		}
		else
		{
			hudMoveVec.z -= Time.deltaTime*hudMoveSpeed;
			hudMoveVec.z = Mathf.Clamp(hudMoveVec.z, 0, hudMoveDist);
			
			camMoveVec.z -= Time.deltaTime*camMoveSpeed;
			camMoveVec.z = Mathf.Clamp(camMoveVec.z, 0, camMoveDist);
			
			inputVec.z = 0.0f; 
		}
		
		inputVec.x = carControl.steerInput;
		
		// Shake strength reaches 1 at half of speedoMaxSpeed. With max 200 and shakeTime 1, a
		// speed of 50 gives 0.5 and a 0.5 s cycle, while 100 and above floors the cycle at 0.1 s.
		float vibrateShakeAmount = Mathf.Clamp(carSpeed/speedoMaxSpeed*2, 0, 1);
		float vibrateShakeTime = shakeTime * (1.0f - vibrateShakeAmount);
		vibrateShakeTime = Mathf.Max(vibrateShakeTime, 0.1f);
		
		elapsedShakeTime += Time.deltaTime;
		// Wrapping the timer keeps step within 0..1, so the spline is traversed once per cycle.
		if(elapsedShakeTime > vibrateShakeTime)
			elapsedShakeTime = 0.0f;
		
		float step = elapsedShakeTime/vibrateShakeTime;
		
		shakeSpline.GetInterpolatedPoint(step, out shakeVec);

		Vector3 amount = shakeAmount*vibrateShakeAmount;
		
		// HUD shake is muted only while the car is on the road and more than 1 s has passed since
		// a collision; without a checker it always shakes.
		if(checker != null && !checker.isOutOfRoad && lastCarCollisionTime > 1 )
		{
			amount = Vector3.zero;
		}
		
		Vector3 vec = shakeVec;
		
		vec.x *= amount.x;
		vec.y *= amount.y;
		vec.z *= amount.z;
		
		for (int i = 0; i < shakingObjects.Length; i++) 
		{
			// Objects left of local x 0 shift forward with steering and the others shift backward,
			// so the two sides move in opposite directions.
			if(shakingObjects[i].transform.localPosition.x < 0)
				shakingObjects[i].transform.localPosition = originalShakingPositions[i] + hudMoveVec + vec + Vector3.forward * hudSteerDist * inputVec.x;
			else
				shakingObjects[i].transform.localPosition = originalShakingPositions[i] + hudMoveVec + vec - Vector3.forward * hudSteerDist * inputVec.x;
		}
		
		Vector3 shakeCameraAmount = cameraShakeAmount*vibrateShakeAmount;
		// Camera shake ignores collisions and only runs while off road, or always when there is no
		// checker.
		if(checker != null && !checker.isOutOfRoad)
		{
			shakeCameraAmount = Vector3.zero;
		}
		Vector3 vec1 = shakeVec;
		
		vec1.x *= shakeCameraAmount.x;
		vec1.y *= shakeCameraAmount.y;
		vec1.z *= shakeCameraAmount.z;
		
		if(cameraObject != null)
			cameraObject.transform.localPosition = orginalCameraPosition - camMoveVec + vec1;
		
		
		
		if(racingSystem != null)
		{
			speedLabel.text = ((int)racingSystem.carSpeed).ToString();
			wrongWayCountLabel.text = racingSystem.wrongWayFinesNumber.ToString();
			outOfTrackCountLabel.text = racingSystem.outOfRoadFinesNumber.ToString();
			
			// When the fines component or its list is missing, the label keeps its previous text.
			CarSpeedFines fines = car.GetComponent<CarSpeedFines>();
			if(fines != null && fines.fines != null)
			{
				speedFinesLabel.text = fines.fines.Count.ToString();
			}

			// A negative lap number, as happens before the first crossing, is shown as 0.
			int lapNumber = Mathf.Max(0, racingSystem.lapNumber);
			lapCounter.text = lapNumber + "/" + racingSystem.requiredLapNumber;
			// The field count is the AI cars plus the player's car.
			order.text = racingSystem.order + "/" + (racingSystem.aiCars.Count + 1).ToString();
			// "{0:0.}" rounds to a whole number, so 0.456 is shown as 46%.
			trackPercentage.text = string.Format("{0:0.}", racingSystem.trackPercentage*100) + "%";
			
			int raceTime = (int)racingSystem.raceTime;			// time -> secs
			int seconds = raceTime%60;							// secs
			int minutes = (raceTime/60)%60;						// 60 secs = 1 min, min % 60 = min
			int hours   = (raceTime/60/60)%60;					// 60 min = 1 hour, hour % 60 = hour
			// The parts are not zero-padded, so 3725 seconds is shown as 1:2:5.
			time.text = hours.ToString() + ":" + minutes.ToString() + ":" + seconds.ToString(); 
			
			
			// Each indicator is a normal/highlighted sprite pair that is toggled oppositely, so
			// only one of the pair shows at a time.
			wrongWayStop.enabled = racingSystem.isInWrongWay;
			wrongWay.enabled = !racingSystem.isInWrongWay;
			wrongWay_h.enabled = racingSystem.isInWrongWay;
			
			steering.enabled = carControl.steerInput == 0;
			steering_h.enabled = carControl.steerInput != 0;
			
			outOfTrack.enabled = !racingSystem.isOutOfRoad;
			outOfTrack_h.enabled = racingSystem.isOutOfRoad;
			
			brake.enabled = carControl.brakeInput == 0;
			brake_h.enabled = carControl.brakeInput != 0;
		}
		
		// The timer runs every frame and is reset only by OnGameObjectCollision.
		lastCarCollisionTime += Time.deltaTime;
	}
	
	void OnGameObjectCollision(GameObject obj)
	{
		lastCarCollisionTime = 0;
	}
	
	void RaceIsFinished()
	{
		// The child is looked up by exact name, so renaming either UI root makes the .gameObject
		// access throw.
		GameObject ui3d = transform.FindChild("UI Root (3D)").gameObject;
		ui3d.SetActiveRecursively(false);
		
		GameObject ui2d = transform.FindChild("UI Root (2D)").gameObject;
		ui2d.SetActiveRecursively(true);
		
		finalPosLabel.text = racingSystem.finalOrder.ToString();
		
		int raceTime = (int)racingSystem.finalTime;			// time -> secs
		int seconds = raceTime%60;							// secs
		int minutes = (raceTime/60)%60;						// 60 secs = 1 min, min % 60 = min
		int hours   = (raceTime/60/60)%60;					// 60 min = 1 hour, hour % 60 = hour
		finalTimeLabel.text = hours.ToString() + ":" + minutes.ToString() + ":" + seconds.ToString();
		
		finalWrongWayLabel.text = racingSystem.finalWrongWayCount.ToString();
		finalOutOfTrackLabel.text = racingSystem.finalOutOfTrackCount.ToString();
		finalSpeedFinesLabel.text = racingSystem.finalSpeedFinesCount.ToString();

		// "{0:0}" rounds the score to an integer.
		finalScoreValue.text = string.Format("{0:0}", racingSystem.finalScore);
	}
}
