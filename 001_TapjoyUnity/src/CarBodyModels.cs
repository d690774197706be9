using UnityEngine;

public class CarBodyModels : MonoBehaviour {
	
	/// <summary>
	/// Car body model names, set in the inspector.
	/// </summary>
	public string[] cars;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
