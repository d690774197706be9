// iTween replacement (Tween): MoveTo and Stop, driven by the frame loop; a tween is an iTween component on its object that moves it in Update by Time.deltaTime, then sends oncomplete and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	// Linear is the only ease and none the only loop the game asks for, so a tween runs once, at an even pace.
	public enum EaseType { linear }
	public enum LoopType { none }

	Vector3 from, to;
	float time, delay, elapsed;
	bool isLocal, running;
	string onComplete;
	GameObject onCompleteTarget;

	// Moves target to args["position"] over args["time"] seconds (default 1) after args["delay"]
	// seconds, in local space when args["islocal"]; then sends args["oncomplete"] to
	// args["oncompletetarget"] (default the moved object).
	public static void MoveTo(GameObject target, Hashtable args)
	{
		args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		var tween = target.AddComponent<iTween>();
		tween.to = (Vector3)args["position"];
		tween.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
		tween.onComplete = args["oncomplete"] as string;
		tween.onCompleteTarget = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
	}

	// Stops every running tween: none of them moves further or sends its oncomplete.
	public static void Stop()
	{
		foreach (iTween tween in FindObjectsOfType<iTween>())
		{
			tween.enabled = false;
			Destroy(tween);
		}
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!running)
		{
			running = true;
			from = isLocal ? transform.localPosition : transform.position;
		}
		float k = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
		Vector3 p = Vector3.Lerp(from, to, k);
		if (isLocal) transform.localPosition = p; else transform.position = p;
		if (k < 1f) return;
		enabled = false;
		Destroy(this);
		if (!string.IsNullOrEmpty(onComplete) && onCompleteTarget != null)
			onCompleteTarget.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
	}
}
