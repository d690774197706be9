/*
 * On click, clears the pro flag, then hides a visible review panel or else performs escape.
 */
using UnityEngine;

public class BackWhenClicked : MonoBehaviour {

	void OnClick()
	{
        NetworkLobby.isPro = false;

		if (ReviewSystem.Instance != null && ReviewSystem.Instance.gui.gameObject.activeSelf) {
			ReviewSystem.Instance.Hide ();
		}
		else {
			GuiManager.OnEscape ();
		}
	}	
}
