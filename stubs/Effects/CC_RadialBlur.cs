// Radial blur image effect stand-in (CC_RadialBlur): holds the amount set; nothing is rendered.
using UnityEngine;

public class CC_RadialBlur : MonoBehaviour
{
	public float amount;
}
