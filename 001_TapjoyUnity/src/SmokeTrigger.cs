using UnityEngine;

/// <summary>
/// Switches the front tyres' skid smoke with the drive: the front wheels smoke only while they are
/// driven (four-wheel drive), the rear ones always.
/// </summary>
public class SmokeTrigger : MonoBehaviour
{
	private CarVisuals visuals;
	private CarSettings settings;

	void Start()
	{
		visuals = GetComponent<CarVisuals>();
		settings = GetComponent<CarSettings>();
	}

	void Update()
	{
		if (visuals != null && settings != null)
			visuals.frontSmokeFlag = settings.tractionAxle != CarSettings.TractionAxle.RearWheelDrive;
	}
}
