using UnityEngine;

/// <summary>
/// Path mode's scorer. path is the path being driven (its children, in order, are the waypoints)
/// and playerTransform the car. A run starts when the car is at the first waypoint; from then
/// duration counts and the car must keep within halfWidth of the line through the waypoints
/// (isInsidePath) and pass them in order. Leaving the line loses the run until the car is back at
/// the start. Meanwhile InitializeSystem gets the current score, and at the last waypoint the final
/// one (x: how close to the line the car kept, 0 to 100; y: the share of waypoints passed), and the
/// next path in paths is unlocked. pathDuration is the time a run should take.
/// </summary>
public class playerFollowPath : MonoBehaviour
{
	public GameObject[] paths;
	public GameObject path;
	public Transform playerTransform;
	public float pathDuration = 20f;
	public float startPathTime;
	public float duration;
	public bool isInsidePath;

	private const float halfWidth = 5f;
	private int nextPoint;
	private bool lost;
	private float closeness;
	private int samples;
	private InitializeSystem system;

	void Update()
	{
		if (path == null || playerTransform == null || path.transform.childCount < 2)
			return;
		Transform line = path.transform;
		Vector3 car = playerTransform.position;
		float off = DistanceToLine(car, line);
		bool onLine = off <= halfWidth;

		if (Near(car, line.GetChild(0)) && (startPathTime <= 0f || lost))
		{
			startPathTime = Time.time;
			nextPoint = 1;
			lost = false;
			closeness = 0f;
			samples = 0;
		}
		if (startPathTime > 0f && !onLine)
			lost = true;
		isInsidePath = onLine && !lost;
		if (startPathTime <= 0f)
			return;
		duration = Time.time - startPathTime;
		if (lost)
			return;

		closeness += 1f - off / halfWidth;
		samples++;
		if (Near(car, line.GetChild(nextPoint)))
			nextPoint++;
		Vector2 score = new Vector2(100f * closeness / samples, 100f * nextPoint / line.childCount);

		if (system == null)
			system = FindObjectOfType<InitializeSystem>();
		if (system == null)
			return;
		if (nextPoint < line.childCount)
		{
			system.showCurrentScore(score);
			return;
		}
		system.showFinalScore(score, path);
		startPathTime = 0f;
		GameObject next = NextPath(false);
		if (next != null)
			system.unlockPath(next);
	}

	/// <summary>Moves on to the next path of paths, after the last one to the first.</summary>
	public void switchToNextPath()
	{
		GameObject next = NextPath(true);
		if (next != null)
			path = next;
		startPathTime = 0f;
		lost = false;
	}

	// The path object (the one with wayPointsPath) of the path after the current one in paths.
	GameObject NextPath(bool wrap)
	{
		if (paths == null || paths.Length == 0)
			return null;
		int current = path != null ? System.Array.IndexOf(paths, path.transform.parent.gameObject) : -1;
		int index = current + 1;
		if (index >= paths.Length)
		{
			if (!wrap)
				return null;
			index = 0;
		}
		wayPointsPath found = paths[index].GetComponentInChildren<wayPointsPath>(true);
		return found != null ? found.gameObject : null;
	}

	static bool Near(Vector3 point, Transform waypoint)
	{
		return (point - waypoint.position).magnitude <= halfWidth;
	}

	// Distance from the point to the nearest segment between consecutive waypoints.
	static float DistanceToLine(Vector3 point, Transform line)
	{
		float best = float.PositiveInfinity;
		for (int i = 1; i < line.childCount; i++)
		{
			Vector3 a = line.GetChild(i - 1).position, b = line.GetChild(i).position;
			Vector3 ab = b - a;
			float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(point - a, ab) / ab.sqrMagnitude) : 0f;
			best = Mathf.Min(best, (point - (a + ab * t)).magnitude);
		}
		return best;
	}
}
