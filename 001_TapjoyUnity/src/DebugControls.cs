/*
 * Logs a running message count, incrementing it on each recieveMessage call.
 */
using UnityEngine;

public class DebugControls : MonoBehaviour {

	public int count = 0;
	
	// Use this for initialization
	void Start () {
	
	}
	
	void recieveMessage() {
         Debug.Log("DebugControls::receiveMessage() -> Count: " + (count++));
    }  
}
