using UnityEngine;

/// <summary>
/// The entrance of the portal pair that PortalSpawner places. The car it was placed for (target)
/// driving into it from the front comes out of the linked PortalExit, and the pair closes. It faces
/// the way the car drove when it stands on the ground, or into the wall it is put on (wallVector is
/// the wall's normal). While a pair stands, instance is its entrance.
/// </summary>
public class PortalEnter : MonoBehaviour
{
	public static PortalEnter instance;

	public Vector3 groundVector;
	public Vector3 wallVector;
	public Transform target;
	/// <summary>Set by the exit's Setup.</summary>
	public PortalExit exit;

	private Vector3 entryDirection;
	private bool open;

	void Awake()
	{
		instance = this;
	}

	public void Setup()
	{
		entryDirection = wallVector != Vector3.zero ? -wallVector : transform.forward;
		open = true;
	}

	void OnTriggerEnter(Collider other)
	{
		if (!open || exit == null || !other.name.ToLower().Equals("carcolider"))
			return;
		CarControl car = utiles.GetComponetInParent<CarControl>(other.transform);
		if (car == null || (target != null && car.transform != target))
			return;
		if (car.rigidbody != null && Vector3.Dot(car.rigidbody.velocity, entryDirection) < 0f)
			return;

		exit.Receive(car);
		open = false;
		Destroy(exit.gameObject);
		Destroy(gameObject);
	}
}
