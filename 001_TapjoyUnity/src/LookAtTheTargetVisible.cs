using UnityEngine;

/// <summary>
/// An on-screen marker (the circle over a cone, a goal) that keeps facing the camera viewing it, its
/// target, and shows only while it is in front of that camera.
/// </summary>
public class LookAtTheTargetVisible : MonoBehaviour
{
	public Transform target;

	void Start()
	{
		if (target == null && Camera.main != null)
			target = Camera.main.transform;
	}

	void LateUpdate()
	{
		if (target == null)
			return;
		transform.LookAt(target);
		bool visible = Vector3.Dot(target.forward, transform.position - target.position) > 0;
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.enabled = visible;
	}
}
