using UnityEngine;

public class DriverBodyTextures : MonoBehaviour {
	
	/// <summary>
	/// Driver body texture names, set in the inspector.
	/// </summary>
	public string[] textures;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
