using UnityEngine;

/// <summary>
/// Calls the eagle to land on the car once it has stayed still long enough, and sends it away when
/// the car moves.
/// </summary>
public class EagleCall : MonoBehaviour {
	public float MoveThreshold = 0.1f;
	public float StayTime = 5; // seconds
	
	private Eagle eagle;
	private float underThresholdTime;
	Vector3 lastPos = Vector3.zero;
	
	float moveAmount = 0;
	
	bool eagleIsComming;
	
	float startTime;
	
	float elapse = 2;
	
	
	bool firstSit = false;
	// Use this for initialization
	void Start () {
		eagle = FindObjectOfType(typeof(Eagle)) as Eagle;
		if(eagle == null) {
			enabled = false; // no eagle, doesn't need this script
		}
		
		startTime = Time.timeSinceLevelLoad;
	}
	
	void onEagleLand()
	{	
		// Parenting makes the eagle ride with the car.
		eagle.transform.parent = this.transform;
		if (!firstSit)
		{
			GameObject.Find("MAIN").SendMessage("EagleSits", SendMessageOptions.DontRequireReceiver);
			firstSit = true;
		}
		
	}
	// Update is called once per frame
	void Update () {
		// Checks run once per second, so underThresholdTime counts seconds and StayTime is in
		// seconds.
		elapse += Time.deltaTime;
		if(elapse < 1) // 1s
			return;
		elapse = 0;
		if(Time.timeSinceLevelLoad - startTime < 10) // not 10s still, don't do this
			return;
		
		Vector3 newMove = transform.position - lastPos;
		lastPos = transform.position;
		
		// Movement adds up across checks, so small drifts still pass the threshold over time.
		moveAmount += newMove.magnitude;
		
		if(moveAmount > MoveThreshold) {
			
			// it moved, eagle take off!
			if(eagleIsComming) {
				eagle.TakeOff();
				eagleIsComming = false;
				eagle.OnLand -= onEagleLand;
				eagle.transform.parent = null;
			}
			
			moveAmount = 0;
			underThresholdTime = 0;
			return;
		}
		
		underThresholdTime ++; // it's not moving, just stay here, count the time ...
		
		if(underThresholdTime < StayTime)
			return; // not time yet ...
		
		// it's time to call it!
		if(eagleIsComming) // already called, without move, so nothing rather be done
			return;
		
		eagleIsComming = true;
		Vector3 position = utiles.findChildByName<Transform>(transform, "Falconsit", false).position;
		// The collider is turned off before the eagle flies in.
		eagle.collider.enabled = false; // otherwise, eagle might be stolen!
		eagle.OnLand +=onEagleLand;
		eagle.ComeTo( position );
	}
}
