// Reflection camera stand-in (ReflectionCamera): holds the camera it reflects; nothing is rendered.
using UnityEngine;

public class ReflectionCamera : MonoBehaviour
{
	public Camera currentCamera;
}
