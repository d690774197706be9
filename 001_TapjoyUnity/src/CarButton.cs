using UnityEngine;

/// <summary>
/// A button that stands for one car of the garage: SetCar shows the car with that id in the
/// garage's car view by selecting it in the view's grid.
/// </summary>
public class CarButton : MonoBehaviour
{
	public UIGridSelected grid;

	public void SetCar(string carId)
	{
		foreach (CarInformations car in FindObjectsOfType<CarInformations>())
		{
			if (car.carID == carId)
			{
				grid.Selected = car.gameObject;
				return;
			}
		}
		Debug.Log("CarButton: no car " + carId + " in the garage");
	}
}
