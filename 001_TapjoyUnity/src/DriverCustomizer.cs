using UnityEngine;

/// <summary>
/// The driver's look in the garage; the body texture chosen is saved like the helmet's.
/// </summary>
public class DriverCustomizer : MonoBehaviour
{
	public static string DriverBodyTexture
	{
		get
		{
			return PlayerPrefsWrapper.GetString("driver_body_texture", "standardbody");
		}
	}
}
