using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds recorded speed fines; the list is created fresh in Start.
/// </summary>
public class CarSpeedFines : MonoBehaviour {

	public struct SpeedFine {
		public float speed;
	}

	[HideInInspector]
	public float lastFineTime;
	public List<SpeedFine> fines;
	
	// Use this for initialization
	void Start () {
		fines = new List<SpeedFine>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
