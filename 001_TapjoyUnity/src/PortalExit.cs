using UnityEngine;

/// <summary>
/// The exit of a portal pair: Setup links it to its entrance (target). A car sent through comes out
/// here upright on the exit's ground (upVector), facing the exit's way, its speed turned that way.
/// </summary>
public class PortalExit : MonoBehaviour
{
	public Vector3 upVector;
	public Transform target;

	public void Setup()
	{
		PortalEnter enter = target != null ? target.GetComponent<PortalEnter>() : null;
		if (enter != null)
			enter.exit = this;
	}

	public void Receive(CarControl car)
	{
		Vector3 up = upVector != Vector3.zero ? upVector : transform.up;
		car.transform.position = transform.position;
		car.transform.rotation = Quaternion.LookRotation(transform.forward, up);
		Rigidbody body = car.rigidbody;
		if (body != null)
		{
			body.velocity = transform.forward * body.velocity.magnitude;
			body.angularVelocity = Vector3.zero;
		}
	}
}
