/*
 * Adds a handbrake drift mode to a car; it needs CarSettings and CarControl on the same object and
 * turns itself off if either is missing. The handbrake cuts side grip to a quarter, moves the
 * centre of mass forward and turns tc off. While drifting, Update pushes the body every frame
 * along the front-left wheel's heading plus its scaled steer angle. Traction returns when the
 * throttle is zero or the handbrake is released. It also returns once the drift has lasted over a
 * second and the car points where it travels again.
 */
using UnityEngine;

public class DriftBehaviour : MonoBehaviour
{	
	public float skidPushForce = 0.1f;
	public float skidSteerFactor = 1f;
	
	public float loseTractionTime = 0.35f;
	
	public Transform centerOfMass;
	public float centerOfMassMoveRange = 0.5f;
	
	CarControl control;
	CarSettings settings;
	
	bool tractionLosed = false;
	float losedElapsed = 0f;
	
	float orginalFrontGrip;
	float orginalSideGrip;
	float orginalAngularDrag;
	
	Vector3 skidForcePosition = Vector3.zero;
	Vector3 skidForceVector = Vector3.zero;
	GameObject wheelDir;
	
	Vector3 centerOfMassPos;
	
	GUIStyle driftGuiStyle;
	Camera mainCamera;
	float score;
	
	public float timeScale = 1f;
	
	void OnEnable()
	{
		
	}
	
	void OnDisable()
	{
		
	}
	
	// Use this for initialization
	void Start ()
	{
		wheelDir = new GameObject();
		 	
		settings = GetComponent<CarSettings>();
		if(settings == null)
		{
			enabled = false;
			return;
		}
		
		control = GetComponent<CarControl>();
		if(control == null)
		{
			enabled = false;
			return;
		}
		
		settings.tc = true;
		tractionLosed = false;
		
		// Grip and angular drag are saved once here so that gainTraction can put them back.
		orginalFrontGrip = control.ForwardWheelFriction.grip;
		orginalSideGrip = control.SidewaysWheelFriction.grip;	
		orginalAngularDrag = rigidbody.angularDrag;
		
		settings.tc = true;
		control.carType = CarType.RWD;
		
		if(centerOfMass)
		{
			centerOfMassPos = centerOfMass.localPosition;
		}
		
		mainCamera = GameObject.Find("MainCamera").camera;
		driftGuiStyle = new GUIStyle();
		driftGuiStyle.font = Resources.Load("911v2", typeof(Font)) as Font;
		driftGuiStyle.fontSize = 22;
		
	}
	
	void gainTraction()
	{
		settings.tc = true;
		
		tractionLosed = false;
		skidForceVector = Vector3.zero;
		
		if(centerOfMass)
		{
			centerOfMass.localPosition = centerOfMassPos;
			control.FixCenterOfMass();
		}
		
		control.SidewaysWheelFriction.grip = orginalSideGrip;
		rigidbody.angularDrag = orginalAngularDrag;
	}
	
	void loseTraction()
	{
		settings.tc = false;
		
		tractionLosed = true;
		losedElapsed = 0f;		
		score = 0f;
		
		if(centerOfMass)
		{
			Vector3 pos = centerOfMassPos;
			pos.z += centerOfMassMoveRange;
			
			centerOfMass.localPosition = pos;
			control.FixCenterOfMass();
		}
		
		// For example, a saved grip of 2 becomes 0.5 while drifting.
		control.SidewaysWheelFriction.grip = orginalSideGrip * 0.25f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Time.timeScale is global, so this field changes the speed of the whole game, not just
		// this car.
		Time.timeScale = timeScale;
		
		// Throttle and brake held together turn tc off even while the car still grips.
		if(control.motorInput > 0f && control.brakeInput > 0f) 
		{
			settings.tc = false;
		} 
		else
		{
			settings.tc = !tractionLosed;
		}
		
		if(tractionLosed)
		{
			if(control.motorInput == 0)
			{
				gainTraction();
				return;
			}
			
			Vector3 dir = control.WheelFL.transform.eulerAngles;
			dir.y += control.WheelFL.getWheelCollider().steerAngle * skidSteerFactor;
			wheelDir.transform.eulerAngles = dir;
			
			Vector3 velocity = rigidbody.velocity;
			velocity.Normalize();
			
			// The dot product is 1 when the car moves straight ahead and near 0 when it slides
			// sideways.
			float dot = Vector3.Dot(transform.forward, velocity);
			// For example, 1.2 s into a drift at a dot of 0.95, grip returns; during the first
			// second a drift cannot end this way.
			if(losedElapsed > 1f && dot > 0.90f)
			{
				gainTraction();
				return;
			}
			
			skidForceVector = wheelDir.transform.forward * skidPushForce;
			
			
			losedElapsed += Time.deltaTime;
			// The score is seconds of drift times ten; 2.5 s gives 25.
			score = losedElapsed * 10;
			
			// This exit has no return, so the angular drag set just below still replaces the value
			// that gainTraction restored.
			if(control.handbrakeInput == 0) 
			{
				gainTraction();
			}
			
			// Drag of 1 steadies the car when it is nearly sideways or reversing; 0 lets it rotate
			// freely.
			if(dot < 0.1)
				rigidbody.angularDrag = 1f;
			else
				rigidbody.angularDrag = 0f;
		}
		else if(control.handbrakeInput > 0f)
		{
			loseTraction();
		}
		
		skidForcePosition = rigidbody.worldCenterOfMass;
		if(skidForceVector != Vector3.zero)
		{
			// VelocityChange ignores mass, and the push is added once per Update frame.
			rigidbody.AddForce(skidForceVector, ForceMode.VelocityChange);
		}
	}
	
	void OnDrawGizmos()
	{
		if(control == null)
			return;
			
		Color old = Gizmos.color;
		
		Gizmos.color = Color.red;
		Debug.DrawLine(skidForcePosition, skidForcePosition + skidForceVector * 30, Color.red);
		
		Vector3 pos = transform.position;
		pos.y += 2;
		
		Vector3 dir = rigidbody.velocity * 30;
		Vector3 front = control.WheelRL.transform.forward * 30;
		
		Debug.DrawLine(pos, pos + dir, Color.blue);
		Debug.DrawLine(pos, pos + front, Color.white);
		
		Gizmos.color = old;
	}
	
	void OnGUI ()
	{
		// Red below 10 points (the first second), green while a longer drift goes on, and black
		// afterwards, because score is kept until the next drift starts.
		if(score < 10)
		{
			driftGuiStyle.normal.textColor = Color.red;
		}
		else if(tractionLosed)
		{
			driftGuiStyle.normal.textColor = Color.green;
		}
		else
		{
			driftGuiStyle.normal.textColor = Color.black;
		}
			
		
		Vector3 vec = mainCamera.WorldToScreenPoint(gameObject.transform.position);
		// Subtracting y from Screen.height turns the bottom-up screen point into top-down GUI
		// coordinates.
		GUI.Label(new Rect(vec.x - 50, Screen.height - vec.y - 80, 100, 50), "Drifting", driftGuiStyle);
		GUI.Label(new Rect(vec.x - 50, Screen.height - vec.y - 60, 100, 50), "Score : "+(int)score, driftGuiStyle);
	
	}
}
