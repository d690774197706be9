/*
 * Shows a spree message on a label when ProcessSpree reports 1, 2 or 3 cone hits. Update hides the
 * label once 3 seconds have passed since the last message.
 */
using UnityEngine;

public class ConeSpreeManager : MonoBehaviour {

	
	public bool firstBlood;
	public UILabel coneSpreeLabel;
	private float lastTime;
	
	// Update is called once per frame
	void Update () {
		
		// clear the spree label
		float time = Time.time;
		float delta = time - lastTime;
		// For example, a message shown at time 10 stays visible until the first frame at or after
		// time 13.
		if (delta >= 3f) {
			if (coneSpreeLabel != null) {
				coneSpreeLabel.enabled = false;
			}
		}
	}
	
	void Start() {
		if (coneSpreeLabel != null) {
			coneSpreeLabel.enabled = false;
		}
	}
	
	/// <summary>
	/// "First blood" appears only while firstBlood is false, and this class never clears it. Counts
	/// other than 1 to 3 change nothing.
	/// </summary>
	public void ProcessSpree( int count ) {
		// cones hit !!
		if (count == 1 && !firstBlood) {
			Debug.Log("First blood");
			if (coneSpreeLabel != null) {
				coneSpreeLabel.text = "First blood";
				coneSpreeLabel.enabled = true;
			}
			firstBlood = true;
			lastTime = Time.time;
		}
		if (count == 2) {
			Debug.Log("Double Kill!!!");
			if (coneSpreeLabel != null) {
				coneSpreeLabel.text = "Double Kill!!!";
				coneSpreeLabel.enabled = true;
			}
			lastTime = Time.time;
		}
		if (count == 3) {
			Debug.Log("Kill!ng SPREE!!!");
			if (coneSpreeLabel != null) {
				coneSpreeLabel.text = "Kill!ng SPREE!!!";
				coneSpreeLabel.enabled = true;
			}
			lastTime = Time.time;
		}
	}
}
