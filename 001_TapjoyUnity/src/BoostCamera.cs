/*
 * Widens the chase camera's field of view while a boost is on, fades in a radial blur, and eases
 * both back afterward. _BoostCamera and _ShakeCam only set flags and animator parameters. Update
 * reads those flags every frame and moves the FOV toward its target at camSpeed degrees per
 * second. On the dash camera the easing is skipped: the FOV jumps straight to inCarFOV. A shake
 * also starts controller rumble, which StopShake ends one second later.
 */
using UnityEngine;

public class BoostCamera : MonoBehaviour
{
    CameraControl cameraControl;
	Camera _theCamera;	
	bool shouldCamBoost = false, shouldCamShake = false;	
	Animator thisAnimator;
	
	/// <summary>
	/// Resting FOV for the outside cameras; a boost eases it up to finalCamFieldValue.
	/// </summary>
	public float originalCamFieldValue = 50.0f;
	public float finalCamFieldValue = 55.0f;
	/// <summary>
	/// Degrees of FOV change per second, used both when widening and when narrowing.
	/// </summary>
	public float camSpeed = 1.0f;
    public float inCarFOV = 60.0f;
	
	CC_RadialBlur blur;
	/// <summary>
	/// Blur is used only when the stored quality exceeds 50, and Start fetches the blur component
	/// only in that case. The default of 50 leaves blur off.
	/// </summary>
	int deviceQuality;
	
    void Start()
    {
		if(_theCamera == null)
			_theCamera = GetComponentInChildren(typeof(Camera)) as Camera;
		
		if(thisAnimator == null)
        	thisAnimator = GetComponentInParent<Animator>();

		if(cameraControl == null)
			cameraControl = transform.parent.parent.gameObject.GetComponent<CameraControl>();	
	
		deviceQuality = EncryptedPlayerPrefs.GetInt("DeviceQuality",50);
		
		if(deviceQuality > 50)
			blur = _theCamera.GetComponent<CC_RadialBlur>();
    }

    bool isDashCam()
    {
        if (cameraControl != null && cameraControl.m_currCamera == Constants.Camera.DASH)
            return true;

        return false;
    }
	
	public void _ShakeCam(bool ff)
	{	
		if(_theCamera == null)
			_theCamera = GetComponentInChildren(typeof(Camera)) as Camera;	
		
		if(cameraControl == null)
			cameraControl = transform.parent.parent.gameObject.GetComponent<CameraControl>();
			
		this.shouldCamShake = ff;
		
		if(thisAnimator != null)
		{
			thisAnimator.SetBool("shaky", this.shouldCamShake);
			thisAnimator.SetBool("distortion",true);
		}
		
		
			// Cancelling first restarts the one-second timer, so repeated shakes extend the rumble
			// instead of cutting it short.
			CancelInvoke("StopShake");
			Invoke("StopShake",1.0f);	
				
			RelayGUIInput.instance.FFB_StartRumble();
	}
	
	public void _BoostCamera(bool ff)
	{
		if(_theCamera == null)
			_theCamera = GetComponentInChildren(typeof(Camera)) as Camera;	
		
		if(cameraControl == null)
			cameraControl = transform.parent.parent.gameObject.GetComponent<CameraControl>();
			
		this.shouldCamBoost = ff;
		
		if(thisAnimator != null)
		{
			thisAnimator.SetBool("shaky", this.shouldCamBoost);
			thisAnimator.SetBool("distortion",true);
		}
	}
	
	/// <summary>
	/// Clears the shake flag and distortion and stops the rumble; the shaky parameter keeps its
	/// last value.
	/// </summary>
	void StopShake()
	{
		shouldCamShake = false;
		thisAnimator.SetBool("distortion", false);
		RelayGUIInput.instance.FFB_StopRumble();
	}
	
    void Update()
    {
		if(!enabled || _theCamera == null)
			return;
		
        if ( shouldCamBoost )
        {
            if (!isDashCam())
            {
              // With FOV at 50 and camSpeed 1, it reaches 55 after about five seconds and is then
              // held there.
              if(_theCamera.fieldOfView < finalCamFieldValue)
				_theCamera.fieldOfView += Time.deltaTime * camSpeed;
			  else
				_theCamera.fieldOfView = finalCamFieldValue;
            }
            else
            {
                if (cameraControl != null && cameraControl.m_currCamera == Constants.Camera.DASH)
                {
                    _theCamera.fieldOfView = inCarFOV;
                }
                else
                {
                    _theCamera.fieldOfView = originalCamFieldValue;
                }
            }

			if(deviceQuality > 50)
			{			
				if(blur.enabled == false)
				{
					blur.enabled = true;
					blur.amount = 0;
				}
				// Blur grows by 0.05 per second of boost, so two seconds of boost gives 0.1.
				blur.amount += Time.deltaTime * 0.05f;
			}
			
			if(shouldCamShake && thisAnimator.enabled == false)
				thisAnimator.enabled = true;
			else if (isDashCam() && thisAnimator.enabled == true)
            {
				thisAnimator.enabled = false;
            }
            else if (!isDashCam() && thisAnimator.enabled == false)
            {
                thisAnimator.enabled = true;
            }
        } else
        {
       		float camFOV = originalCamFieldValue;
            if (cameraControl != null && cameraControl.m_currCamera == Constants.Camera.DASH)
            {
                camFOV = inCarFOV;
            }

			if(deviceQuality > 50)
			{
				// Blur shrinks at the same rate; once it reaches 0 it is switched off and reset.
				if(blur.amount > 0 && blur.enabled)
				{
					blur.amount -= Time.deltaTime * 0.05f;
				} else
				{
					blur.enabled = false;
					blur.amount = 0;
				}
			}
			
			// While the view is still wider than the resting FOV, it eases down on outside cameras
			// and snaps back inside the car.
			if(_theCamera.fieldOfView > camFOV)
			{
                if (!isDashCam())
                {
                    _theCamera.fieldOfView -= Time.deltaTime * camSpeed;
                }
                else
                {
                 _theCamera.fieldOfView = camFOV;
                }
				
				if(shouldCamShake && thisAnimator.enabled == false)
					thisAnimator.enabled = true;
				else if (isDashCam() && thisAnimator.enabled == true)
					thisAnimator.enabled = false;
                else if (!isDashCam() && thisAnimator.enabled == false)
                    thisAnimator.enabled = true;
			} else
			{
				// At or below the target, the FOV is pinned to the resting value for the current
				// camera.
				_theCamera.fieldOfView = originalCamFieldValue;	
 
                if (cameraControl != null && cameraControl.m_currCamera == Constants.Camera.DASH)
                {
                    _theCamera.fieldOfView = inCarFOV;
                }	
	
				if(shouldCamShake && thisAnimator.enabled == false)
					thisAnimator.enabled = true;
				else
					thisAnimator.enabled = false;
			}
		}
    }
}
