using UnityEngine;

/// <summary>
/// A timed run between a start and a finish line: the RaceEnterTrigger and RaceExitTrigger under
/// this object report the driven car (Cars[0] of carMain), Enter starts the clock and Exit stops
/// it, keeping the time of the run in lastTime.
/// </summary>
public class RaceManager : MonoBehaviour
{
	public CarMain carMain;
	public float lastTime;

	private float startTime;
	private bool running;

	void Awake()
	{
		if (carMain == null)
			carMain = FindObjectOfType<CarMain>();
		foreach (RaceEnterTrigger trigger in GetComponentsInChildren<RaceEnterTrigger>(true))
			trigger.rm = this;
		foreach (RaceExitTrigger trigger in GetComponentsInChildren<RaceExitTrigger>(true))
			trigger.rm = this;
	}

	public void Enter()
	{
		startTime = Time.time;
		running = true;
	}

	public void Exit()
	{
		if (!running)
			return;
		running = false;
		lastTime = Time.time - startTime;
		Debug.Log("Race time: " + lastTime);
	}
}
