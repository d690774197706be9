// Moga gamepad stand-in (RelayMoga): plain state holder, not connected and nothing pressed unless a test sets it.
using UnityEngine;

public class RelayMoga : MonoBehaviour
{
	public static RelayMoga instance;

	public bool connected, mogaFound, isPro;
	public float leftStickX, rightStickX;
	public bool pressedL1, pressedL2, pressedR2, pressedRight;

	void Awake() { instance = this; }
	void OnDestroy() { if (instance == this) instance = null; }
}
