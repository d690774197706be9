using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tiger riding on the car: it plays the animations named in Events (queued from the car's
/// syncTigerEvent RPC) one after another, each for its clip's length.
/// </summary>
public class Tiger : MonoBehaviour
{
	public List<string> Events = new List<string>();

	private float busyUntil;

	void Update()
	{
		if (Events.Count == 0 || Time.time < busyUntil)
			return;
		string eventName = Events[0];
		Events.RemoveAt(0);
		Animation anim = GetComponentInChildren<Animation>();
		if (anim == null)
			return;
		anim.Play(eventName);
		busyUntil = Time.time + anim[eventName].length;
	}
}
