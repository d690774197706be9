using UnityEngine;

/// <summary>
/// The scene's number-plate maker. LinkToCar puts a plate of the area's design (the prefab of
/// plates named after the area, else the first) on each AttachPlate point of the car, replacing the
/// plate there, and writes the code and number on its "Code" and "Number" labels.
/// </summary>
public class NumbersPlatesPrefabs : MonoBehaviour
{
	public GameObject[] plates;

	public void LinkToCar(GameObject car, string area, string code, string number)
	{
		if (car == null || plates == null || plates.Length == 0)
			return;
		GameObject prefab = System.Array.Find(plates, p => p != null && p.name == area) ?? plates[0];
		foreach (AttachPlate point in car.GetComponentsInChildren<AttachPlate>(true))
		{
			utiles.ClearChildren(point.transform);
			GameObject plate = (GameObject)Instantiate(prefab);
			plate.transform.parent = point.transform;
			plate.transform.localPosition = Vector3.zero;
			plate.transform.localRotation = Quaternion.identity;
			SetLabel(plate, "Code", code);
			SetLabel(plate, "Number", number);
		}
	}

	static void SetLabel(GameObject plate, string name, string text)
	{
		UILabel label = utiles.findChildByName<UILabel>(plate, name);
		if (label != null)
			label.text = text;
	}
}
