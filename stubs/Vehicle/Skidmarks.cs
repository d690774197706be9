// Vehicle stand-in (Edy's Vehicle Physics): plain state holder, draws nothing.
// Skidmarks keeps the marks added, each linked to the one before it in its strip, in a ring.
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
	struct Mark { public Vector3 position, normal; public float intensity, width; public int previous; }

	const int MaxMarks = 1024;
	readonly Mark[] marks = new Mark[MaxMarks];
	int next;

	/// <summary>Adds a mark joined to lastIndex (-1 starts a new strip) and returns its index.</summary>
	public int AddSkidMark(Vector3 position, Vector3 normal, float intensity, float width, int lastIndex)
	{
		int index = next;
		marks[index] = new Mark { position = position, normal = normal, intensity = Mathf.Clamp01(intensity), width = width, previous = lastIndex };
		next = (next + 1) % MaxMarks;
		return index;
	}
}
