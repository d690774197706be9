// Depth of field image effect stand-in (DepthOfFieldScatter): holds the focal length set; nothing is rendered.
using UnityEngine;

public class DepthOfFieldScatter : MonoBehaviour
{
	public float focalLength;
}
