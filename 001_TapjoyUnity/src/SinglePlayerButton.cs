/*
 * On click, hides camera GUI, clears the GUI, shows the play-game ad, stores the game type, sets
 * single_player_gui with select_mode_gui pushed onto it, freezes camera rotation, stops the
 * best-region search and disconnects from Photon.
 */
using System;
using UnityEngine;

public class SinglePlayerButton : MonoBehaviour
{
    private void Start()
    {
    }
    private void OnClick()
    {
        CameraRotate cameraRotate = UnityEngine.Object.FindObjectOfType(typeof(CameraRotate)) as CameraRotate;
        if (cameraRotate != null)
        {
            cameraRotate.DisableGUI();
        }
        GuiManager.ClearGui();
        AdManager.ShowPlayGameAd();
        // TrackButton reads this exact "single player" value to choose the single-player path.
        PlayerPrefsWrapper.SetString("gameType", "single player");
        GuiManager.SetGui("single_player_gui", string.Empty);
        GuiManager.PushGui("select_mode_gui", "single_player_gui");
        CameraRotate.instance.DisableRotating = 1000f;
        NetworkLobby.FindingBestRegion = false;
        NetworkLobby.Instance.StopCoroutine("FindBestRegion");
        PhotonNetwork.Disconnect();
    }
}
