/*
 * Burns fuel in proportion to distance driven; when the tank empties it cuts throttle, brakes
 * fully and stops reading player input.
 */
using UnityEngine;

public class CarFuel : MonoBehaviour {
	
	public float maxLiter = 0;
	public float currentLiter = 0;
	public float spendRate;
	public float distantPassed;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		float currentSpeed = new Vector2(Vector3.Dot(rigidbody.velocity, transform.forward),
										 Vector3.Dot(rigidbody.velocity, transform.right)).magnitude;
		float currentSpeedKmH = currentSpeed * 3.6f;
		// Kilometres covered this frame: 20 m/s is 72 km/h, and times a 0.02 s frame over 3600
		// that gives 0.0004 km.
		float currentKmH = currentSpeedKmH * Time.deltaTime / 3600.0f;
		
		distantPassed += currentKmH;
		
		currentLiter -= currentKmH*spendRate;
		
		if (currentLiter < 0.0f)
		{
			currentLiter = 0.0f;
			CarControl control = gameObject.GetComponent<CarControl>();
			control.motorInput = 0.0f;
			control.brakeInput = 1.0f;
			control.readUserInput = false;
		}
	}
}
