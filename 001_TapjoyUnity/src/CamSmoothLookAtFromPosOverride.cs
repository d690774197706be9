/*
 * On start, copies this component's damping and camera offsets into the look-at camera of
 * whichever mode controller is enabled and has this object as its player car. The modes are
 * checked in order: multiplayer time trial, then time trial, then free mode. Only the first match
 * is written, and if none matches nothing changes.
 */
using UnityEngine;

public class CamSmoothLookAtFromPosOverride : MonoBehaviour {
	
	/// <summary>
	/// These values are pushed only once, in Start, so editing them later has no effect.
	/// </summary>
	public float Damping = 6.0f;
	public float PositionZ = -8.5f;
	public float PositionY = 2.0f;

	void Start(){
		if (InitializeMultiplayerTimeTrialMode.instance != null && InitializeMultiplayerTimeTrialMode.instance.enabled == true &&
			    InitializeMultiplayerTimeTrialMode.instance.PlayerCar == this.gameObject)
		{
			InitializeMultiplayerTimeTrialMode.instance.camLookAt.damping = Damping;
			InitializeMultiplayerTimeTrialMode.instance.camLookAt.positionZ = PositionZ;
			InitializeMultiplayerTimeTrialMode.instance.camLookAt.positionY = PositionY;
		}
		else if (InitializeTimeTrialMode.instance != null && InitializeTimeTrialMode.instance.enabled == true &&
			    InitializeTimeTrialMode.instance.playerCar == this.gameObject)
		{
			InitializeTimeTrialMode.instance.camLookAt.damping = Damping;
			InitializeTimeTrialMode.instance.camLookAt.positionZ = PositionZ;
			InitializeTimeTrialMode.instance.camLookAt.positionY = PositionY;
		}
		else if (InitializeFreeMode.instance != null && InitializeFreeMode.instance.enabled == true &&
			    InitializeFreeMode.instance.playerCar == this.gameObject)
		{
			InitializeFreeMode.instance.camLookAt.damping = Damping;
			InitializeFreeMode.instance.camLookAt.positionZ = PositionZ;
			InitializeFreeMode.instance.camLookAt.positionY = PositionY;
		}
	}
}
