/*
 * Passes trigger entries and exits of a collider named "carcolider" (any letter case) to the
 * MysteryRoom on this object or a parent, using the collider's grandparent as the car.
 */
using UnityEngine;

public class RoomTrigger : MonoBehaviour {
	MysteryRoom mysteryRoom;

	private void Awake()
	{
		mysteryRoom = GetComponentInParent<MysteryRoom>();
	}

	void Start () {
	
	}
	
	void Update () {
	
	}

	void OnTriggerEnter(Collider collider)
    {
		if(mysteryRoom == null || collider.name.ToLower() != "carcolider")
			return;

		// Without a MysteryRoom, trigger events are ignored.
		mysteryRoom.CarEnteredRoom(this, collider.transform.parent.parent.gameObject);
    }

	void OnTriggerExit(Collider collider)
    {
        if (mysteryRoom == null || collider.name.ToLower() != "carcolider")
			return;
        

        mysteryRoom.CarExitedRoom(this, collider.transform.parent.parent.gameObject); 
    }
}
