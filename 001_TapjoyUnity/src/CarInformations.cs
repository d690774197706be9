using UnityEngine;

/// <summary>
/// What a car model is: held by each car of the garage. The car selected in the garage's grid is
/// garageCar; the one saved as "car_body_model" is the player's car.
/// </summary>
public class CarInformations : MonoBehaviour
{
	public static GameObject garageCar;

	public string[] allBodyTexturesNames = new string[0];
	public string carID = string.Empty;
	public string carName = string.Empty;
	public string carModelHIAsset = string.Empty;
	public string carModelLOWAsset = string.Empty;
	public int IconIndex;

	/// <summary>The name the choice of this car is saved under ("car_body_model").</summary>
	public string GetCarName()
	{
		return carName;
	}

	/// <summary>The id of the saved car among the cars loaded; the saved name itself when none of them is it.</summary>
	public static string GetSelectedCarID()
	{
		string selected = PlayerPrefsWrapper.GetString("car_body_model", string.Empty);
		foreach (CarInformations car in FindObjectsOfType<CarInformations>())
			if (car.GetCarName() == selected)
				return car.carID;
		return selected;
	}

	void OnSelectItem()
	{
		garageCar = gameObject;
	}

	void OnUnSelectItem()
	{
		if (garageCar == gameObject)
			garageCar = null;
	}
}
