using UnityEngine;

// anti roll bar script for cars
// low center of mass that more realistically simulates real cars
// dose not simulate articulation of axels, but overall very easy to setup
// and is very stable
// only add into scene if spinning out is part of the game play


public class CarAntiRollBar2 : MonoBehaviour {

	// turns car roll on and off
	public bool apply = false;
	
	// center of mass object that also moves for low speed dampening
	public Transform centerOffMass;
	
	// origional center of mass stored to lerp back too and from
	private Vector3 orginalCenterPos;
	
	// maximum roll car can have
	public float maxRoll;
	
	// starts when the car rolls past this angle
	public float rollThreshold;

	// positions center of mass off center to right or left
	// controls roll and yaw depending on direction the car is tilted
	// if the car rolls to the right the center of mass will travel to the left
	public float sideRange;

	// moves center of mass down to keep the car from rolling vertically
	// controls pitch 
	public float downRange;
	
	// control script reference
	// required for axle centering vector
	// I know I should move this into the control script for effeciency
	private CarControl control;
	
	// properties used for other scripting use only
	public float currentAngleX;
	public float currentAngleZ;
	// really basic, not accurate with enough
	public float currentAngularVel;
	
	// temp vector 3s for more efficent script
	private Vector3 temp1;
	private Vector3 temp2;
	
	/// <summary>
	/// Frames left in the post-respawn damping window; 0 means inactive.
	/// </summary>
	private int respawned = 0;
	private float angularDrag = 0;
	
	// get has rigid body
	void Awake (){
		// Saved so the post-respawn damping can restore it.
		angularDrag = rigidbody.angularDrag;
	}

	// Use this for initialization
	void Start () {
		
		// get orgingal height of center off mass
		orginalCenterPos = centerOffMass.localPosition;
		control = gameObject.GetComponent<CarControl>();
	}
	
	// update only effects rotations based on conditions
	// dose not change center of mass if car is airborne or upside down
	void Update(){

		// After a respawn, angular drag is set to 1000 on the first frame, held for 29 more
		// frames, then restored to the value saved in Awake.
		if (respawned == 30) {
			rigidbody.angularDrag = 1000;
			respawned--;
		} else if (respawned > 1) {
			respawned--;
		} else if (respawned == 1) {
			rigidbody.angularDrag = angularDrag;
			respawned--;
		}
		
		// store rotations in vector3
		temp1 = transform.localEulerAngles;
		
		// angular velocity is included just in case we need it
		currentAngularVel = rigidbody.angularVelocity.magnitude;
		
		// convert rotations to be relative
		// rolling the car to the left would register as 350, or to the right 10
		// convert them to be relative in the positive and negative as a better test
		// spinning the car to the left would register as -10, or to the right 10
		if (temp1.x > 180){
			// 350 becomes -10, so tilt in both directions is measured around zero.
			temp1.x -= 360;
		}
		if (temp1.z > 180){
			temp1.z -= 360;
		}
		
		// set properties just in case other scripts need them
		currentAngleX = temp1.x;
		currentAngleZ = temp1.z;
		
		// true it anti roll bar is needed and
	 	bool apply = false;
		
		// if rotation is under threshold then we dont need to change any thing
		if (Mathf.Abs(currentAngleZ) < rollThreshold){
		}
		else {
			// set temp2 to the origional centerOffmass location so we dont get wierd random off-center placement
			temp2 = orginalCenterPos;
			
	
			// calculate a value from 1 to 0 with 0 being at threshold
			float range  = maxRoll - rollThreshold; 
	
			// lerp is 1 at +threshold and 0 at +maxRoll; with threshold 10 and maxRoll 30, z = 20
			// gives (20 - 20 + 10) / 20 = 0.5. For negative tilt it rises past 1, and it is not
			// clamped beyond maxRoll.
			float lerp = (range - temp1.z + rollThreshold * Mathf.Sign(temp1.z)) / range;
	

			// calculate a move range for side magnitude and a move range for pitch down
			// we will pass theses ^^ through to center of mass to adjust
			// because the side range and down range are 1 to 1 we dont have to do nested if'ing 
			// bigger angles will bring bigger center of grav shifts ( more days see, more days!)
			float sRange = sideRange - sideRange * lerp; 
			float dRange = downRange - downRange * lerp; 

            temp2.x += sRange;

            temp2.y -= Mathf.Abs(dRange);

            apply = true;
		}
		
		if (Mathf.Abs(currentAngleX) < rollThreshold){
		}
		else {
			// set temp2 to the origional centerOffmass location so we dont get wierd random off-center placement
			// unless the roll above has already shifted it this frame
			if (!apply) temp2 = orginalCenterPos;
			
	
			// calculate a value from 1 to 0 with 0 being at threshold
			float range  = maxRoll - rollThreshold; 
	
			float lerp = (range - temp1.x + rollThreshold * Mathf.Sign(temp1.x)) / range;
	

			// calculate a move range for side magnitude and a move range for pitch down
			// we will pass theses ^^ through to center of mass to adjust
			// because the side range and down range are 1 to 1 we dont have to do nested if'ing 
			// bigger angles will bring bigger center of grav shifts ( more days see, more days!)
			float sRange = sideRange - sideRange * lerp; 
			float dRange = downRange - downRange * lerp; 

            // Pitch shifts the center along z, with the sign opposite to the roll case's x shift.
            temp2.z -= sRange;

			temp2.y -= Mathf.Abs(dRange);

            apply = true;
		}

		// edit center of gravity
		if (apply){
			centerOffMass.localPosition = temp2;
			control.FixCenterOfMass();
			rigidbody.maxAngularVelocity = 1;
		}else {
			// move transform back center of mass
			centerOffMass.localPosition = orginalCenterPos;
			control.FixCenterOfMass();
			rigidbody.maxAngularVelocity = 10;
		}
	}

	/// <summary>
	/// Restores the center immediately and starts the 30-frame damping window; control may still be
	/// unset if Start hasn't run.
	/// </summary>
	void OnCarRespawned(){

		Debug.Log ("CarAntiRollBar2 : ResetCar");

		centerOffMass.localPosition = orginalCenterPos;
		if (control) { control.FixCenterOfMass(); }

		respawned = 30; //frams
	}
}
