// Vehicle stand-in (Edy's Vehicle Physics): plain state holder, simulates nothing.
// CarMain keeps the scene's cars and which one is driven, the pause flag and the slow motion the
// game added to it.
using UnityEngine;

public class CarMain : MonoBehaviour
{
	public CarControl[] Cars = new CarControl[1];

	public bool gamePaused;
	public bool isSlowMo;
	/// <summary>Time scale while slow motion is on; 0 means the scene has no slow motion.</summary>
	public float slowTime = 0.3f;
	/// <summary>Seconds the slow-motion meter takes to fill again.</summary>
	public float regenerationTime = 5f;

	CarControl selectedCar;
	float normalTimeScale = 1f;

	public CarControl getSelectedCar() { return selectedCar; }

	/// <summary>Makes this car the driven one: it is enabled and every other car is disabled.</summary>
	public void SelectCar(CarControl car)
	{
		foreach (CarControl other in Cars)
			if (other != null && other != car) DisableCar(other);
		if (car != null) car.enabled = true;
		selectedCar = car;
	}

	public void DisableCar(CarControl car)
	{
		if (car != null) car.enabled = false;
	}

	/// <summary>
	/// Turns slow motion on or off. Time runs at slowTime while it is on and at the former scale
	/// after; while the game is paused time stays frozen and only the flag changes.
	/// </summary>
	public void _ToggleSlowMo()
	{
		isSlowMo = !isSlowMo;
		if (gamePaused) return;
		if (isSlowMo)
		{
			normalTimeScale = Time.timeScale;
			Time.timeScale = slowTime;
		}
		else
			Time.timeScale = normalTimeScale;
	}
}
