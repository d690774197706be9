// Motion stick stand-in (motionsStick): plain state holder, no force is active unless a test sets one by name.
using System.Collections.Generic;
using UnityEngine;

public class motionsStick : MonoBehaviour
{
	static Dictionary<string, Vector2> activeForces = new Dictionary<string, Vector2>();

	// For a test or the host: the named direction or action is pushed with this force until cleared.
	public static void setForce(string name, Vector2 force) { activeForces[name] = force; }
	public static void clearForce(string name) { activeForces.Remove(name); }

	public static bool getForceActive(string name, ref Vector2 force)
	{
		Vector2 value;
		if (!activeForces.TryGetValue(name, out value)) return false;
		force = value;
		return true;
	}
}
