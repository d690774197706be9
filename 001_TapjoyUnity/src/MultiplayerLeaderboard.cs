/*
 * On press, swaps the leaderboard label prefab into the main menu view, the same way the join
 * button opens its host list.
 */
using UnityEngine;

public class MultiplayerLeaderboard : MonoBehaviour
{	
	private Manager m;
	private GuiManager gui;
	private bool pressed = false;

	private void Start()
	{
	}

	public void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			pressed = true;
			gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
			
			CreatePrefabCommand.Do(new string[] { "leaderboard_Label" }, AddToPoolProperty.AddType.ReplaceLast, "MainMenuView", "photon_multiplayer_menu");
		}
	}
}
