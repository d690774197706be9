using UnityEngine;

/// <summary>
/// Limits how often the car's collision sparks are spawned: after one, the next waits minInterval
/// seconds.
/// </summary>
public class AllSpark : MonoBehaviour
{
	private const float minInterval = 0.2f;
	private float lastSparkTime = float.NegativeInfinity;

	public bool IsReady()
	{
		return Time.time - lastSparkTime >= minInterval;
	}

	public void RegisterSpark()
	{
		lastSparkTime = Time.time;
	}
}
