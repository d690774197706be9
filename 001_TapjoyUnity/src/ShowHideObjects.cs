/*
 * Shows a group of objects for a limited time. OnMouseDown hides the main button collider,
 * activates allObjects and records the real time. Update hides the group again and restores the
 * button once showDuration has passed; with enableOnStart, the group opens at Start.
 */
using UnityEngine;

public class ShowHideObjects : MonoBehaviour {
	
	public GameObject mainButtonCollider;
	public GameObject[] allObjects;
	public bool enableOnStart = false;
	public float showDuration = 5.0f;
	
	float lastTime = 0.0f;
	bool mouseWasDown = false;

	// Use this for initialization
	void Start () {
		
		foreach (GameObject go in allObjects)
		{
			go.SetActiveRecursively(enableOnStart);
		}
		
		if (enableOnStart)
			OnMouseDown();
	}
	
	// Update is called once per frame
	void Update () {
	
		if (mouseWasDown)
		{
			float timeSinceStart = Time.realtimeSinceStartup;
			
			float timeDiff = timeSinceStart - lastTime;
			
			// Uses unscaled real time, so a paused time scale does not delay hiding. With a
			// showDuration of 5 and a press at 10.0 s, the group hides on the first frame after
			// 15.0 s.
			if (timeDiff > showDuration) {
				foreach (GameObject go in allObjects)
				{
					go.SetActiveRecursively(false);
				}
				mouseWasDown = false;
				mainButtonCollider.SetActiveRecursively(true);
				lastTime = Time.realtimeSinceStartup;
			}
			
		}
		
	}
	
	public void OnMouseDown()
	{
		lastTime = Time.realtimeSinceStartup;
		
		mainButtonCollider.SetActiveRecursively(false);
		
		mouseWasDown = true;
		foreach (GameObject go in allObjects)
		{
			go.SetActiveRecursively(true);
		}
	}
	
}
