using UnityEngine;

/// <summary>
/// Scrolls its object up at speed units a second while enabled; once it has gone up by distance it
/// starts again from where it began.
/// </summary>
public class CreditScrollUp : MonoBehaviour
{
	public float speed = 20f;
	public float distance = 400f;

	Vector3 start;
	bool started;

	void Update()
	{
		if (!started)
		{
			start = transform.localPosition;
			started = true;
		}
		Vector3 pos = transform.localPosition;
		pos.y += speed * Time.deltaTime;
		if (pos.y - start.y > distance)
			pos = start;
		transform.localPosition = pos;
	}
}
