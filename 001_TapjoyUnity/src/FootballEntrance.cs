/*
 * Logs which team's entrance a car touched, using the same grandparent lookup of NetworkRigidbody
 * as the area trigger.
 */
using UnityEngine;

public class FootballEntrance : MonoBehaviour {
	
	public FootballTeam Team;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.collider.transform.parent == null) return;
        Transform t = other.collider.transform.parent.parent;

        if (t == null) return;

        NetworkRigidbody music = t.GetComponent<NetworkRigidbody>();

        if (music == null) return;

        Debug.Log("Car touched " + Team);
    }
	
}
