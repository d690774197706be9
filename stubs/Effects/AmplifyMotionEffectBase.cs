// Motion blur stand-in (AmplifyMotionEffectBase): keeps the objects registered for motion blur; nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

public static class AmplifyMotionEffectBase
{
	public static List<GameObject> registered = new List<GameObject>();

	public static void TryRegister(GameObject obj, bool includeChildren = false, bool autoRegister = false)
	{
		if (obj != null && !registered.Contains(obj)) registered.Add(obj);
	}
}
