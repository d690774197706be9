// Distortion effect camera stand-in (DistortionMobileCamera): holds the camera it follows; nothing is rendered.
using UnityEngine;

public class DistortionMobileCamera : MonoBehaviour
{
	public Camera mainCamera;
}
