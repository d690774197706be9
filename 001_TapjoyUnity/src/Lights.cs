using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The car's lights: head lights (named with "head" or "front") follow CarControl.lightsOn, brake
/// lights (named with "brake", "rear" or "tail") glow while braking or on the handbrake.
/// </summary>
public class Lights : MonoBehaviour
{
	private CarControl carControl;
	private readonly List<Light> headLights = new List<Light>();
	private readonly List<Light> brakeLights = new List<Light>();

	void Start()
	{
		carControl = GetComponent<CarControl>();
		foreach (Light l in GetComponentsInChildren<Light>(true))
		{
			string n = l.name.ToLower();
			if (n.Contains("brake") || n.Contains("rear") || n.Contains("tail"))
				brakeLights.Add(l);
			else if (n.Contains("head") || n.Contains("front"))
				headLights.Add(l);
		}
	}

	void Update()
	{
		if (carControl == null)
			return;
		bool braking = carControl.brakeInput > 0f || carControl.handbrakeInput > 0f;
		foreach (Light l in headLights)
			l.enabled = carControl.lightsOn;
		foreach (Light l in brakeLights)
			l.enabled = braking;
	}
}
