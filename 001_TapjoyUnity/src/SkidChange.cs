using UnityEngine;

/// <summary>
/// Marks each wheel of the car as on grass while it touches ground off the road, so CarVisuals lays
/// the grass skidmarks of SkidManager there and the road ones elsewhere. A wheel in the air keeps
/// its mark until it lands.
/// </summary>
public class SkidChange : MonoBehaviour
{
	private CarControl carControl;

	void Start()
	{
		carControl = GetComponent<CarControl>();
	}

	void Update()
	{
		if (carControl == null)
			return;
		foreach (CarWheel wheel in new CarWheel[] { carControl.WheelFL, carControl.WheelFR, carControl.WheelRL, carControl.WheelRR })
		{
			WheelCollider wc = wheel != null ? wheel.getWheelCollider() : null;
			if (wc != null && wc.isGrounded)
				wheel.onGrass = OutOfRoadChecking.IsOffRoad(wheel);
		}
	}
}
