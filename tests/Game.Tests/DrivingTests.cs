/*
 * Drives the game through its test host to check how player input, the boost buttons and the car's
 * own scripts behave. Many tests start from Drive, which boots once, loads the free-roam level,
 * waits out its intro and returns the MAIN object; PlayerCar then reaches the player's CarControl
 * from it. Other tests boot and spawn a bare car with Car or Parked. Input comes from keys held
 * through Hold, from SendMessage calls to widgets and scripts, or from host commands such as
 * click, hold and key, and EngineLoop advances a frame or a number of seconds between steps.
 * PlayerPrefs values written before Drive decide the control scheme and the stocks each level
 * starts with.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Area A5: the player's input reaches the car, the boosts spend their stock, the car's scripts react.</summary>
public class DrivingTests : GameTest
{
	/// <summary>
	/// CarVisuals.tyreBurstable is static, so a value switched on during one test would carry into
	/// the next; it is cleared before the base teardown runs.
	/// </summary>
	public override void Dispose()
	{
		CarVisuals.tyreBurstable = false;
		base.Dispose();
	}

	// The free-roam level after its intro, when the controls are on.
	static GameObject Drive(string controlType = null)
	{
		// Boots only when no _Boot object exists yet, so a test that has already booted and
		// changed settings through the menus keeps that state.
		if (GameObject.Find("_Boot") == null)
			Host.Boot();
		// Both prefs are written before the load command. A null controlType leaves the saved
		// scheme as it is, which the pad-settings test relies on.
		PlayerPrefsWrapper.SetString("gameLogicType", "free");
		if (controlType != null)
			PlayerPrefsWrapper.SetString("ControlType", controlType);
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		// Thirteen seconds of frames cover the level's intro; the assertion after it fails the
		// test early if the controls are still off by then.
		EngineLoop.Run(13f);
		GameObject main = GameObject.Find("MAIN");
		Assert.True(main.GetComponent<RelayGUIInput>().enableControls);
		return main;
	}

	/// <summary>
	/// Reaches the car through the InitializeFreeMode component on MAIN, so it serves free-mode
	/// levels only; the time-trial test reads InitializeTimeTrialMode instead.
	/// </summary>
	static CarControl PlayerCar(GameObject main)
	{
		return main.GetComponent<InitializeFreeMode>().playerCar.GetComponent<CarControl>();
	}

	// A car spawned as InitializeFreeMode spawns it (in the garage, after Host.Boot).
	static GameObject Car()
	{
		// Clones the LandCruiser prefab from Resources at the prefab's own position. Callers boot
		// first, and nothing here ties the car to a level's game logic.
		return (GameObject)Object.Instantiate(Resources.Load("LandCruiser"));
	}

	// Plays the physics' part: the car yaws at this rate each physics step.
	class Spin : MonoBehaviour
	{
		/// <summary>
		/// Yaw rate in degrees per second; a negative value turns the other way, as the crash-view
		/// test uses.
		/// </summary>
		public float degreesPerSecond;

		/// <summary>
		/// Sets both the rigidbody's angular velocity and the transform's rotation, so scripts
		/// reading either one see the same spin. angularVelocity is in radians per second, hence
		/// Deg2Rad. The Rotate angle covers one physics step, e.g. 180 degrees per second at a 0.02
		/// s step gives 3.6 degrees.
		/// </summary>
		void FixedUpdate()
		{
			rigidbody.angularVelocity = new Vector3(0f, degreesPerSecond * Mathf.Deg2Rad, 0f);
			transform.Rotate(0f, degreesPerSecond * Time.fixedDeltaTime, 0f);
		}
	}

	/// <summary>
	/// Runs the loop without releasing the key, so the key stays down afterwards. Callers release
	/// it themselves, and several Holds in a row keep all their keys down together.
	/// </summary>
	static void Hold(KeyCode key, float seconds)
	{
		Input.Press(key);
		EngineLoop.Run(seconds);
	}

	// ---- A5.1 drive ----

	[Fact]
	public void KeyboardActionsSetReverseGearHandbrakeAndBrake()
	{
		// DownArrow, Space and B are held in turn and none is released in between, so by the B
		// check all three are down at once.
		var car = PlayerCar(Drive());
		Hold(KeyCode.DownArrow, 1f);
		// Reverse is expected as gear -1 with a positive motor input, not a negative one, and with
		// no brake.
		Assert.Equal(-1, car.gearInput);
		Assert.Equal(1f, car.motorInput, 3);
		Assert.Equal(0f, car.brakeInput);
		Hold(KeyCode.Space, 0.1f);
		Assert.Equal(1f, car.handbrakeInput);
		Hold(KeyCode.B, 0.1f);
		Assert.Equal(1f, car.brakeInput);
		// After all three releases, a single frame is expected to bring throttle and handbrake
		// back to zero.
		Input.Release(KeyCode.DownArrow);
		Input.Release(KeyCode.Space);
		Input.Release(KeyCode.B);
		EngineLoop.Frame();
		Assert.Equal(0f, car.motorInput);
		Assert.Equal(0f, car.handbrakeInput);
	}

	[Fact]
	public void KeyboardDrivesInALevelWithoutThePadRelay()
	{
		var main = Drive();
		// Removing the pad relay component and clearing the reference to it checks that keyboard
		// driving needs neither of them.
		Object.DestroyImmediate(main.GetComponent<RelayMoga>());
		main.GetComponent<RelayGUIInput>().rMoga = null;
		Hold(KeyCode.UpArrow, 0.5f);
		Input.Release(KeyCode.UpArrow);
		Assert.True(PlayerCar(main).motorInput > 0.4f);
	}

	[Fact]
	public void JoystickSteersAndDrivesForwardOrBack()
	{
		var main = Drive("Joystick");
		var car = PlayerCar(main);
		var stick = main.GetComponent<RelayGUIInput>().nguiStick;
		Assert.True(stick.gameObject.activeInHierarchy);
		// For a drag of (30, 60) the expected steer of 0.447 equals 30 divided by the drag's
		// length, about 67.08. The mostly-forward drag is expected to give full throttle in
		// forward gear.
		stick.SendMessage("OnDrag", new Vector2(30f, 60f));
		EngineLoop.Frame();
		Assert.Equal(1, car.gearInput);
		Assert.Equal(1f, car.motorInput);
		Assert.Equal(0.447f, car.steerInput, 3);

		// Slightly forward, below the forward threshold: no reverse.
		stick.SendMessage("OnPress", false);
		stick.SendMessage("OnDrag", new Vector2(0f, 15f));
		EngineLoop.Frame();
		Assert.Equal(1, car.gearInput);
		Assert.Equal(0f, car.motorInput);

		// Each new drag follows an OnPress false. A straight backward drag is expected to select
		// reverse with full throttle and no steering.
		stick.SendMessage("OnPress", false);
		stick.SendMessage("OnDrag", new Vector2(0f, -60f));
		EngineLoop.Frame();
		Assert.Equal(-1, car.gearInput);
		Assert.Equal(1f, car.motorInput);
		Assert.Equal(0f, car.steerInput);
	}

	[Fact]
	public void SteeringWheelTurnsTheCarAndAutoAccelerateDrivesUntilTheHandbrake()
	{
		// AutoAccelerate is a pref, so it is set before Drive. With it on, the accelerate button
		// is expected to be hidden and the throttle to sit at 1 with nothing pressed.
		PlayerPrefsWrapper.SetString("AutoAccelerate", "true");
		var main = Drive("Steering");
		var car = PlayerCar(main);
		var wheel = main.GetComponent<RelayGUIInput>().nguiSteering;
		Assert.True(wheel.gameObject.activeInHierarchy);
		Assert.False(main.GetComponent<RelayGUIInput>().accelerateButton.gameObject.activeInHierarchy);
		// A drag of -45 on the wheel is expected to settle at a steer of -0.5 within one second of
		// frames.
		wheel.SendMessage("OnDrag", new Vector2(-45f, 0f));
		EngineLoop.Run(1f);
		Assert.Equal(-0.5f, car.steerInput, 2);
		Assert.Equal(1f, car.motorInput);

		// doHandbrake with true is expected to cut the automatic throttle to zero while the
		// handbrake is full on.
		main.SendMessage("doHandbrake", true);
		EngineLoop.Frame();
		Assert.Equal(1f, car.handbrakeInput);
		Assert.Equal(0f, car.motorInput);
	}

	[Fact]
	public void TiltSteersWithTheAccelerometer()
	{
		// Sensitivity is set before the level loads. The tilt scheme is expected to show its own
		// tilt handbrake button in place of the plain one.
		PlayerPrefsWrapper.SetFloat("AccelerometerSensitivity", 1f);
		var main = Drive("Accelerometer");
		var car = PlayerCar(main);
		var input = main.GetComponent<RelayGUIInput>();
		Assert.True(input.tilthandbrakeButton.gameObject.activeInHierarchy);
		Assert.False(input.handbrakeButton.gameObject.activeInHierarchy);
		// The test writes the device tilt directly. An x of 0.25 is expected to steer 0.5, and an
		// x of -0.8 to reach the -1 limit.
		Input.acceleration = new Vector3(0.25f, -0.9f, 0f);
		EngineLoop.Frame();
		Assert.Equal(0.5f, car.steerInput, 3);
		Input.acceleration = new Vector3(-0.8f, -0.5f, 0f);
		EngineLoop.Frame();
		Assert.Equal(-1f, car.steerInput);
	}

	[Fact]
	public void PadButtonsChosenInTheSettingsDriveWhileTheyAreHeld()
	{
		// Chooses the pad scheme through the settings screen. Drive is then called with no
		// controlType, so the saved Joypad value stays in place.
		Host.Boot();
		Assert.True(Host.Execute("click SettingsButton"));
		Assert.True(Host.Execute("click JoypadButton"));
		Assert.Equal("Joypad", PlayerPrefsWrapper.GetString("ControlType"));
		var main = Drive();
		var car = PlayerCar(main);
		Vector3 start = car.transform.position;
		// The host's hold command keeps the Accelerate button down for two seconds and then lets
		// go. By then the car must have moved more than 5 units along its forward axis, and the
		// throttle must be back to zero.
		Assert.True(Host.Execute("hold Accelerate 2"));
		Assert.True(Vector3.Dot(car.transform.position - start, car.transform.forward) > 5f);
		Assert.Equal(0f, car.motorInput);

		// The buttons are then pressed with OnPress messages, and each one counts as held until an
		// OnPress false reaches it.
		GameObject accelerate = GameObject.Find("Accelerate"), left = GameObject.Find("Left"), reverse = GameObject.Find("Reverse");
		left.SendMessage("OnPress", true);
		accelerate.SendMessage("OnPress", true);
		EngineLoop.Run(1f);
		Assert.Equal(-1f, car.steerInput, 2);
		Assert.Equal(1f, car.motorInput);
		Assert.Equal(1, car.gearInput);
		left.SendMessage("OnPress", false);
		// With Accelerate still held, pressing Reverse is expected to brake rather than reverse.
		// The released Left button is expected to leave the steering at zero.
		reverse.SendMessage("OnPress", true);
		EngineLoop.Run(1f);
		Assert.Equal(0f, car.steerInput, 2);
		Assert.Equal(1f, car.brakeInput);
		accelerate.SendMessage("OnPress", false);
		reverse.SendMessage("OnPress", false);
		// With the other buttons released, one frame after a handbrake press is expected to show
		// full handbrake and zero throttle.
		GameObject.Find("Handbrake").SendMessage("OnPress", true);
		EngineLoop.Frame();
		Assert.Equal(1f, car.handbrakeInput);
		Assert.Equal(0f, car.motorInput);
	}

	// ---- A5.2 boosts ----

	[Fact]
	public void NosSpendsOneOfTheStockOnlyWithAFullTank()
	{
		// The stock is 3 with 1 already consumed, so the label starts at 2. The label is then
		// expected to read NOS minus ConsumedNos minus the level's own consumedNos: 3 - 1 - 1 = 1
		// after the first spend, and 3 - 1 - 2 = 0 after the second.
		PlayerPrefsWrapper.SetInt("NOS", 3);
		PlayerPrefsWrapper.SetInt("ConsumedNos", 1);
		var main = Drive();
		var input = main.GetComponent<RelayGUIInput>();
		var car = PlayerCar(main);
		Assert.Equal("2", input.nosButton.GetComponentInChildren<UILabel>().text);

		// The first click spends a charge, counts it in GameData and pushes the car forward. A
		// click during the boost is refused, and consumedNos stays at 1.
		Assert.True(Host.Execute("click Nos"));
		Assert.Equal(1, input.consumedNos);
		Assert.Equal("1", input.nosButton.GetComponentInChildren<UILabel>().text);
		Assert.Equal(1, GameData.Current.NosUsedCount);
		EngineLoop.Run(1f);
		Assert.True(Vector3.Dot(car.rigidbody.velocity, car.transform.forward) > 2f);
		Assert.True(Host.Execute("click Nos"));
		Assert.Equal(1, input.consumedNos);

		// After 3.8 s more the gauge is expected between 1 and 5. Once the boost ends the car
		// slows down, and a click while the gauge is below full spends nothing.
		EngineLoop.Run(3.8f);
		Assert.InRange(input.ppGuiNos.progress, 1, 5);
		EngineLoop.Run(0.4f);
		float speed = car.rigidbody.velocity.magnitude;
		EngineLoop.Run(1f);
		Assert.True(car.rigidbody.velocity.magnitude < speed);
		Assert.True(Host.Execute("click Nos"));
		Assert.Equal(1, input.consumedNos);

		// Four seconds later the gauge reads 100, and the next click spends the last charge. Six
		// seconds on, the button's collider is expected to be off.
		EngineLoop.Run(4f);
		Assert.Equal(100, input.ppGuiNos.progress);
		Assert.True(Host.Execute("click Nos"));
		Assert.Equal(2, input.consumedNos);
		Assert.Equal("0", input.nosButton.GetComponentInChildren<UILabel>().text);
		EngineLoop.Run(6f);
		Assert.False(input.nosButton.collider.enabled);
	}

	[Fact]
	public void TimeTrialSavesTheSpentEffectOnLeavingAndTheNextLevelShowsWhatIsLeft()
	{
		// Time-trial logic is chosen by setting gameLogicType to time by hand, since Drive always
		// sets free. Leaving through the main menu button must write the spent charge to
		// ConsumedEffect, and the reloaded level then shows 2 - 1 = 1.
		PlayerPrefsWrapper.SetInt("EFFECT", 2);
		Host.Boot();
		PlayerPrefsWrapper.SetString("gameLogicType", "time");
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		EngineLoop.Run(13f);
		Assert.True(Host.Execute("click Effect"));
		Assert.True(Host.Execute("click UI Root/Main Menu Button"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("ConsumedEffect"));
		EngineLoop.Run(1f);
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		EngineLoop.Run(13f);
		Assert.Equal("1", GameObject.Find("Effect/Label").GetComponent<UILabel>().text);
	}

	[Fact]
	public void SmokeSpendsOneAndSmokesTheRearWheelsForATank()
	{
		// One smoke charge: the click spends it, and the label drops to 0.
		PlayerPrefsWrapper.SetInt("SMOKE", 1);
		var main = Drive();
		var input = main.GetComponent<RelayGUIInput>();
		var car = PlayerCar(main);
		Assert.True(Host.Execute("click Smoke"));
		Assert.Equal(1, input.consumedSmoke);
		Assert.Equal("0", input.smokeButton.GetComponentInChildren<UILabel>().text);
		EngineLoop.Frame();
		// The rear-left wheel's particle system is expected to play from the next frame and to
		// have stopped 5.1 s later. With no stock left, the button's collider is off, and a
		// further click spends nothing.
		var emitter = car.WheelRL.GetComponentInChildren<ParticleSystem>();
		Assert.True(emitter.isPlaying);
		EngineLoop.Run(5.1f);
		Assert.False(emitter.isPlaying);
		Assert.False(input.smokeButton.collider.enabled);
		Assert.True(Host.Execute("click Smoke"));
		Assert.Equal(1, input.consumedSmoke);
	}

	[Fact]
	public void EffectSpendsTheLastChargeAndRunsOneAtATime()
	{
		// EffectOn and EffectOff are sent to MAIN directly rather than clicked. With one charge,
		// the first EffectOn spends it, picks TNT and counts the use in GameData, and one frame
		// later the gauge is expected at 0.
		PlayerPrefsWrapper.SetInt("EFFECT", 1);
		var main = Drive();
		var input = main.GetComponent<RelayGUIInput>();
		main.SendMessage("EffectOn");
		Assert.Equal(1, input.consumedEffect);
		Assert.Equal("TNT", input.effectToUse);
		Assert.Equal(1, GameData.Current.EffectUsedCount);
		EngineLoop.Frame();
		Assert.Equal(0, input.ppGuiEffect.progress);
		main.SendMessage("EffectOff");
		EngineLoop.Run(6f);
		Assert.False(input.effectsButton.collider.enabled);
		// Six seconds after EffectOff the button's collider is off, and a second EffectOn leaves
		// consumedEffect at 1.
		main.SendMessage("EffectOn");
		Assert.Equal(1, input.consumedEffect);
	}

	[Fact]
	public void SlowMotionDrainsItsMeterAndIsRefusedOnline()
	{
		var main = Drive();
		var carMain = main.GetComponent<CarMain>();
		// Slow motion is expected to set Time.timeScale to the car's slowTime. After 2 s the meter
		// reads between 55 and 65, and by 5.2 s slow motion has ended and timeScale is back to 1.
		Assert.True(Host.Execute("click SlowMo"));
		Assert.True(carMain.isSlowMo);
		Assert.Equal(carMain.slowTime, Time.timeScale);
		EngineLoop.Run(2f);
		Assert.InRange(main.GetComponent<RelayGUIInput>().ppGui.progress, 55, 65);
		EngineLoop.Run(3.2f);
		Assert.False(carMain.isSlowMo);
		Assert.Equal(1f, Time.timeScale);
		EngineLoop.Run(5.1f);

		// Once PhotonNetwork reports a connection, the same click is refused: slow motion stays
		// off and timeScale stays at 1.
		PhotonNetwork.ConnectUsingSettings("1");
		EngineLoop.Run(0.2f);
		Assert.True(PhotonNetwork.connected);
		Assert.True(Host.Execute("click SlowMo"));
		Assert.False(carMain.isSlowMo);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void DroneDrainsLandsEmptyAndKeepsItsBattery()
	{
		// The saved battery is 40, but 41 is expected once the level is up, so the level's start
		// leaves it one higher.
		PlayerPrefsWrapper.SetFloat("DroneBatteryLeft", 40f);
		var main = Drive();
		var input = main.GetComponent<RelayGUIInput>();
		var drone = Object.FindObjectOfType<HoverCem>();
		var label = GameObject.Find("Drone/Label").GetComponent<UILabel>();
		Assert.Equal(41f, PlayerPrefsWrapper.GetFloat("DroneBatteryLeft"));

		// Clicking Drone is expected to swap the main camera for the drone's camera, point the
		// drone at the player's car and show the battery on the label.
		Assert.True(Host.Execute("click Drone"));
		Assert.True(drone.GetComponent<Camera>().enabled);
		Assert.False(input.mainCamera.activeSelf);
		Assert.Same(PlayerCar(main).transform, drone.targetCar);
		Assert.Equal("41", label.text);
		// Ten seconds of flight take the gauge from 41 to about 31, one unit a second. A second
		// click lands the drone, saves 31 and turns the main camera back on.
		EngineLoop.Run(10f);
		Assert.InRange(input.ppGuiDrone.progress, 30, 32);

		Assert.True(Host.Execute("click Drone"));
		Assert.False(drone.GetComponent<Camera>().enabled);
		Assert.True(input.mainCamera.activeSelf);
		Assert.Equal(31f, PlayerPrefsWrapper.GetFloat("DroneBatteryLeft"), 0);

		// If depleteSpeed is spent per second, the remaining 31 last about 1.55 s at 20, inside
		// the 2 s run. The drone is expected to land on its own with the saved battery at 0.
		input.droneDepleteSpeed = 20f;
		Assert.True(Host.Execute("click Drone"));
		EngineLoop.Run(2f);
		Assert.False(drone.GetComponent<Camera>().enabled);
		Assert.Equal(0f, PlayerPrefsWrapper.GetFloat("DroneBatteryLeft"));
	}

	// ---- A5.3 gauges ----

	[Fact]
	public void HeldThrottleDrivesTheCarAndItsSpeedoAndDashNeedleShowTheSpeed()
	{
		var car = PlayerCar(Drive());
		Vector3 start = car.transform.position;
		// UpArrow is held for 3 s. Speed is converted from m/s to km/h with the factor 3.6, so the
		// 36 km/h bound is 10 m/s. The label is expected to show the km/h value cut to a whole
		// number, e.g. 41.9 shows 41.
		Assert.True(Host.Execute("hold UpArrow 3"));
		Assert.True(Vector3.Distance(start, car.transform.position) > 10f);
		float kmh = car.rigidbody.velocity.magnitude * 3.6f;
		Assert.True(kmh > 36f);
		Assert.Equal(((int)kmh).ToString(), car.transform.Find("Speedo/Speed").GetComponent<UILabel>().text);

		// From the dash (pro mode) the needle turns 270 degrees at 200 km/h.
		car.GetComponent<CarInterior>().ShowInterior(true);
		EngineLoop.Frame();
		// Speed is read again after the frame, so the expected angle belongs to the same frame as
		// the needle. E.g. 100 km/h gives 270 * 100 / 200 = 135 degrees.
		kmh = car.rigidbody.velocity.magnitude * 3.6f;
		Assert.Equal(270f * kmh / 200f, car.transform.Find("Speedometer/Needle").localEulerAngles.z, 2);
	}

	// ---- A5.4 the car's scripts ----

	[Fact]
	public void TyresBurstOnceTheirHealthRunsOut()
	{
		var car = PlayerCar(Drive());
		var visuals = car.GetComponent<CarVisuals>();
		// Each wheel collider gets a spring of 5000 and a ground hit of force 5000 with an upward
		// normal, and after that tyreBurstable is expected to be on.
		var wheels = new[] { car.WheelFL, car.WheelFR, car.WheelRL, car.WheelRR };
		foreach (var wheel in wheels)
		{
			var collider = wheel.getWheelCollider();
			collider.suspensionSpring = new JointSpring { spring = 5000f };
			collider.groundHit = new WheelHit { force = 5000f, normal = Vector3.up };
		}
		Assert.True(CarVisuals.tyreBurstable);
		// A sideways slide is beyond the car's plain motion: the test holds the body and slides it.
		car.rigidbody.isKinematic = true;
		car.rigidbody.velocity = car.transform.right * 5f;

		// After 3 s every tyre is worn but none is gone. After 9 s all four have burst and their
		// colliders have shrunk to radius 0.375. The rear-right wheel carries a punctured tyre
		// clone, and the puncher component is gone from the car.
		EngineLoop.Run(3f);
		Assert.True(wheels.All(w => w.health < 100f && w.health > 0f));
		Assert.Equal(0, visuals.explodedTyres);
		EngineLoop.Run(6f);
		Assert.Equal(4, visuals.explodedTyres);
		Assert.True(wheels.All(w => w.getWheelCollider().radius == 0.375f));
		Assert.NotNull(car.WheelRR.transform.Find("PuncturedTyre(Clone)"));
		Assert.Null(car.GetComponent<carTyrePuncher>());
	}

	[Fact]
	public void FuelRunsOutAndStopsTheThrottle()
	{
		// A bare spawned car. The test writes its fuel, spend rate, throttle and velocity
		// directly.
		Host.Boot();
		var car = Car();
		var control = car.GetComponent<CarControl>();
		var fuel = car.GetComponent<CarFuel>();
		fuel.currentLiter = 0.05f;
		fuel.spendRate = 0.5f;
		// Two fifths of the throttle hold the car at 20 m/s.
		control.motorInput = 0.4f;
		car.rigidbody.velocity = car.transform.forward * 20f;
		// In 4 s the tank goes from 0.05 to 0.01, a use of 0.01 per second, so it runs dry at
		// about 5 s, inside the next 1.5 s. An empty tank is expected to zero the throttle, apply
		// full brake and stop reading user input.
		EngineLoop.Run(4f);
		Assert.Equal(0.01f, fuel.currentLiter, 3);
		Assert.Equal(0.4f, control.motorInput);
		EngineLoop.Run(1.5f);
		Assert.Equal(0f, fuel.currentLiter);
		Assert.Equal(0f, control.motorInput);
		Assert.Equal(1f, control.brakeInput);
		Assert.False(control.readUserInput);
		Assert.Equal(0.11f, fuel.distantPassed, 2);
	}

	[Fact]
	public void AntiRollShiftsTheCentreOfMassAgainstTheRoll()
	{
		Host.Boot();
		var car = Car();
		var bar = car.GetComponent<CarAntiRollBar2>();
		var centre = bar.centerOffMass;
		// Rolling the car 20 degrees about z is expected to move the centreOffMass child to (0.5,
		// -0.25, 0) and cap maxAngularVelocity at 1. Upright again, the offset returns to zero and
		// the cap to 10.
		car.transform.rotation = Quaternion.Euler(0f, 0f, 20f);
		EngineLoop.Frame();
		Assert.Equal(20f, bar.currentAngleZ, 2);
		Assert.Equal(new Vector3(0.5f, -0.25f, 0f), centre.localPosition);
		Assert.Equal(1f, car.rigidbody.maxAngularVelocity);

		car.transform.rotation = Quaternion.identity;
		EngineLoop.Frame();
		Assert.Equal(Vector3.zero, centre.localPosition);
		Assert.Equal(10f, car.rigidbody.maxAngularVelocity);

		float drag = car.rigidbody.angularDrag;
		// OnCarRespawned is expected to raise angularDrag to 1000 by the next frame and to restore
		// the original drag within 30 frames in all: the one checked plus 29 more.
		car.SendMessage("OnCarRespawned");
		EngineLoop.Frame();
		Assert.Equal(1000f, car.rigidbody.angularDrag);
		for (int i = 0; i < 29; i++) EngineLoop.Frame();
		Assert.Equal(drag, car.rigidbody.angularDrag);
	}

	[Fact]
	public void DetailFadesWithTheCamerasDistance()
	{
		var main = Drive();
		var car = main.GetComponent<InitializeFreeMode>().playerCar;
		var camera = main.GetComponent<RelayGUIInput>().mainCamera.transform;
		var lod = car.GetComponent<CarLOD>();
		var shadow = car.transform.Find("Projector_Shadow").GetComponent<Projector>();

		// The car is placed straight ahead of the main camera at 25, 150 and then 10 units. Each
		// frame is expected to set the shadow projector's range, the smoke factor and the sparks
		// count from that distance, switching the shadow off far away and back on up close.
		car.transform.position = camera.position + Vector3.forward * 25f;
		EngineLoop.Frame();
		Assert.Equal(4.5f, shadow.farClipPlane, 2);
		Assert.Equal(1f - 10f / 35f, lod.visual.smokeFactor, 3);
		Assert.Equal(717, lod.SparksLODCount);

		car.transform.position = camera.position + Vector3.forward * 150f;
		EngineLoop.Frame();
		Assert.False(shadow.gameObject.activeSelf);
		Assert.Equal(0f, lod.visual.smokeFactor);
		Assert.Equal(10, lod.SparksLODCount);

		car.transform.position = camera.position + Vector3.forward * 10f;
		EngineLoop.Frame();
		Assert.True(shadow.gameObject.activeSelf);
		Assert.Equal(1f, lod.visual.smokeFactor);
	}

	[Fact]
	public void SandAtFullThrottleAndWaterBySpeed()
	{
		Host.Boot();
		var car = Car();
		var control = car.GetComponent<CarControl>();
		var sand = car.transform.Find("Sand/Dust").GetComponent<ParticleEmitter>();
		var water = car.transform.Find("Water/Spray").GetComponent<ParticleSystem>();

		// Sand dust is expected at full throttle only. The water spray's count and size follow
		// speed: 50 and 2.2 at 25 m/s, 30 and 1.2 at 10 m/s.
		control.motorInput = 1f;
		car.rigidbody.velocity = Vector3.forward * 25f;
		EngineLoop.Frame();
		Assert.True(sand.emit);
		Assert.Equal(50, water.maxParticles);
		Assert.Equal(2.2f, water.startSize);

		control.motorInput = 0.5f;
		car.rigidbody.velocity = Vector3.forward * 10f;
		EngineLoop.Frame();
		Assert.False(sand.emit);
		Assert.Equal(30, water.maxParticles);
		Assert.Equal(1.2f, water.startSize);

		control.motorInput = 1f;
		// Clearing grounded by hand keeps full throttle while the car counts as off the ground, so
		// the sand stops and the water count drops to 0.
		control.grounded = false;
		EngineLoop.Frame();
		Assert.False(sand.emit);
		Assert.Equal(0, water.maxParticles);
	}

	[Fact]
	public void KeysAndHudSwitchBrakeLightLightsFlagSirenAndAxle()
	{
		var main = Drive();
		var input = main.GetComponent<RelayGUIInput>();
		var car = PlayerCar(main);
		var brakeLight = car.GetComponent<BrakeLight>();
		var body = brakeLight.carBody.renderer;
		// The body's second material slot holds the brake light. brakeMaterials[1] is expected
		// there while B is held, and brakeMaterials[0] one frame after release, with the paint in
		// slot 0 untouched.
		Material paint = body.materials[0], off = brakeLight.brakeMaterials[0], on = brakeLight.brakeMaterials[1];
		Hold(KeyCode.B, 0.1f);
		Assert.Same(on, body.materials[1]);
		Input.Release(KeyCode.B);
		EngineLoop.Frame();
		Assert.Same(off, body.materials[1]);
		Assert.Same(paint, body.materials[0]);

		// The host's key command presses L and then F twice: L turns the lights on, and each F
		// flips the flag.
		Assert.True(Host.Execute("key L"));
		Assert.True(car.lightsOn);
		Assert.True(Host.Execute("key F"));
		Assert.True(car.flagOut);
		Assert.True(Host.Execute("key F"));
		Assert.False(car.flagOut);

		// The siren button's active child is switched off first, so finding it on after
		// ToggleSiren shows that the toggle itself turned it on.
		Prefabs.Child(input.sirenButton.gameObject, "active").SetActive(false);
		main.SendMessage("ToggleSiren");
		Assert.True(car.sirenOn);
		Assert.True(input.sirenButton.transform.Find("active").gameObject.activeSelf);

		// The car starts in four-wheel drive; the Axle button toggles it.
		var axle = car.GetComponent<AxleSupport>();
		// A tractionAxle of 2 is four-wheel drive and 1 is rear-wheel drive. Each Axle click flips
		// it, shows the matching object and icon, and hides the other pair.
		GameObject rear = axle.ActivateOnRearWheel[0], four = axle.ActivateOnFourWheel[0];
		GameObject icon = input.axleButton.transform.Find("icon").gameObject, iconD = input.axleButton.transform.Find("icon_d").gameObject;
		Assert.True(input.axleButton.activeSelf);
		Assert.Equal(2, car.GetComponent<CarSettings>().tractionAxle);
		Assert.True(Host.Execute("click Axle"));
		Assert.Equal(1, car.GetComponent<CarSettings>().tractionAxle);
		Assert.True(rear.activeSelf && !four.activeSelf);
		Assert.True(iconD.activeSelf && !icon.activeSelf);
		Assert.True(Host.Execute("click Axle"));
		Assert.Equal(2, car.GetComponent<CarSettings>().tractionAxle);
		Assert.True(four.activeSelf && !rear.activeSelf);
		Assert.True(icon.activeSelf && !iconD.activeSelf);
		// None of these switches is expected to turn the hazards on.
		Assert.False(car.hazardsOn);
	}

	[Fact]
	public void FlagAndGhutraWaveWithSpeed()
	{
		Host.Boot();
		var car = Car();
		var flag = car.transform.Find("flag").gameObject;
		var ghutra = car.GetComponentInChildren<GhutraAnimation>();
		// Five frames that each move the car 0.1 forward are expected to give the wave and
		// Animated01 weights 0.3 and the idle weights 0.7, each pair summing to 1. A frame with no
		// move drops the wave back to 0.
		ghutra.specialCars.Add("cruiser");
		EngineLoop.Frame();

		for (int i = 0; i < 5; i++)
		{
			car.transform.position += Vector3.forward * 0.1f;
			EngineLoop.Frame();
		}
		var wave = flag.animation["wave2"];
		Assert.Equal(0.3f, wave.weight, 3);
		Assert.Equal(0.7f, flag.animation["idle"].weight, 3);
		Assert.Equal(0.3f, ghutra.anim["Animated01"].weight, 3);
		Assert.Equal(0.7f, ghutra.anim["GhuthraIdle"].weight, 3);
		Assert.Equal(0f, ghutra.anim["Animated"].weight);

		EngineLoop.Frame();
		Assert.Equal(0f, wave.weight);
		Assert.Equal(1f, flag.animation["idle"].weight);

		// Faster than full wave: the weights stay within 0 and 1.
		car.transform.position += Vector3.forward * 2f;
		EngineLoop.Frame();
		Assert.Equal(1f, wave.weight);
		Assert.Equal(0f, flag.animation["idle"].weight);
		Assert.Equal(1f, ghutra.anim["Animated01"].weight);
		Assert.Equal(0f, ghutra.anim["GhuthraIdle"].weight);
	}

	// ---- A5.5 drift, donut, wheelie ----

	[Fact]
	public void HandbrakeDriftDropsSideGripUntilReleased()
	{
		// DriftBehaviour is a pref set before Drive, and the car is expected to carry the
		// component. The handbrake over throttle drops sideways grip to 0.25 and turns traction
		// control off while the car keeps rolling forward. 0.1 s after release, grip is back to 1
		// and tc is on.
		PlayerPrefsWrapper.SetString("DriftBehaviour", "true");
		var main = Drive();
		var car = PlayerCar(main);
		var settings = car.GetComponent<CarSettings>();
		Assert.NotNull(car.GetComponent<DriftBehaviour>());
		Hold(KeyCode.UpArrow, 0.5f);
		Hold(KeyCode.Space, 0.5f);
		Assert.Equal(0.25f, car.SidewaysWheelFriction.grip);
		Assert.False(settings.tc);
		Assert.True(Vector3.Dot(car.rigidbody.velocity, car.transform.forward) > 1f);

		Input.Release(KeyCode.Space);
		EngineLoop.Run(0.1f);
		Assert.Equal(1f, car.SidewaysWheelFriction.grip);
		Assert.True(settings.tc);
		Input.Release(KeyCode.UpArrow);
	}

	[Fact]
	public void EachFullTurnOfYawIsADonut()
	{
		var main = Drive();
		var car = PlayerCar(main);
		int donuts = GameData.Current.DonutCount;
		// Spinning at 180 degrees per second for 2.1 s yaws 378 degrees, one full turn and a
		// little more. The donut count rises by exactly one, and a x1 notice with the car360
		// texture shows.
		var spin = car.gameObject.AddComponent<Spin>();
		spin.degreesPerSecond = 180f;
		EngineLoop.Run(2.1f);
		Assert.Equal(donuts + 1, GameData.Current.DonutCount);
		Assert.Equal(1, car.GetComponent<DetectDonut>().totalRotation);
		var notice = main.GetComponent<InitializeFreeMode>().styleGui;
		Assert.Equal("x1", notice.label.text);
		Assert.Equal("car360", notice.texture.File);

		// Removing Spin and zeroing the angular velocity is expected to end the rotating state on
		// the next frame.
		Object.DestroyImmediate(spin);
		car.rigidbody.angularVelocity = Vector3.zero;
		EngineLoop.Frame();
		Assert.False(car.GetComponent<DetectDonut>().rotating);
	}

	[Fact]
	public void FrontRearAndSideWheeliesAreTimedPastTheirFirstHalfSecond()
	{
		var main = Drive();
		var car = PlayerCar(main);
		Hold(KeyCode.UpArrow, 0.5f);
		// The ground flags are cleared by hand to lift wheel pairs: the front pair for 2 s, the
		// rear pair for 1.5 s, and the right side for 1.5 s. Each expected time is the lift minus
		// its first half second, 2 - 0.5 = 1.5 and 1.5 - 0.5 = 1, and the final score adds them:
		// 1.5 + 1 + 1 = 3.5.
		car.wheelFlOnGround = car.wheelFrOnGround = false;
		EngineLoop.Run(2f);
		car.wheelFlOnGround = car.wheelFrOnGround = true;
		EngineLoop.Frame();
		car.wheelRlOnGround = car.wheelRrOnGround = false;
		EngineLoop.Run(1.5f);
		car.wheelRlOnGround = car.wheelRrOnGround = true;
		EngineLoop.Frame();
		car.wheelFrOnGround = car.wheelRrOnGround = false;
		EngineLoop.Run(1.5f);
		car.wheelFrOnGround = car.wheelRrOnGround = true;
		EngineLoop.Frame();

		Assert.Equal(1.5f, GameData.Current.WheelieFrontTime, 2);
		Assert.Equal(1f, GameData.Current.WheelieRearTime, 2);
		Assert.Equal(1f, GameData.Current.WheelieSideTime, 2);
		Assert.Equal(3.5f, car.GetComponent<WheelieTime>().getFinalScore(), 2);

		// B stays held after the three seconds of braking. Lifting the front wheels for 2 s more
		// is expected to time nothing.
		Input.Release(KeyCode.UpArrow);
		Hold(KeyCode.B, 3f);
		car.wheelFlOnGround = car.wheelFrOnGround = false;
		EngineLoop.Run(2f);
		Assert.Equal(0f, car.GetComponent<WheelieTime>().currentFrontWheelieTime);
	}

	// ---- A5.6 shatter ----

	// Another car, parked: not driven (as CarMain leaves the cars it doesn't select), it keeps the
	// speed it is given.
	static GameObject Parked(Vector3 position)
	{
		// Unlike Car, it takes a position. The identity rotation points the car along world z, the
		// axis on which the blast test lines the cars up.
		var car = (GameObject)Object.Instantiate(Resources.Load("LandCruiser"), position, Quaternion.identity);
		car.GetComponent<CarControl>().enabled = false;
		return car;
	}

	[Fact]
	public void InTimeTrialTheEffectButtonFiresTheCarsTntWhichPushesTheCarsInItsRadius()
	{
		PlayerPrefsWrapper.SetInt("EFFECT", 1);
		Host.Boot();
		Assert.True(Host.Execute("load " + Levels.FreeRoamLevel));
		EngineLoop.Run(13f);
		// The player car is read from InitializeTimeTrialMode on MAIN. Two parked cars sit 15 and
		// 30 units ahead of it.
		var car = GameObject.Find("MAIN").GetComponent<InitializeTimeTrialMode>().playerCar;
		GameObject near = Parked(car.transform.position + Vector3.forward * 15f), far = Parked(car.transform.position + Vector3.forward * 30f);
		// Their own preloaded (muted) blasts come and go.
		EngineLoop.Run(3.5f);
		// Once those blasts are gone no ShatterScreen is left, and the cars' velocities are kept
		// as the baseline.
		Assert.Empty(Object.FindObjectsOfType<ShatterScreen>());
		Vector3 nearSpeed = near.rigidbody.velocity, farSpeed = far.rigidbody.velocity;

		// The click spends the one charge and leaves a single TNT clone that is already destroyed:
		// its whole model off, its breakable pieces on, its collider off and its sound playing at
		// full volume.
		Assert.True(Host.Execute("click Effect"));
		Assert.Equal("0", GameObject.Find("Effect/Label").GetComponent<UILabel>().text);
		var blast = Assert.Single(Object.FindObjectsOfType<ShatterScreen>());
		Assert.Equal("TNT(Clone)", blast.name);
		Assert.True(blast.destroyed);
		Assert.False(blast.shatter.activeSelf);
		Assert.True(blast.breakableShatter.activeSelf);
		Assert.False(blast.collider.enabled);
		Assert.True(blast.audio.isPlaying);
		Assert.Equal(1f, blast.audio.volume);
		EngineLoop.Run(0.2f);
		// The near car's velocity is expected to gain (0, 0.5, 0.5) within 0.2 s. The far car
		// keeps its own to within 1e-4, so the push reaches 15 units but not 30.
		Assert.True(Vector3.Distance(nearSpeed + new Vector3(0f, 0.5f, 0.5f), near.rigidbody.velocity) < 0.01f);
		Assert.True(Vector3.Distance(farSpeed, far.rigidbody.velocity) < 1e-4f);

		// A second hit does nothing; the pieces fade and go.
		blast.OnCarHit(near, null);
		// After the second OnCarHit the near car's velocity is expected to stay where it was.
		// Three seconds later the clone is gone.
		EngineLoop.Run(0.2f);
		Assert.True(Vector3.Distance(nearSpeed + new Vector3(0f, 0.5f, 0.5f), near.rigidbody.velocity) < 0.01f);
		EngineLoop.Run(3f);
		Assert.Empty(Object.FindObjectsOfType<ShatterScreen>());
	}

	[Fact]
	public void OnlyABallHittingTheWallSparks()
	{
		Host.Boot();
		var wall = new GameObject("Wall").AddComponent<HitWallEffect>();
		wall.Effect = new GameObject("Sparks");
		// With a Period of 1, the sparks clone is expected to be gone 1.1 s after the hit.
		wall.Period = 1f;
		var ball = new GameObject("Ball");
		ball.AddComponent<NetworkBall>();
		var contact = new ContactPoint { point = new Vector3(1f, 2f, 3f), normal = Vector3.right };
		// The Collision is built by hand from a sphere collider on an object carrying NetworkBall.
		// Sparks are expected at the contact point, with their up axis along the contact normal.
		wall.SendMessage("OnCollisionEnter", new Collision { collider = ball.AddComponent<SphereCollider>(), contacts = new[] { contact } });
		var sparks = GameObject.Find("Sparks(Clone)");
		Assert.Equal(contact.point, sparks.transform.position);
		Assert.True((sparks.transform.up - Vector3.right).magnitude < 1e-4f);

		var car = new GameObject("Car");
		// A box collider on a plain object is expected to spawn nothing, so only one sparks clone
		// exists.
		wall.SendMessage("OnCollisionEnter", new Collision { collider = car.AddComponent<BoxCollider>(), contacts = new[] { contact } });
		Assert.Single(Object.FindObjectsOfType<Transform>().Where(t => t.name == "Sparks(Clone)"));
		EngineLoop.Run(1.1f);
		Assert.Null(GameObject.Find("Sparks(Clone)"));
	}

	// ---- A5.7 car speaker ----

	[Fact]
	public void SlamJamCyclesItsTracksAndPlaysThem()
	{
		Host.Boot();
		var car = Car();
		var jam = car.GetComponentInChildren<SlamJam>();
		// Three named tracks replace the car's list. One frame runs before any click, and after it
		// the speaker is off and nothing is playing.
		jam.audios = new[] { "dubstep", "house", "rock" };
		EngineLoop.Frame();
		Assert.False(jam.speaker.activeSelf);
		Assert.False(jam.audiosrc.isPlaying);

		// Each OnMouseDown counts as a click. The first plays house, the list's second entry, on
		// loop, shows the speaker and saves 1 to SelectedSlam. The second stops the track and
		// hides the speaker.
		jam.SendMessage("OnMouseDown");
		EngineLoop.Frame();
		Assert.Equal("house", jam.audiosrc.clip.name);
		Assert.True(jam.audiosrc.isPlaying && jam.audiosrc.loop);
		Assert.True(jam.speaker.activeSelf);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("SelectedSlam"));

		jam.SendMessage("OnMouseDown");
		EngineLoop.Frame();
		Assert.False(jam.audiosrc.isPlaying);
		Assert.False(jam.speaker.activeSelf);

		// Three more clicks are expected to land on dubstep, the list's first entry. Audio pitch
		// then follows Time.timeScale, 0.5 here.
		jam.SendMessage("OnMouseDown");
		jam.SendMessage("OnMouseDown");
		jam.SendMessage("OnMouseDown");
		EngineLoop.Frame();
		Assert.Equal("dubstep", jam.audiosrc.clip.name);
		Time.timeScale = 0.5f;
		EngineLoop.Frame();
		Assert.Equal(0.5f, jam.audiosrc.pitch);
	}

	// ---- rules the jobs rest on ----

	[Fact]
	public void AConnectedMogaPadTakesOverTheSavedSchemeUntilItIsGone()
	{
		var main = Drive("Joystick");
		var input = main.GetComponent<RelayGUIInput>();
		var car = PlayerCar(main);
		var moga = main.GetComponent<RelayMoga>();
		// The pad is faked through the relay's connected and mogaFound fields. Two clicks on the
		// pause button are expected to switch currentControl to Moga while the saved ControlType
		// stays Joystick.
		moga.connected = moga.mogaFound = true;
		Assert.True(Host.Execute("click UI Root/Pause Button"));
		Assert.True(Host.Execute("click UI Root/Pause Button"));
		Assert.Equal(RelayGUIInput.ControlType.Moga, input.currentControl);
		Assert.Equal("Joystick", PlayerPrefsWrapper.GetString("ControlType"));
		// R2 gives full throttle and L1 the handbrake, and the left stick's x goes straight to
		// steering: 0.6 in, 0.6 out.
		moga.pressedR2 = moga.pressedL1 = true;
		moga.leftStickX = 0.6f;
		EngineLoop.Frame();
		Assert.Equal(1f, car.motorInput);
		Assert.Equal(1f, car.handbrakeInput);
		Assert.Equal(0.6f, car.steerInput);

		// After the disconnect and two more pause clicks, the saved Joystick scheme returns and
		// the pad's handbrake is cleared.
		moga.connected = false;
		Assert.True(Host.Execute("click UI Root/Pause Button"));
		Assert.True(Host.Execute("click UI Root/Pause Button"));
		Assert.Equal(RelayGUIInput.ControlType.Joystick, input.currentControl);
		Assert.Equal(0f, car.handbrakeInput);
	}

	[Fact]
	public void WithStabilityOnTheCarTakesNoInputInTheAir()
	{
		var main = Drive();
		var car = PlayerCar(main);
		// With stability on and isOnGround cleared by hand, half a second of throttle must leave
		// motorInput at 0. One grounded frame later it is above 0.5.
		main.SendMessage("EnableStability", true);
		car.isOnGround = false;
		Hold(KeyCode.UpArrow, 0.5f);
		Assert.Equal(0f, car.motorInput);
		car.isOnGround = true;
		EngineLoop.Frame();
		Assert.True(car.motorInput > 0.5f);
		Input.Release(KeyCode.UpArrow);
	}

	[Fact]
	public void CameraViewsShowTheInteriorOnlyFromTheDashAndTiltTheCrashViewInASpin()
	{
		var car = PlayerCar(Drive()).gameObject;
		var interior = car.GetComponent<CarInterior>();
		// A camera rig is built by hand from the components the view cycle uses. DriftCam sits on
		// a MainCamera child and reads the rig's CameraControl.
		var rig = new GameObject("InteriorRig");
		rig.AddComponent<CamSmoothLookAtFromPos>();
		rig.AddComponent<CamFixTo>().Pos = car.transform;
		var cameras = rig.AddComponent<CameraControl>();
		cameras.Target = car.transform;
		rig.AddComponent<InteriorSwitch>();
		var tilt = Prefabs.Child(rig, "MainCamera").AddComponent<DriftCam>();
		tilt.camCtrl = cameras;
		tilt.maxSpeed = 200f;
		EngineLoop.Frame();
		Assert.False(interior.Interior_hi.activeSelf);

		// Each Next steps the view. FST shows the low interior, DASH shows the high interior and
		// the in-car speedometer, and CRASH hides the high interior again.
		rig.SendMessage("Next");
		Assert.Equal(CameraControl.eCam.FST, cameras.m_currCamera);
		Assert.True(interior.Interior_lo.activeSelf);
		rig.SendMessage("Next");
		Assert.Equal(CameraControl.eCam.DASH, cameras.m_currCamera);
		Assert.True(interior.Interior_hi.activeSelf && interior.incarSpeedometer.activeSelf);
		Assert.False(interior.Interior_lo.activeSelf);
		rig.SendMessage("Next");
		Assert.Equal(CameraControl.eCam.CRASH, cameras.m_currCamera);
		Assert.False(interior.Interior_hi.activeSelf);

		// Spinning at -180 degrees per second for 1.5 s, the crash view is expected to tilt to 340
		// degrees, 20 below 0. The next view puts it back to 0.
		car.AddComponent<Spin>().degreesPerSecond = -180f;
		EngineLoop.Run(1.5f);
		Assert.Equal(340f, tilt.transform.localEulerAngles.y, 0);
		rig.SendMessage("Next");
		EngineLoop.Frame();
		Assert.Equal(0f, tilt.transform.localEulerAngles.y);
	}

	[Fact]
	public void BoostWidensTheViewAndItNarrowsBackAfter()
	{
		Host.Boot();
		var rig = new GameObject("CameraRig");
		var cameras = rig.AddComponent<CameraControl>();
		// The camera sits on a MainCamera child of a Holder child of the rig, with an Animator
		// beside BoostCamera, and its field of view starts at 50.
		var view = Prefabs.Child(Prefabs.Child(rig, "Holder"), "MainCamera");
		var camera = view.AddComponent<Camera>();
		camera.fieldOfView = 50f;
		view.AddComponent<Animator>();
		view.AddComponent<BoostCamera>();

		// The expected values move about one degree per second: 52 after 2 s, stopping at 55. With
		// boost off they fall back, 53 after 2 s, and switching to the DASH view is expected to
		// set 60.
		view.SendMessage("_BoostCamera", true);
		EngineLoop.Run(2f);
		Assert.Equal(52f, camera.fieldOfView, 1);
		EngineLoop.Run(4f);
		Assert.Equal(55f, camera.fieldOfView);
		view.SendMessage("_BoostCamera", false);
		EngineLoop.Run(2f);
		Assert.Equal(53f, camera.fieldOfView, 1);
		cameras.m_currCamera = CameraControl.eCam.DASH;
		EngineLoop.Frame();
		Assert.Equal(60f, camera.fieldOfView);
	}

	[Fact]
	public void AFilterItemTogglesItsFilterAndAnotherReplacesIt()
	{
		Host.Boot();
		var manager = new GameObject("Filters").AddComponent<EffectsManager>();
		// Four CC_RadialBlur components on child objects fill fects, and all of them start
		// disabled.
		manager.fects = Enumerable.Range(0, 4).Select(i => (MonoBehaviour)Prefabs.Child(manager.gameObject, "Filter" + i).AddComponent<CC_RadialBlur>()).ToArray();
		foreach (var filter in manager.fects) filter.enabled = false;
		// Builds an item with the given id, a Selected child as its mark and a collider for the
		// host's click to hit. The id picks the filter, so Item1 drives fects[1].
		EffectsItem Item(int id)
		{
			var item = Prefabs.Child(manager.gameObject, "Item" + id).AddComponent<EffectsItem>();
			item.id = id;
			item.selectedMark = Prefabs.Child(item.gameObject, "Selected");
			item.gameObject.AddComponent<BoxCollider>();
			return item;
		}
		var sepia = Item(1);
		var blur = Item(2);

		// Clicking a second item is expected to turn the first item's filter and mark off.
		// Clicking the active item again turns off its own filter and mark.
		Assert.True(Host.Execute("click Item1"));
		Assert.True(manager.fects[1].enabled);
		Assert.True(sepia.selectedMark.activeSelf);
		Assert.True(Host.Execute("click Item2"));
		Assert.False(manager.fects[1].enabled);
		Assert.True(manager.fects[2].enabled);
		Assert.False(sepia.selectedMark.activeSelf);
		Assert.True(blur.selectedMark.activeSelf);
		Assert.True(Host.Execute("click Item2"));
		Assert.False(manager.fects[2].enabled);
		Assert.False(blur.selectedMark.activeSelf);
	}
}
