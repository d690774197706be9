// Gesture kit stand-in (FingerGestures): plain holder of the fingers on the screen, fed by the host or a test; nothing is read from a device and nothing happens by itself.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public enum FingerPhase { Began, Moved }

	public class Finger
	{
		public int Index;
		public FingerPhase Phase;
		public Vector2 Position, PreviousPosition, DeltaPosition;
	}

	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);

	public static FingerGestures Instance;
	// The fingers touching the screen, in the order they went down.
	public static List<Finger> Touches = new List<Finger>();
	public static event FingerDownEventHandler OnFingerDown;

	void Awake() { Instance = this; }
	void OnDestroy() { if (Instance == this) Instance = null; }

	// Feed: a finger goes down at pos; it joins Touches and OnFingerDown is raised.
	public static Finger FingerDown(int fingerIndex, Vector2 pos)
	{
		FingerUp(fingerIndex);
		var finger = new Finger { Index = fingerIndex, Phase = FingerPhase.Began, Position = pos, PreviousPosition = pos };
		Touches.Add(finger);
		if (OnFingerDown != null) OnFingerDown(fingerIndex, pos);
		return finger;
	}

	// Feed: a finger that is down moves to pos.
	public static void FingerMove(int fingerIndex, Vector2 pos)
	{
		Finger finger = Touches.Find(f => f.Index == fingerIndex);
		if (finger == null) return;
		finger.PreviousPosition = finger.Position;
		finger.Position = pos;
		finger.DeltaPosition = pos - finger.PreviousPosition;
		finger.Phase = FingerPhase.Moved;
	}

	// Feed: a finger leaves the screen.
	public static void FingerUp(int fingerIndex) { Touches.RemoveAll(f => f.Index == fingerIndex); }

	// Feed: a tap or long press recognised on target; each enabled toolbox component there receives it
	// through its RaiseTap / RaiseLongPress (int fingerIndex, Vector2 fingerPos).
	public static void Tap(GameObject target, int fingerIndex, Vector2 pos) { Raise(target, "RaiseTap", fingerIndex, pos); }
	public static void LongPress(GameObject target, int fingerIndex, Vector2 pos) { Raise(target, "RaiseLongPress", fingerIndex, pos); }

	static void Raise(GameObject target, string method, int fingerIndex, Vector2 pos)
	{
		foreach (TBComponent component in target.GetComponents<TBComponent>())
		{
			if (!component.enabled) continue;
			MethodInfo m = component.GetType().GetMethod(method, new[] { typeof(int), typeof(Vector2) });
			if (m != null) m.Invoke(component, new object[] { fingerIndex, pos });
		}
	}
}
