/*
 * Switches the menu to multiplayer on click: hides the camera GUI, swaps in the multiplayer menu,
 * stores the game type and starts the join flow.
 */
using UnityEngine;

public class MultiplayerGameButton : MonoBehaviour {
	string game_menu = "multiplayer_physicalServers";
	private void Start () {
	}
	
	private void OnClick() {
		CameraRotate testCam = FindObjectOfType(typeof(CameraRotate)) as CameraRotate;
		if ( testCam != null )
			testCam.DisableGUI();
		
		GuiManager.ClearGui(); // clears old guis!
		PlayerPrefsWrapper.SetString("gameType", "multiplayer");
		GuiManager.SetGui("multiplayer_menu", string.Empty);
		
		CameraRotate.instance.DisableRotating = 1000f;
		
		MultiplayerJoinButton newGameButton = FindObjectOfType(typeof(MultiplayerJoinButton)) as MultiplayerJoinButton;
		// Pressing the join button directly starts its master-server ping before the views change.
		newGameButton.OnPress(true);
		newGameButton.SendMessage("Activate");
	}
	
	private void OnLogInSucceed(string name) {
	}
}
