/*
 * PlayAnimation finds a DriverCustomizer in the scene and sends it playLookAtAnimation, requiring
 * a receiver.
 */
using UnityEngine;

public class PlayDriverAnim : MonoBehaviour {
	
	void Start () {
	
	}
	
	void PlayAnimation(){
		DriverCustomizer driver = FindObjectOfType(typeof(DriverCustomizer)) as DriverCustomizer;
		if(driver != null){
			driver.gameObject.SendMessage("playLookAtAnimation", SendMessageOptions.RequireReceiver);
		}
	}
}
