// Racing AI (RacingAI replacement): from the car's transform and speed, steers toward a point ahead on the racing line, throttles, brakes before sharp bends and tracks progress and laps along the line; no physics.
using UnityEngine;

public class ProRacingAI : MonoBehaviour
{
	// What the AI asks of the car, each from 0 to 1 (steering from -1, full left, to 1, full right).
	public class InputParameters
	{
		public float throttle;
		public float brake;
		public float steering;
		public float handBreak;
	}

	// How far round the line the car is, 0 to 1 from the first point of the line.
	public float trackPercentage;
	// Laps completed; -1 while a car that started behind the line's first point has not crossed it.
	public int lapNumber;

	const float FullLockAngle = 30f;                    // degrees off the target at which steering is full
	const float LookAhead = 8f, LookAheadTime = 0.6f;   // the target: metres ahead, plus this many seconds of travel
	const float BrakeLookTime = 2f;                     // the bend braked for: this many seconds of travel past the target
	const float TopSpeed = 45f, CornerSpeed = 10f;      // speed allowed (m/s) on the straight and at a right-angle bend
	const float BrakeRange = 5f;                        // m/s over the allowed speed for full brake

	Rigidbody body;
	Transform car;
	BaseRacingLine line;
	bool placed;
	Vector3 target;

	// Binds the AI to the car's body; progress is measured from the first input on.
	public void Init(Rigidbody body)
	{
		this.body = body;
		car = body != null ? body.transform : transform;
		placed = false;
		lapNumber = 0;
		trackPercentage = 0;
	}

	// Fills p with the input that keeps the car on the racing line, and updates the progress.
	// Without a racing line in the scene the car is given no input.
	public void GetInput(InputParameters p)
	{
		if (car == null) Init(body);
		if (!Line())
		{
			p.throttle = p.brake = p.steering = p.handBreak = 0f;
			return;
		}
		Vector3 position = car.position;
		float speed = body != null ? body.velocity.magnitude : 0f;

		float t = line.ProgressAt(position);
		if (!placed)
		{
			placed = true;
			lapNumber = t > 0.5f ? -1 : 0;
		}
		else if (trackPercentage > 0.75f && t < 0.25f) lapNumber++;
		else if (trackPercentage < 0.25f && t > 0.75f) lapNumber--;
		trackPercentage = t;

		float ahead = LookAhead + speed * LookAheadTime;
		target = line.PointAt(t + ahead / line.length);
		Vector3 forward = Flat(car.forward), toTarget = Flat(target - position);
		float angle = Vector3.Angle(forward, toTarget);
		float side = Vector3.Cross(forward, toTarget).y;
		p.steering = Mathf.Clamp((side < 0 ? -angle : angle) / FullLockAngle, -1f, 1f);

		Vector3 bend = line.PointAt(t + (ahead + speed * BrakeLookTime) / line.length);
		float allowed = Mathf.Lerp(TopSpeed, CornerSpeed, Vector3.Angle(forward, Flat(bend - position)) / 90f);
		if (speed > allowed)
		{
			p.throttle = 0f;
			p.brake = Mathf.Clamp01((speed - allowed) / BrakeRange);
		}
		else
		{
			p.throttle = 1f;
			p.brake = 0f;
		}
		p.handBreak = angle > 75f && speed > CornerSpeed ? 1f : 0f;
	}

	// Gizmos of the racing line and of the point the car steers toward.
	public void Draw()
	{
		if (!Line()) return;
		Gizmos.color = Color.yellow;
		const int pieces = 100;
		for (int i = 0; i < pieces; i++) Gizmos.DrawLine(line.PointAt((float)i / pieces), line.PointAt((float)(i + 1) / pieces));
		if (car == null) return;
		Gizmos.color = Color.red;
		Gizmos.DrawLine(car.position, target);
		Gizmos.DrawWireSphere(target, 1f);
	}

	// The scene's racing line, found once it exists; false while there is none to follow.
	bool Line()
	{
		if (line == null) line = FindObjectOfType<BaseRacingLine>();
		return line != null && line.Build();
	}

	static Vector3 Flat(Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}
}
