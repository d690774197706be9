/*
 * Turns this object like a speedometer needle: each frame it takes the car's speed along its
 * forward and right axes, converts it to km/h, and adds a proportional angle on one chosen axis to
 * the start rotation.
 */
using UnityEngine;

public class SpeedoMeter : MonoBehaviour
{
	public enum Axis {
		X,
		Y,
		Z
	}
	
	public GameObject car;
	public int maxAngle;
	public int maxSpeed;
	public Axis axis;
	private Vector2 vel;
	public Vector3 angles;
	public Vector3 startAngle;
	
	public GameObject Car {set{ this.car=value; }}

	void Start () {
		angles = Vector3.zero;
		startAngle = this.transform.localEulerAngles;
	}
	
	void Update () {

		if (car == null)
		{
			return;
		}

		vel.x = Vector3.Dot(this.car.rigidbody.velocity, this.car.transform.forward);
		vel.y = Vector3.Dot(this.car.rigidbody.velocity, this.car.transform.right);

		// Metres per second times 3.6 gives km/h, so 10 m/s reads 36.
		float kmh = vel.magnitude * 3.6f;
		
		switch (axis)
		{
			case Axis.X:
				// With maxAngle 270 and maxSpeed 200, 100 km/h gives 135 degrees.
				angles.x = maxAngle * (kmh / maxSpeed);
				break;
				
			case Axis.Y:
				angles.y = maxAngle * (kmh / maxSpeed);
				break;
				
			case Axis.Z:
				angles.z = maxAngle * (kmh / maxSpeed);
				break;
		}

		
		this.transform.localEulerAngles = startAngle + angles;
	}
}
