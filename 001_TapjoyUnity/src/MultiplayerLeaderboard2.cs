/*
 * Toggles the drift leaderboard on click: opens the garage or in-game board unless one already
 * exists, or sends an escape to close it when it is visible.
 */
using UnityEngine;

public class MultiplayerLeaderboard2 : MonoBehaviour
{	
	private void OnClick()
	{
		if(!LeaderBoardView2.Visible)
		{
			string leaderboard = string.Empty;
			if(NetworkChecker.IsGarage(Application.loadedLevelName))
			{
				leaderboard = "DriftKingBoard";
			}
			else
			{
				leaderboard = "DriftKingBoard_ingame";
			}
			
			if(GameObject.Find(leaderboard) != null)
				return;
			
			GuiManager.SetGui(leaderboard, string.Empty);
			
			if(CameraRotate.instance) CameraRotate.instance.DisableRotating = 1000f;
		}
		else
		{
			GuiManager.OnEscape();
		}
	}
}
