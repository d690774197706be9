/*
 * The entry button for online play. It stops with the offline message when the version is -1 or
 * there is no internet connection. When the social user is not signed in, it asks for sign-in,
 * unless ConfigFile.IOSUnderReview is set. Otherwise it sets the player name and version, shows
 * the multiplayer menu and starts the room-list connection.
 */
using System;
using UnityEngine;
public class PhotonStartMultiPlayer : MonoBehaviour {
	string game_menu = "multiplayer_physicalServers";
	// Use this for initialization
	void Start () {
        // Any existing network session is dropped when this button starts.
        PhotonNetwork.Disconnect();
	}
    public void OnClick()
    {
        if (NetworkLobby.version == -1)
        {
            GuiManager.ShowFriendsAreNotAvailableInOffline();
            return;
        }

        if (!NetworkChecker.CheckInternetConnection())
        {
            GuiManager.ShowFriendsAreNotAvailableInOffline();
            return;
        }

        if (!Social.localUser.authenticated && !ConfigFile.IOSUnderReview)
        {
            NetworkChecker.Instance.AskSignIn();
        }
        else
        {
            CameraRotate cameraRotate = FindObjectOfType(typeof(CameraRotate)) as CameraRotate;
            if (cameraRotate != null)
            {
                cameraRotate.DisableGUI();
            }

            // Without a saved name, a "guest" name is used with a number from 0 to 998, since the
            // int form of Random.Range excludes its upper bound.
            var name =  PlayerPrefsWrapper.GetString("playerName", "guest" + UnityEngine.Random.Range(0,999));
            PhotonNetwork.playerName = name;
            PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;
            
            GuiManager.ClearGui();
            AdManager.ShowPlayGameAd();
            PlayerPrefsWrapper.SetString("gameType", "multiplayer");
            GuiManager.SetGui("photon_multiplayer_menu", string.Empty);
            CameraRotate.instance.DisableRotating = 1000;

            PhotonShowAllRoomsButton ahowAllRooms = FindObjectOfType(typeof(PhotonShowAllRoomsButton)) as PhotonShowAllRoomsButton;
            // Pressing the show-all-rooms button starts its connect coroutine.
            ahowAllRooms.OnPress(true);
            ahowAllRooms.SendMessage("Activate");
            NetworkLobby.guiState = "PhotonStartMultiPlayer";
        }
    }

    void OnLogInSucceed(string name)
    {
    }
}
