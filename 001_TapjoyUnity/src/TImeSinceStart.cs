using UnityEngine;

public class TImeSinceStart : MonoBehaviour {
	
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	void OnGUI()
	{
		// Drawn at the screen centre on every GUI event, using real time that is unaffected by
		// timeScale.
		GUI.Label(new Rect(Screen.width / 2,Screen.height / 2,200,200) , Time.realtimeSinceStartup.ToString());
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
