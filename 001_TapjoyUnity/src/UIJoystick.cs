using UnityEngine;

/// <summary>
/// On-screen stick: dragging moves the thumb within radius pixels of the centre, and position is
/// that offset over radius (-1 to 1 on each axis). Letting go puts the thumb back in the centre.
/// </summary>
public class UIJoystick : MonoBehaviour
{
	public Transform target;
	public float radius = 60f;
	public Vector2 position;

	Vector2 offset;

	void OnPress(bool pressed)
	{
		if (!pressed)
			Move(Vector2.zero);
	}

	void OnDrag(Vector2 delta)
	{
		Move(offset + delta);
	}

	void Move(Vector2 newOffset)
	{
		if (newOffset.magnitude > radius)
			newOffset = newOffset.normalized * radius;
		offset = newOffset;
		position = radius > 0f ? offset / radius : Vector2.zero;
		if (target != null)
			target.localPosition = new Vector3(offset.x, offset.y, target.localPosition.z);
	}
}
