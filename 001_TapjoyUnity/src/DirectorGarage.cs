/*
 * Drives a garage camera view. Open raises interior detail, resets effects, records the camera's
 * local z and hides the garage car's "Startupobjects" children. Close stops any recording, then
 * reverses each of those steps. ZoomIn and ZoomOut move the camera along local z in equal steps
 * between maxZoomOut and maxZoomIn, so Open must run first to supply the camera. The two effect
 * toggles flip a filter and swap the icons on the matching button, and OnDestroy runs Close and
 * then reactivates the enableGui objects.
 */
using UnityEngine;

public class DirectorGarage : MonoBehaviour
{
	private static DirectorGarage _instance;
	/// <summary>
	/// Finds the scene's instance on first access and caches it; Unity's overloaded null check also
	/// starts a new search once the cached object has been destroyed.
	/// </summary>
	public static DirectorGarage instance
	{
		get
		{
			if (_instance == null) {
				_instance = FindObjectOfType<DirectorGarage> (); 
			}
			return _instance;
		}
	}

	public GameObject effectsPanel;
	public GameObject[] defaultEffects;
	private bool snapShotMode = false;
	public bool SnapShotMode { get{ return snapShotMode;} set{ snapShotMode = value;} }
	private bool focusToggled;
	private bool blurToggled;

	private Transform targetCam;
	public GameObject[] enableGui;
	
	private float lastZ;
	/// <summary>
	/// Bounds on the camera's local z: maxZoomIn is the nearest (largest) value and maxZoomOut the
	/// farthest, and the Mathf.Clamp calls below take maxZoomOut as the minimum and maxZoomIn as
	/// the maximum.
	/// </summary>
	public float maxZoomIn;
	public float maxZoomOut = -25;
	public int steps = 10;
	
	void OnDestroy ()
	{
		Close();
		foreach (GameObject obj in enableGui) 
		{
			obj.SetActive(true);
		}
		snapShotMode = false;
	}
	
	private void FocusClicked ()
	{
		
		focusToggled = !focusToggled;
		EffectsManager.instance.ToggleFilter (3, focusToggled);
		// The button shows its "icon_d" child while the filter is on and its "icon" child while it
		// is off.
		utiles.findChildByName (defaultEffects [0], "icon_d", false).SetActive (focusToggled);
		utiles.findChildByName (defaultEffects [0], "icon", false).SetActive (!focusToggled);
	}
	
	private void BlurClicked ()
	{
		
		blurToggled = !blurToggled;
		EffectsManager.instance.ToggleFilter (8, blurToggled);
		utiles.findChildByName (defaultEffects [1], "icon_d", false).SetActive (blurToggled);
		utiles.findChildByName (defaultEffects [1], "icon", false).SetActive (!blurToggled);
	}
	
	private void HideAllControls ()
	{
		effectsPanel.SetActive (false);
		foreach (GameObject obj in defaultEffects) {
			obj.SetActive (false);
		}
	}

	private void ShowAllControls ()
	{
		effectsPanel.SetActive (true);
		foreach (GameObject obj in defaultEffects) {
			obj.SetActive (true);
		}
	}

	public void Open ()
	{
		
		if (InteriorSwitch.instance != null) {
			
			InteriorSwitch.instance.EnableHighRes ();
		}
		
		if (EffectsManager.instance != null) {
			EffectsManager.instance.ResetAll ();
		}
		
		if (CameraRotate.instance != null) {
			
			// targetCam is only set here, so ZoomIn and ZoomOut need CameraRotate to have been
			// present when Open ran.
			targetCam = CameraRotate.instance.cameraObject.transform;
			lastZ = targetCam.localPosition.z;
		}
		
		if (CarInformations.garageCar != null) {
			
			utiles.enableChildrenByName (CarInformations.garageCar.transform, false, "Startupobjects");
		}
	}
	
	public void Close ()
	{
		
		EveryplayManager.StopRecord ();
		if (EffectsManager.instance != null) {
			EffectsManager.instance.ResetAll ();
		}
		
		if (InteriorSwitch.instance != null) {
			
			InteriorSwitch.instance.DisableHighRes ();
		}
		if (targetCam != null) {
			
			targetCam.localPosition = new Vector3 (targetCam.localPosition.x, targetCam.localPosition.y, lastZ);
		}
		// Cleared so that a second Close, such as the one OnDestroy makes after an explicit Close,
		// does not move the camera again.
		targetCam = null;
		if (CarInformations.garageCar != null) {
			
			utiles.enableChildrenByName (CarInformations.garageCar.transform, true, "Startupobjects");
		}
	}
	
	public void ZoomIn ()
	{
		
		float zposition = targetCam.localPosition.z;
		// With the defaults 0 and -25 and 10 steps, each press moves 2.5 units, e.g. from -25 to
		// -22.5; the clamp keeps the last step from passing maxZoomIn.
		float step = Mathf.Abs (maxZoomIn - maxZoomOut) / steps;
		if (zposition < maxZoomIn) {
			zposition += step;
			targetCam.localPosition = new Vector3 (targetCam.localPosition.x, targetCam.localPosition.y, Mathf.Clamp (zposition, maxZoomOut, maxZoomIn));
		} else {
			
			targetCam.localPosition = new Vector3 (targetCam.localPosition.x, targetCam.localPosition.y, maxZoomIn);
		}
	}
	
	public void ZoomOut ()
	{
		
		float zposition = targetCam.localPosition.z;
		float step = Mathf.Abs (maxZoomIn - maxZoomOut) / steps;
		if (zposition > maxZoomOut) {
			zposition -= step;
			targetCam.localPosition = new Vector3 (targetCam.localPosition.x, targetCam.localPosition.y, Mathf.Clamp (zposition, maxZoomOut, maxZoomIn));
		} else {
			
			targetCam.localPosition = new Vector3 (targetCam.localPosition.x, targetCam.localPosition.y, maxZoomOut);
		}
	}

}
