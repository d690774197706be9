using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The change-target button of hangout rooms: each click picks the next other player's car as the
/// target, which the camera looks at from behind the own car (in the DASH view the interior's arrow
/// points at it instead); after the last car it goes back to normal. SwitchToNormal drops the
/// target and the camera looks ahead again.
/// </summary>
public class ChangeTarget : MonoBehaviour
{
	public static ChangeTarget instance;

	public NetworkRigidbody Target;

	void Awake()
	{
		instance = this;
	}

	void OnClick()
	{
		List<NetworkRigidbody> others = NetworkRigidbody.all.FindAll(x => x != null && !x.IsMine);
		int next = others.IndexOf(Target) + 1;
		if (next >= others.Count)
		{
			SwitchToNormal();
			return;
		}

		Target = others[next];
		CameraControl cam = FindObjectOfType<CameraControl>();
		if (cam == null)
			return;
		if (cam.m_currCamera == CameraControl.eCam.DASH)
		{
			if (InteriorSwitch.instance != null)
				InteriorSwitch.instance.CallRetarget();
		}
		else if (cam.m_scrSmoothLookAtFromPos != null)
			cam.m_scrSmoothLookAtFromPos.SetTarget(Target.transform);
	}

	public void SwitchToNormal()
	{
		Target = null;
		CameraControl cam = FindObjectOfType<CameraControl>();
		if (cam != null && cam.m_scrSmoothLookAtFromPos != null)
			cam.m_scrSmoothLookAtFromPos.SetTarget(null);
	}
}
