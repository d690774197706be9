// NGUI replacement (example script LookAtTarget): turns its object toward the target each frame.
using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
	public Transform target;

	void LateUpdate()
	{
		if (target != null) transform.LookAt(target);
	}
}
