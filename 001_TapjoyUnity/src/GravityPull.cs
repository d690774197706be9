using UnityEngine;

/// <summary>
/// Pulls the car down harder while it is in the air (no wheel on the ground), one more gravity, so
/// jumps come down sooner.
/// </summary>
public class GravityPull : MonoBehaviour
{
	private const float extraGravity = 1f;
	private CarControl carControl;

	void Start()
	{
		carControl = GetComponent<CarControl>();
	}

	void FixedUpdate()
	{
		if (carControl == null || rigidbody == null)
			return;
		if (carControl.wheelFlOnGround || carControl.wheelFrOnGround || carControl.wheelRlOnGround || carControl.wheelRrOnGround)
			return;
		rigidbody.AddForce(Physics.gravity * extraGravity * Time.fixedDeltaTime, ForceMode.VelocityChange);
	}
}
