using UnityEngine;

public class CycleImages : MonoBehaviour {
	
	public GameObject[] allImages;			// array of gameobjects to circle thru. 
	public bool loopImages;					// if true, after last one is complete - start again at the first one.
	
	public UIImageButton cycleButton;		// gui button that advances the images.
	
	public string levelToLoad;				// what level to load when done.
	public string eventName;				// what event to send out when done.
	
	public int imageIndex = -1;				// initial value for the cycling
	
	void Start () {
		NextImage();
	}
	
	/// <summary>
	/// Starting at -1 makes the first call show image 0; past the last image it wraps to 0 when
	/// loopImages is true, else it sends eventName and loads levelToLoad.
	/// </summary>
	public void NextImage() {
		// increment by one
		if ( imageIndex < allImages.Length - 1 ) {
			imageIndex += 1;
		} else if ( loopImages ) {
			imageIndex = 0;
		} else {
			if ( !string.IsNullOrEmpty(eventName) ) SendMessage( eventName, SendMessageOptions.DontRequireReceiver );
			if ( !string.IsNullOrEmpty(levelToLoad) ) Application.LoadLevel( levelToLoad );
			return;
		}
		
		// Everything is hidden first so exactly one image stays active.
		enableImages(false);
		allImages[imageIndex].SetActiveRecursively(true);
		
		// if not looping, label the button "continue" on the last image
		if ( !loopImages ) {
			if (imageIndex == allImages.Length - 1) {
				UILabel label = cycleButton.transform.GetComponentInChildren<UILabel>();
				if (label) {
					label.text = "continue";
				}
			}
		}
	}
	
	void enableImages( bool flag ) {
		foreach ( GameObject go in allImages ) {
			go.SetActiveRecursively( flag );
		}
	}
	
}
