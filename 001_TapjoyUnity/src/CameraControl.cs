using UnityEngine;

/// <summary>
/// The game's camera rig: one view at a time, made by enabling one of the rig's camera scripts and
/// disabling the other. TPS, FST and CRASH look from behind the target car (FST closer, CRASH low
/// at the bumper; DriftCam tilts CRASH while the car spins) at what m_scrSmoothLookAtFromPos is
/// told to look at (nothing: straight ahead; the ball in football). DASH sits inside the car
/// (CamFixTo). PATH keeps the look-at that its caller set up (the path board, the ball). Next
/// cycles TPS, FST, DASH, CRASH; DisableCamera hands the rig to the photo modes and
/// EnableLastCamera takes it back in the view it had.
/// </summary>
public class CameraControl : MonoBehaviour
{
	public enum eCam { TPS, FST, DASH, CRASH, PATH }

	/// <summary>The car the views follow; the scene's selected car when none is given.</summary>
	public Transform Target;
	public eCam m_currCamera = eCam.TPS;
	public CamSmoothLookAtFromPos m_scrSmoothLookAtFromPos;
	private CamFixTo m_scrFixTo;

	private const eCam defaultCamera = eCam.TPS;
	// Distance behind (x) and height (y) of the outside views.
	private static readonly Vector2 tpsOffset = new Vector2(-8.5f, 2f);
	private static readonly Vector2 fstOffset = new Vector2(-5f, 1.5f);
	private static readonly Vector2 crashOffset = new Vector2(-3f, 0.6f);
	// Child of the car the DASH view is fixed to; the car itself when it has none.
	private const string dashPointName = "DashCam";

	private eCam lastCamera;

	void Awake()
	{
		// The rig's camera scripts may sit on this object or below it, enabled or not.
		if (m_scrSmoothLookAtFromPos == null)
			m_scrSmoothLookAtFromPos = utiles.GetComponentBy<CamSmoothLookAtFromPos>(transform);
		if (m_scrFixTo == null)
			m_scrFixTo = utiles.GetComponentBy<CamFixTo>(transform);
	}

	public void SwitchTo(eCam view)
	{
		m_currCamera = view;
		if (Target == null)
		{
			CarMain carMain = FindObjectOfType<CarMain>();
			CarControl selected = carMain != null ? carMain.getSelectedCar() : null;
			if (selected != null)
				Target = selected.transform;
		}

		bool inside = view == eCam.DASH;
		if (m_scrFixTo != null)
		{
			m_scrFixTo.enabled = inside;
			if (inside && Target != null)
			{
				Transform dash = Target.FindChild(dashPointName);
				m_scrFixTo.Pos = dash != null ? dash : Target;
			}
		}

		if (m_scrSmoothLookAtFromPos != null)
		{
			m_scrSmoothLookAtFromPos.enabled = !inside;
			if (!inside && view != eCam.PATH)
			{
				Vector2 offset = view == eCam.FST ? fstOffset : view == eCam.CRASH ? crashOffset : tpsOffset;
				m_scrSmoothLookAtFromPos.pos = Target;
				m_scrSmoothLookAtFromPos.positionZ = offset.x;
				m_scrSmoothLookAtFromPos.positionY = offset.y;
			}
		}
	}

	/// <summary>Applies the current view again, to the Target set since.</summary>
	public void UpdateTarget()
	{
		SwitchTo(m_currCamera);
	}

	public void SwitchToDefaultCam()
	{
		SwitchTo(defaultCamera);
	}

	void SwitchToDashCam()
	{
		SwitchTo(eCam.DASH);
	}

	/// <summary>The look-at script already has its point and target from the caller.</summary>
	void SwitchToPathLook()
	{
		SwitchTo(eCam.PATH);
	}

	/// <summary>Looks from the car at the target the caller gave the look-at script (the ball).</summary>
	void SwitchToPathLook2()
	{
		if (m_scrSmoothLookAtFromPos != null && Target != null)
			m_scrSmoothLookAtFromPos.pos = Target;
		SwitchTo(eCam.PATH);
	}

	void Next()
	{
		switch (m_currCamera)
		{
			case eCam.TPS: SwitchTo(eCam.FST); break;
			case eCam.FST: SwitchTo(eCam.DASH); break;
			case eCam.DASH: SwitchTo(eCam.CRASH); break;
			default: SwitchTo(eCam.TPS); break;
		}
	}

	void DisableCamera()
	{
		lastCamera = m_currCamera;
		if (m_scrSmoothLookAtFromPos != null) m_scrSmoothLookAtFromPos.enabled = false;
		if (m_scrFixTo != null) m_scrFixTo.enabled = false;
		enabled = false;
	}

	void EnableLastCamera()
	{
		enabled = true;
		SwitchTo(lastCamera);
	}
}
