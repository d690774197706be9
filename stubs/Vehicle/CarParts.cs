// Vehicle stand-in (Edy's Vehicle Physics): plain state holders, simulate nothing.
// CarSettings (traction axle, traction control), CarSound (engine rpm) and CarExternalInput, the
// base of scripts that drive a CarControl from outside.
using UnityEngine;

public class CarSettings : MonoBehaviour
{
	/// <summary>Driven axle codes; the game toggles tractionAxle between rear (1) and four-wheel (2).</summary>
	public static class TractionAxle
	{
		public const int RearWheelDrive = 1;
	}

	public int tractionAxle = TractionAxle.RearWheelDrive;
	public bool tc;
}

public class CarSound : MonoBehaviour
{
	public float engineRPM;
}

public class CarExternalInput : MonoBehaviour
{
	protected CarControl m_CarControl;
}
