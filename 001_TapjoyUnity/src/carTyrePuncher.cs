using UnityEngine;

/// <summary>
/// Bursts one tyre of the car (0 FL, 1 FR, 2 RL, 3 RR) when CarVisuals finds its health gone: the
/// wheel rolls on its rim from then on (a smaller radius) and the visuals' burst effect, if any, is
/// put at it. Added once per burst, it removes itself after.
/// </summary>
public class carTyrePuncher : MonoBehaviour
{
	private const float rimRatio = 0.75f;

	void carPuncher(int wheelId)
	{
		CarControl car = GetComponent<CarControl>();
		CarWheel[] wheels = car != null ? new CarWheel[] { car.WheelFL, car.WheelFR, car.WheelRL, car.WheelRR } : new CarWheel[0];
		if (wheelId >= 0 && wheelId < wheels.Length && wheels[wheelId] != null)
		{
			CarWheel wheel = wheels[wheelId];
			WheelCollider wc = wheel.getWheelCollider();
			if (wc != null)
				wc.radius *= rimRatio;

			CarVisuals visuals = GetComponent<CarVisuals>();
			if (visuals != null && visuals.puncheredTyre != null)
			{
				GameObject burst = (GameObject)Instantiate(visuals.puncheredTyre, wheel.transform.position, wheel.transform.rotation);
				burst.transform.parent = wheel.transform;
			}
		}
		Destroy(this);
	}
}
