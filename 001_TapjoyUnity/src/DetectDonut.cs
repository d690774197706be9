/*
 * Counts full in-place spins of the car around its own up axis during FixedUpdate. A spin is
 * tracked only while angular speed is at least 1 and the rotation axis stays close to
 * transform.up. Each step adds the signed change in the car's flattened forward direction to a
 * running angle. Every 360 degrees accumulated adds one to totalRotation and sends didDonut to the
 * MAIN object.
 */
using UnityEngine;

public class DetectDonut : MonoBehaviour {
	private CarControl carControl;
	
	// magnitude
	public float ln;
	public float dt;
	public float tt;
	private float lastTime;
	public bool rotating;
	
	private GameObject main;
	private Vector3 lastPoint;

	// temporary rotation counter
	private float tempRotation;
	public int currentRotation;
	public int totalRotation;
	
	public float angle;

	// Use this for initialization
	void Start () {
		main = GameObject.Find("MAIN");
		carControl = GetComponent<CarControl>();
		ln = rigidbody.angularVelocity.magnitude;
		dt = Vector3.Dot(rigidbody.angularVelocity/ln, transform.up);
	}
	
	void FixedUpdate () {
		if (carControl == null) {
			return;
		}
		
		ln = rigidbody.angularVelocity.magnitude;

		if (ln < 1f) {
			// reset
			dt = 0f;
			tt = 0f;
			rotating = false;
			
			currentRotation = 0;
			tempRotation = 0f;
			
			angle = 0f;
			
			return;
		}
		
		dt = Vector3.Dot(rigidbody.angularVelocity/ln, transform.up);
		
		// dt is the cosine between the spin axis and up. A magnitude below 0.5 means the axis is
		// tilted more than 60 degrees, so the motion is not counted as a donut.
		if (Mathf.Abs(dt) < 0.5f) {
			
			tt = 0f;
			rotating = false;
			
			currentRotation = 0;
			tempRotation = 0f;
			
			angle = 0f;
		
		} else if (!rotating) {
			
			tt = 0f;
			rotating = true;

			currentRotation = 0;
			tempRotation = 0f;
			
			angle = 0f;
			
			lastTime = Time.time;
			lastPoint = transform.TransformDirection(Vector3.forward);
			lastPoint.y = 0f;
		}
		
		if (rotating) {
			tt = Time.time - lastTime;
			Vector3 currentPoint = transform.TransformDirection(Vector3.forward);
 			currentPoint.y = 0f;

			angle = Vector3.Angle(lastPoint, currentPoint);
			
			// fix reversed angles.
			Vector3 cross = Vector3.Cross(lastPoint, currentPoint);
            // The cross product's y sign gives the turn direction, so turning left and then right
            // cancels out in tempRotation.
            if (cross.y < 0)
                angle *= -1;
			
			tempRotation += angle;
			lastPoint = currentPoint;
			
			currentRotation = (int) (tempRotation / 360f);
			
			if (Mathf.Abs(tempRotation) >= 360f) {
				Debug.Log("Donut one time call");
				totalRotation++;
				tempRotation = 0f;
				currentRotation = 0;
				
				// notify the player
				main.SendMessage("didDonut",SendMessageOptions.DontRequireReceiver);
				
			}
		}
	}
	
	public int getFinalScore() {
		if (Mathf.Abs(currentRotation) > 0)
			totalRotation += Mathf.Abs(currentRotation);
		return totalRotation;
	}
}
