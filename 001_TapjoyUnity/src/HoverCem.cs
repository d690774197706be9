using UnityEngine;

/// <summary>
/// The drone camera: it takes off from the camera rig's place and, while it flies, eases to a point
/// behind and above the player's car, looking at it. Its camera is on only in flight.
/// </summary>
public class HoverCem : MonoBehaviour
{
	public Transform targetCar;
	public Transform startPosition;

	private const float height = 6f, distance = 10f, damping = 2f;
	private bool flying;

	public void EnableDrone()
	{
		if (startPosition != null)
		{
			transform.position = startPosition.position;
			transform.rotation = startPosition.rotation;
		}
		flying = true;
		SetCamera(true);
	}

	public void DisableDrone()
	{
		flying = false;
		SetCamera(false);
	}

	void SetCamera(bool on)
	{
		Camera cam = utiles.GetComponentBy<Camera>(transform);
		if (cam != null)
			cam.enabled = on;
	}

	void LateUpdate()
	{
		if (!flying || targetCar == null)
			return;
		Vector3 wanted = targetCar.position - targetCar.forward * distance + Vector3.up * height;
		transform.position = Vector3.Lerp(transform.position, wanted, Time.deltaTime * damping);
		transform.LookAt(targetCar);
	}
}
