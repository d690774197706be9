using UnityEngine;

/// <summary>
/// On-screen steering wheel: dragging sideways turns the wheel up to maxAngle degrees either way,
/// and position.x is the turn over maxAngle (-1 full left to 1 full right). Letting go centres it.
/// </summary>
public class UISteering : MonoBehaviour
{
	public Transform wheel;
	public float maxAngle = 90f;
	// Degrees turned for each pixel dragged.
	const float degreesPerPixel = 1f;
	public Vector2 position;

	float angle;

	void OnPress(bool pressed)
	{
		if (!pressed)
			Turn(0f);
	}

	void OnDrag(Vector2 delta)
	{
		Turn(angle + delta.x * degreesPerPixel);
	}

	void Turn(float newAngle)
	{
		angle = Mathf.Clamp(newAngle, -maxAngle, maxAngle);
		position = new Vector2(maxAngle > 0f ? angle / maxAngle : 0f, 0f);
		if (wheel != null)
			wheel.localRotation = Quaternion.Euler(0f, 0f, -angle);
	}
}
