using UnityEngine;

/// <summary>
/// What a car model is: held by each car of the garage.
/// </summary>
public class CarInformations : MonoBehaviour
{
	public string[] allBodyTexturesNames = new string[0];
}
