using UnityEngine;

/// <summary>
/// The garage camera: turns around the car while the player drags, unless rotating is held off
/// for DisableRotating more seconds.
/// </summary>
public class CameraRotate : MonoBehaviour
{
	public static CameraRotate instance;

	public GameObject cameraObject;
	public GameObject gui;
	public float DisableRotating;
	public float speed = 0.3f;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if (DisableRotating > 0f)
		{
			DisableRotating -= Time.deltaTime;
			return;
		}
		float drag = Input.GetAxis("Mouse X");
		if (drag != 0f)
			transform.Rotate(0f, drag * speed * 360f * Time.deltaTime, 0f);
	}

	/// <summary>
	/// Hides the garage's own buttons while a menu screen is up.
	/// </summary>
	public void DisableGUI()
	{
		if (gui != null)
			gui.SetActive(false);
	}
}
