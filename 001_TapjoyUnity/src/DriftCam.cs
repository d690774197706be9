/*
 * Swings the camera's local yaw toward plus or minus maxAngle while the target car's drift angle
 * is beyond one degree either way, and back to zero otherwise. This only happens on the crash
 * camera; on any other camera the local rotation is zeroed every frame. Also declares a
 * serializable min/max Vector2 pair.
 */
using System;

	[Serializable]
	public class Boundary {
	    public UnityEngine.Vector2 min = UnityEngine.Vector2.zero;
	    public UnityEngine.Vector2 max = UnityEngine.Vector2.zero;
	}

public class DriftCam : UnityEngine.MonoBehaviour {

	public CameraControl camCtrl;

	DetectDonut detectDonut;
	
	public UnityEngine.Vector3 angleAxis;

	public float currentVelocity;
	public float smoothTime = 0.3f;
	public float maxSpeed = 1.0f;
	public float maxSpeedIdle = 1.0f;
	public float maxAngle = 20.0f;
	
	 void Start () 
	{
		
	} 
	
	 void Update () 
	{
        if (camCtrl == null) return;

        angleAxis = transform.localEulerAngles;
	
		if(camCtrl.m_currCamera != Constants.Camera.CRASH)
		{
			angleAxis.x = 0;
			angleAxis.y = 0;
			angleAxis.z = 0;			
			transform.localEulerAngles = angleAxis;			
			return;
		}
		
        if (camCtrl.Target == null) return;
		
				if (detectDonut == null)
					detectDonut = camCtrl.Target.GetComponent<DetectDonut>();
		
				angleAxis.x = 0;
				angleAxis.z = 0;
	
				if(detectDonut.angle > 1)
				{			
					angleAxis.y = UnityEngine.Mathf.SmoothDampAngle(angleAxis.y, maxAngle, ref currentVelocity, smoothTime, maxSpeed, UnityEngine.Time.smoothDeltaTime);			
				} else if(detectDonut.angle < -1)
				{	
					// 360 - maxAngle equals -maxAngle; SmoothDampAngle takes the short way round,
					// so a maxAngle of 20 targets 340.
					angleAxis.y = UnityEngine.Mathf.SmoothDampAngle(angleAxis.y, 360 -  maxAngle, ref currentVelocity, smoothTime, maxSpeed, UnityEngine.Time.smoothDeltaTime);			
				}else
				{	
					angleAxis.y = UnityEngine.Mathf.SmoothDampAngle(angleAxis.y, 0, ref currentVelocity, smoothTime, maxSpeed, UnityEngine.Time.smoothDeltaTime);
				}
	
				transform.localEulerAngles = angleAxis;
	}
}
