/*
 * A page in the track grid that is selected on its first click and confirmed on its second.
 * Confirming saves the track. In multiplayer it also saves the track's maximum player count and a
 * game time, then asks ButtonMultiplayerCreate to create a room, pushing the players screen on
 * success. In single player it opens difficulty selection.
 */
using System.IO;
using UnityEngine;
public class PhotonTrackButton : MonoBehaviour {
    public PhotonTrackButton Left;
    public PhotonTrackButton Right;
    public int index;
    UIGridSelected uiGridSelected;
    // Use this for initialization
    void Start()
    {
        TrackData track = TrackListData.GetDataAt(index);

        if (index == 0)
        {
            string gameTrack = PlayerPrefsWrapper.GetString("gameTrack", string.Empty);
            if (gameTrack == string.Empty)
            {
                gameTrack = track.name;
            }
        }

        PageInfo pageInfo = gameObject.GetComponent<PageInfo>();
        if (pageInfo == null)
        {
            pageInfo = gameObject.AddComponent<PageInfo>();
        }
        // A button whose index has no track hides itself and leaves uiGridSelected unset.
        if (track == null)
        {
        	gameObject.SetActive(false);
        	return;
        }
        pageInfo.Title = track.readableName;

        UIDragCamera uiDragCamera = this.GetComponent<UIDragCamera>();

        uiGridSelected = (uiDragCamera.draggableCamera).GetComponent<UIGridSelected>();
    }

    void OnClick()
    {

        // The same select-then-confirm rule as the mode buttons applies: the first click only
        // selects.
        if (uiGridSelected.Selected != gameObject)
        {
            uiGridSelected.Selected = gameObject;
            return;
        }

        TrackData track = TrackListData.GetDataAt(index);
        if (track != null)
        {
            var gameType = PlayerPrefsWrapper.GetString("gameType", string.Empty);
            if (gameType == "multiplayer")
            {
                CarVisuals.tyreBurstable = false;
                PlayerPrefsWrapper.SetString("gameTrack", track.name);
                PlayerPrefsWrapper.SetInt("multiplayerMaxPlayers", track.maxPlayers);
                PlayerPrefsWrapper.Save();
                string difficulty = PlayerPrefsWrapper.GetString("gameDifficulty", string.Empty);
                // Multiplayer rooms always get a gameTime of 420.
                PlayerPrefsWrapper.SetInt("gameTime", 420);
                // Success and failure are reported through the method names passed here;
                // createMultiplayerSucceed pushes the players screen, and createMultiplayerFailed
                // does nothing.
                ButtonMultiplayerCreate.Create(this.gameObject, "createMultiplayerSucceed", "createMultiplayerFailed");
            }
            else if (gameType == "single player")
            {
                PlayerPrefsWrapper.SetString("gameTrack", track.name);
                PlayerPrefsWrapper.Save();

                CreatePrefabCommand.Do(new string[]{"select_difficulty_gui"}, AddToPoolProperty.AddType.ReplaceLast, "MainMenuView", "single_player_gui");
            }
        }
        else
        {
            Debug.LogError("ModeButton wrong mode data");
        }
    }


    void createMultiplayerSucceed()
    {
        GuiManager.PushGui("photon_multiplayer_players", "photon_multiplayer_menu");
    }
    void createMultiplayerFailed()
    {

    }
    void OnSelectItem()
    {

    }
    void OnUnSelectItem()
    {

    }
}
