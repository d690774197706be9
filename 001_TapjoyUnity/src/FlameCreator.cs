using UnityEngine;

/// <summary>
/// Exhaust backfire of a networked car: when its driver lifts off a full throttle, a short flame
/// (the "Flame" prefab) shoots from each exhaust, the children named "Exhaust...".
/// </summary>
public class FlameCreator : MonoBehaviour
{
	private const float flameTime = 0.3f;
	private CarControl carControl;
	private float lastMotorInput;

	void Start()
	{
		carControl = GetComponent<CarControl>();
	}

	void Update()
	{
		if (carControl == null)
			return;
		if (lastMotorInput > 0.9f && carControl.motorInput <= 0f)
			Backfire();
		lastMotorInput = carControl.motorInput;
	}

	void Backfire()
	{
		GameObject prefab = (GameObject)Resources.Load("Flame", typeof(GameObject));
		if (prefab == null)
			return;
		foreach (Transform exhaust in GetComponentsInChildren<Transform>())
		{
			if (!exhaust.name.StartsWith("Exhaust"))
				continue;
			GameObject flame = (GameObject)Instantiate(prefab, exhaust.position, exhaust.rotation);
			flame.transform.parent = exhaust;
			Destroy(flame, flameTime);
		}
	}
}
