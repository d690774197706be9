using UnityEngine;

/// <summary>
/// Constant values shared by the game's scripts. Camera holds the views of CameraControl that the
/// camera effects check against CameraControl.m_currCamera.
/// </summary>
public static class Constants
{
	public static class Camera
	{
		public const CameraControl.eCam DASH = CameraControl.eCam.DASH;
		public const CameraControl.eCam CRASH = CameraControl.eCam.CRASH;
	}
}
