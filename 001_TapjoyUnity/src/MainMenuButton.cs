/*
 * Makes the scene's HeartBeat object pulse by sending it DoPulse when this is pressed; if no
 * HeartBeat exists at start, presses do nothing.
 */
using UnityEngine;

public class MainMenuButton : MonoBehaviour {

    GameObject camera;
	void Start () 
	{
        HeartBeat c = FindObjectOfType(typeof(HeartBeat)) as HeartBeat;
        if (c)
        {
            camera = c.gameObject;
        }
		
	}
	
	void Update () {

    }

    void OnPress()
    {
        if (camera)
        {
            camera.SendMessage("DoPulse");
        }

    }
}
