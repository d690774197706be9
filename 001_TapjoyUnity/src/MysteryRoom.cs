using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A room of the level that knows which cars are in it. Its RoomTrigger children (a doorway, a
/// part of the room) report a car entering and leaving; a car is in the room while at least one
/// of them holds it.
/// </summary>
public class MysteryRoom : MonoBehaviour
{
	public List<GameObject> carsInside = new List<GameObject>();

	readonly List<KeyValuePair<RoomTrigger, GameObject>> held = new List<KeyValuePair<RoomTrigger, GameObject>>();

	public void CarEnteredRoom(RoomTrigger trigger, GameObject car)
	{
		KeyValuePair<RoomTrigger, GameObject> entry = new KeyValuePair<RoomTrigger, GameObject>(trigger, car);
		if (!held.Contains(entry))
			held.Add(entry);
		if (!carsInside.Contains(car))
			carsInside.Add(car);
	}

	public void CarExitedRoom(RoomTrigger trigger, GameObject car)
	{
		held.Remove(new KeyValuePair<RoomTrigger, GameObject>(trigger, car));
		if (!held.Exists(e => e.Value == car))
			carsInside.Remove(car);
	}
}
