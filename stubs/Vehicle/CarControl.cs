// Vehicle stand-in (Edy's Vehicle Physics): plain state holder with the plainest motion.
// CarControl holds the driver's inputs, the switches the game added (horn, flag, lights, siren,
// hazards, stability) and the contact flags the physics would report; each fixed step its speed
// goes toward throttle times a top speed, steer turns its heading and its position advances.
using UnityEngine;

public enum CarType { RWD }

/// <summary>Grip of one direction of the tyres; a value type, so each car keeps its own.</summary>
public struct CarWheelFriction
{
	public float grip;
}

public class CarControl : MonoBehaviour
{
	public CarWheel WheelFL, WheelFR, WheelRL, WheelRR;

	public float steerInput, motorInput, brakeInput, handbrakeInput;
	// 1 forward, 0 neutral, -1 reverse: a car starts in forward gear.
	public int gearInput = 1;
	public float steerMax = 45f;

	public bool honkHorn, flagOut, lightsOn, sirenOn, hazardsOn;
	public bool readUserInput = true;
	public bool serviceMode;
	public CarType carType;

	public bool enableStability;
	public float stableValue = 1f;

	// No physics: the car stands on its four wheels until someone says otherwise.
	public bool grounded = true, isOnGround = true;
	public bool wheelFlOnGround = true, wheelFrOnGround = true, wheelRlOnGround = true, wheelRrOnGround = true;

	public CarWheelFriction ForwardWheelFriction = new CarWheelFriction { grip = 1f };
	public CarWheelFriction SidewaysWheelFriction = new CarWheelFriction { grip = 1f };

	const float TopSpeed = 50f;       // m/s at full throttle
	const float Acceleration = 5f;    // m/s² toward the speed the throttle asks
	const float Braking = 10f;        // m/s² more at full brake (or handbrake)
	const float WheelBase = 2.8f;     // m between the axles: sets how sharply steer turns the car

	/// <summary>
	/// The plainest motion: the speed along the heading goes toward gear times throttle times the
	/// top speed (the brakes slow it to a stop), the heading turns by the steer angle as a wheel
	/// base would while moving, and the position advances. The wheels stay on the ground: each
	/// stands on the level's ground box under it, if any. A kinematic body is moved by its owner only.
	/// </summary>
	void FixedUpdate()
	{
		Rigidbody body = rigidbody;
		if (body == null || body.isKinematic) return;
		float dt = Time.fixedDeltaTime;
		float speed = Vector3.Dot(body.velocity, transform.forward);
		speed = Mathf.MoveTowards(speed, gearInput * motorInput * TopSpeed, Acceleration * dt);
		speed = Mathf.MoveTowards(speed, 0f, Mathf.Max(brakeInput, handbrakeInput) * Braking * dt);
		float yawRate = speed * (float)System.Math.Tan(getSteerL() * Mathf.Deg2Rad) / WheelBase;
		transform.Rotate(0f, yawRate * Mathf.Rad2Deg * dt, 0f);
		body.velocity = transform.forward * speed;
		transform.position += body.velocity * dt;
		BoxCollider[] boxes = FindObjectsOfType<BoxCollider>();
		foreach (CarWheel wheel in new CarWheel[] { WheelFL, WheelFR, WheelRL, WheelRR })
			if (wheel != null)
				wheel.getWheelCollider().groundHit = Ground(boxes, wheel.transform.position);
	}

	/// <summary>
	/// The ground under a point: the first box of the level's ground (its layers "ground", "race" and
	/// "Groundouter"; no trigger, no part of a body) whose extent in x and z holds it; none if no box does.
	/// </summary>
	static WheelHit? Ground(BoxCollider[] boxes, Vector3 point)
	{
		foreach (BoxCollider box in boxes)
		{
			string layer = LayerMask.LayerToName(box.gameObject.layer);
			Vector3 local = box.transform.InverseTransformPoint(point) - box.center;
			if ((layer == "ground" || layer == "race" || layer == "Groundouter") && box.enabled && !box.isTrigger && box.attachedRigidbody == null && Mathf.Abs(local.x) <= box.size.x / 2f && Mathf.Abs(local.z) <= box.size.z / 2f)
				return new WheelHit { collider = box, point = point, normal = Vector3.up };
		}
		return null;
	}

	/// <summary>The centre of mass belongs to the physics, which is not simulated: nothing to apply.</summary>
	public void FixCenterOfMass() { }

	/// <summary>Steer angle of the front left wheel in degrees: the input times the maximum angle.</summary>
	public float getSteerL() { return steerInput * steerMax; }

	/// <summary>Steer angle of the front right wheel; both wheels turn alike here.</summary>
	public float getSteerR() { return steerInput * steerMax; }
}
