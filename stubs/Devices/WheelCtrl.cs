// Racing wheel stand-in (WheelCtrl): plain state holder, no wheel is connected unless a test sets connected; reads give back what was set.
using UnityEngine;

public class WheelCtrl : MonoBehaviour
{
	// One read of the wheel: axes in -1..1 or 0..1, buttons held or not.
	public struct InputValue
	{
		public float steering, accelerator, brake;
		public bool paddleLeft, paddleRight, sp, flash, pit, scroll, radio, water, wiper, r3, l3;
	}

	// Force feedback: keeps the last force asked for and whether the constant force plays.
	public class ForceFeedback
	{
		public float forceCoordinate;
		public int constantForce;
		public bool constantForcePlaying;

		public void SetForceCoordinate(float value) { forceCoordinate = value; }
		public void PlayConstantForce(int value) { constantForce = value; constantForcePlaying = true; }
		public void StopConstantForce() { constantForcePlaying = false; }
	}

	static WheelCtrl current;

	public bool connected;
	public InputValue input;
	public ForceFeedback dinput = new ForceFeedback();

	// The wheel component of the scene, or null when there is none.
	public static WheelCtrl instance() { return current; }

	void Awake() { current = this; }
	void OnDestroy() { if (current == this) current = null; }

	public bool IsConnected() { return connected; }
	public void GetInputValue(ref InputValue value) { value = input; }
}
