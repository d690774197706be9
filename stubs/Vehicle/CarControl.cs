// Vehicle stand-in (Edy's Vehicle Physics): plain state holder, simulates nothing.
// CarControl holds the driver's inputs, the switches the game added (horn, flag, lights, siren,
// hazards, stability) and the contact flags the physics would report; nothing reads them here.
using UnityEngine;

public enum CarType { RWD }

/// <summary>Grip of one direction of the tyres; a value type, so each car keeps its own.</summary>
public struct CarWheelFriction
{
	public float grip;
}

public class CarControl : MonoBehaviour
{
	public CarWheel WheelFL, WheelFR, WheelRL, WheelRR;

	public float steerInput, motorInput, brakeInput, handbrakeInput;
	// 1 forward, 0 neutral, -1 reverse: a car starts in forward gear.
	public int gearInput = 1;
	public float steerMax = 45f;

	public bool honkHorn, flagOut, lightsOn, sirenOn, hazardsOn;
	public bool readUserInput = true;
	public bool serviceMode;
	public CarType carType;

	public bool enableStability;
	public float stableValue = 1f;

	// No physics: the car stands on its four wheels until someone says otherwise.
	public bool grounded = true, isOnGround = true;
	public bool wheelFlOnGround = true, wheelFrOnGround = true, wheelRlOnGround = true, wheelRrOnGround = true;

	public CarWheelFriction ForwardWheelFriction = new CarWheelFriction { grip = 1f };
	public CarWheelFriction SidewaysWheelFriction = new CarWheelFriction { grip = 1f };

	/// <summary>The centre of mass belongs to the physics, which is not simulated: nothing to apply.</summary>
	public void FixCenterOfMass() { }

	/// <summary>Steer angle of the front left wheel in degrees: the input times the maximum angle.</summary>
	public float getSteerL() { return steerInput * steerMax; }

	/// <summary>Steer angle of the front right wheel; both wheels turn alike here.</summary>
	public float getSteerR() { return steerInput * steerMax; }
}
