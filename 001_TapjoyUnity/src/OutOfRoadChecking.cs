using UnityEngine;

/// <summary>
/// Tells whether the car is off the road: a wheel stands on the ground outside the track (a
/// collider on the "Groundouter" layer). Wheels in the air count as neither. Leaving the road
/// tells the race (RacingSystem's OnCarOutTheRoad).
/// </summary>
public class OutOfRoadChecking : MonoBehaviour
{
	public bool isOutOfRoad;

	private CarControl carControl;

	void Start()
	{
		carControl = GetComponent<CarControl>();
	}

	void Update()
	{
		if (carControl == null)
			return;
		bool wasOutOfRoad = isOutOfRoad;
		isOutOfRoad = IsOffRoad(carControl.WheelFL) || IsOffRoad(carControl.WheelFR) || IsOffRoad(carControl.WheelRL) || IsOffRoad(carControl.WheelRR);
		// Each time the car leaves the road, the race counts a fine.
		RacingSystem racing = isOutOfRoad && !wasOutOfRoad ? FindObjectOfType<RacingSystem>() : null;
		if (racing != null)
			racing.SendMessage("OnCarOutTheRoad");
	}

	/// <summary>Whether the wheel touches ground outside the road.</summary>
	public static bool IsOffRoad(CarWheel wheel)
	{
		WheelCollider wc = wheel != null ? wheel.getWheelCollider() : null;
		WheelHit hit;
		return wc != null && wc.GetGroundHit(out hit) && hit.collider != null
			&& hit.collider.gameObject.layer == LayerMask.NameToLayer("Groundouter");
	}
}
