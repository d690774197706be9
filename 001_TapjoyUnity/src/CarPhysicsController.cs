using UnityEngine;

/// <summary>
/// The car's physics state: Normal driving, or Noose while the NOS burns, when each physics step
/// pushes the car forward (on the ground, up to a top speed).
/// </summary>
public class CarPhysicsController : MonoBehaviour
{
	public enum CarPhysicsState { Normal, Noose }

	private const float nosAcceleration = 8f;   // m/s²
	private const float nosTopSpeed = 70f;      // m/s
	private CarPhysicsState state = CarPhysicsState.Normal;
	private CarControl carControl;

	void Start()
	{
		carControl = GetComponent<CarControl>();
	}

	void ChangeState(CarPhysicsState newState)
	{
		state = newState;
	}

	void FixedUpdate()
	{
		if (state != CarPhysicsState.Noose || rigidbody == null)
			return;
		if (carControl != null && !carControl.grounded)
			return;
		if (rigidbody.velocity.magnitude >= nosTopSpeed)
			return;
		rigidbody.AddForce(transform.forward * nosAcceleration * Time.fixedDeltaTime, ForceMode.VelocityChange);
	}
}
