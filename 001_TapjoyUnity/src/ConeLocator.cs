using UnityEngine;

/// <summary>
/// Puts points on the level's ground: GetPointOnMesh casts down from high above the point and, on a
/// hit, moves the point onto the ground and gives the surface normal there.
/// </summary>
public class ConeLocator : MonoBehaviour
{
	public static ConeLocator instance;

	private const float castHeight = 500f;

	void Awake()
	{
		instance = this;
	}

	public bool GetPointOnMesh(ref Vector3 position, ref Vector3 normal)
	{
		RaycastHit hit;
		if (!Physics.Raycast(position + Vector3.up * castHeight, Vector3.down, out hit, castHeight * 2f))
			return false;
		position = hit.point;
		normal = hit.normal;
		return true;
	}
}
