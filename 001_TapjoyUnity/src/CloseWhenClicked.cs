/*
 * On click, clears the pro flag and removes all GUI.
 */
using UnityEngine;

public class CloseWhenClicked : MonoBehaviour {

	void OnClick()
	{
        NetworkLobby.isPro = false;
		GuiManager.ClearGui();
	}	
}
