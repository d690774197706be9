using UnityEngine;

/// <summary>
/// Gives its object a short beat: it grows on DoPulse and settles back.
/// </summary>
public class HeartBeat : MonoBehaviour
{
	public float pulseScale = 1.1f;
	public float settleSpeed = 2f;
	Vector3 restScale;

	void Awake()
	{
		restScale = transform.localScale;
	}

	void DoPulse()
	{
		transform.localScale = restScale * pulseScale;
	}

	void Update()
	{
		transform.localScale = Vector3.MoveTowards(transform.localScale, restScale, settleSpeed * Time.deltaTime);
	}
}
