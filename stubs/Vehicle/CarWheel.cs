// Vehicle stand-in (Edy's Vehicle Physics): plain state holder, simulates nothing.
// CarWheel holds a wheel's inputs, surface and health; WheelVisualData is the per-wheel record the
// visuals keep between frames.
using UnityEngine;

public class CarWheel : MonoBehaviour
{
	public float motorInput, brakeInput;
	public bool onGrass;
	public float health = 100f;

	public WheelCollider getWheelCollider() { return GetComponent<WheelCollider>(); }

	// The tyre's friction curve as the inspector would set it: grip peaks at this slip, ends at that.
	float forwardPeakSlip = 1f, forwardMaxSlip = 2f;

	public float getForwardPeakSlip() { return forwardPeakSlip; }
	public float getForwardMaxSlip() { return forwardMaxSlip; }

	/// <summary>Wheel spin is not simulated: the wheel rolls at the ground's speed, so it never slips forward.</summary>
	public float getForwardSlipRatio() { return 0f; }

	/// <summary>Sideways speed of the wheel over the ground, in m/s, from the car's rigidbody.</summary>
	public float getSidewaysSlipRatio()
	{
		Rigidbody body = GetComponentInParent<Rigidbody>();
		if (body == null) return 0f;
		Vector3 pointVelocity = body.velocity + Vector3.Cross(body.angularVelocity, transform.position - body.position);
		return Vector3.Dot(pointVelocity, transform.right);
	}

	/// <summary>Share of the sideways slip that counts as drifting: all of it.</summary>
	public float getDriftFactor() { return 1f; }
}

public class WheelVisualData
{
	public float colliderOffset, skidmarkOffset;
	public float angularVelocity, skidValue, suspensionStress, lastSuspensionForce;
	public Vector3 wheelVelocity, groundSpeed;
	public int lastSkidmark = -1;
	public float skidmarkTime;
	public float skidSmokeTime, skidSmokeIntensity;
	public Vector3 skidSmokePos;
	public float health;
}
