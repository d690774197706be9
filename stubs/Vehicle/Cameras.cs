// Vehicle stand-in (Edy's Vehicle Physics): camera scripts as plain state holders; nothing moves.
using UnityEngine;

/// <summary>Camera that would look at a target from a position behind it; keeps the settings and target.</summary>
public class CamSmoothLookAtFromPos : MonoBehaviour
{
	public Transform pos;
	public float damping, positionZ, positionY;

	Transform target;

	public void SetTarget(Transform newTarget) { target = newTarget; }
}

/// <summary>Camera fixed to a point of the car (the interior view) while enabled.</summary>
public class CamFixTo : MonoBehaviour
{
	public Transform Pos;
}
