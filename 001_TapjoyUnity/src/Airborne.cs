using UnityEngine;

/// <summary>
/// Tracks whether the car is in the air (no wheel on the ground) and for how long. currentAirTime
/// counts the jump in progress once it outlasts timeOffset, so bumps don't count; each landed jump
/// adds to the total that getFinalScore reports.
/// </summary>
public class Airborne : MonoBehaviour
{
	public bool isAirborne;
	public float currentAirTime;

	private const float timeOffset = 0.5f;
	private float elapsed = -timeOffset;
	private float totalAirTime;
	private CarControl carControl;

	void Start()
	{
		carControl = GetComponent<CarControl>();
	}

	void Update()
	{
		if (carControl == null)
			return;

		isAirborne = !carControl.wheelFlOnGround && !carControl.wheelFrOnGround && !carControl.wheelRlOnGround && !carControl.wheelRrOnGround;
		if (isAirborne)
		{
			elapsed += Time.deltaTime;
			if (elapsed > 0f)
				currentAirTime = elapsed;
		}
		else
		{
			totalAirTime += currentAirTime;
			currentAirTime = 0f;
			elapsed = -timeOffset;
		}
	}

	/// <summary>The landed jumps plus the one in progress, in seconds.</summary>
	public float getFinalScore()
	{
		return totalAirTime + currentAirTime;
	}
}
