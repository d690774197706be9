using UnityEngine;

/// <summary>
/// The level's eagle: ComeTo flies it to a point at 20 metres a second, where it lands and
/// tells OnLand; TakeOff flies it back to where it started and turns its collider on again.
/// </summary>
public class Eagle : MonoBehaviour
{
	public delegate void LandHandler();
	public event LandHandler OnLand;

	private const float speed = 20f;

	private Vector3 home;
	private Vector3 target;
	private bool flying;
	private bool landing;

	void Awake()
	{
		home = transform.position;
	}

	public void ComeTo(Vector3 position)
	{
		target = position;
		flying = true;
		landing = true;
	}

	public void TakeOff()
	{
		target = home;
		flying = true;
		landing = false;
		collider.enabled = true;
	}

	void Update()
	{
		if (!flying)
			return;
		transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
		if (transform.position != target)
			return;
		flying = false;
		if (landing && OnLand != null)
			OnLand();
	}
}
