/*
 * One track entry in a draggable grid. Start looks up the TrackData at index and hides the button
 * if there is none. Otherwise it sets the PageInfo title to the track's readable name and finds
 * the UIGridSelected on the drag camera. The first click only selects the entry. A click on the
 * already selected entry stores the track in PlayerPrefs and continues by gameType: multiplayer
 * also stores the track's maximum player count and opens select_difficulty_multiplayer_gui, while
 * single player pushes select_difficulty_gui. Any other gameType does nothing.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class TrackButton : MonoBehaviour
{
    public int index;
    public TrackButton right;
    public TrackButton left;
    public int guiIndex;
    private UIGridSelected uiGridSelected;
    private void Start()
    {
        TrackData dataAt = TrackListData.GetDataAt(this.index);
        if (this.index == 0)
        {
            string @string = PlayerPrefsWrapper.GetString("gameTrack", string.Empty);
            if (@string == string.Empty)
            {
                @string = dataAt.name;
            }
        }
        PageInfo pageInfo = base.gameObject.GetComponent<PageInfo>();
        if (pageInfo == null)
        {
            pageInfo = base.gameObject.AddComponent<PageInfo>();
        }
        // A missing entry hides the button and skips the grid lookup, so uiGridSelected is never
        // set for it.
        if (dataAt == null)
        {
            base.gameObject.SetActive(false);
            return;
        }
        pageInfo.Title = dataAt.readableName;
        UIDragCamera component = base.GetComponent<UIDragCamera>();
        this.uiGridSelected = component.draggableCamera.GetComponent<UIGridSelected>();
    }
    private void OnClick()
    {
        // Activation takes two steps: the first click selects the entry, and only a click on the
        // selected entry acts.
        if (this.uiGridSelected.Selected != base.gameObject)
        {
            this.uiGridSelected.Selected = base.gameObject;
            return;
        }
        TrackData dataAt = TrackListData.GetDataAt(this.index);
        if (dataAt != null)
        {
            string @string = PlayerPrefsWrapper.GetString("gameType", string.Empty);
            // Matches the strings written by the game-type buttons; SinglePlayerButton stores
            // "single player".
            if (@string == "multiplayer")
            {
                PlayerPrefsWrapper.SetString("gameTrack", dataAt.name);
                PlayerPrefsWrapper.SetInt("multiplayerMaxPlayers", dataAt.maxPlayers);
                PlayerPrefsWrapper.Save();
                CreatePrefabCommand.Do(new string[]
                {
                    "select_difficulty_multiplayer_gui"
                }, AddToPoolProperty.AddType.ReplaceLast, "MainMenuView", "multiplayer_menu");
            }
            else
            {
                if (@string == "single player")
                {
                    PlayerPrefsWrapper.SetString("gameTrack", dataAt.name);
                    PlayerPrefsWrapper.Save();
                    GuiManager.PushGui("select_difficulty_gui", "single_player_gui");
                }
            }
        }
        else
        {
            Debug.LogError("ModeButton wrong mode data");
        }
    }
    private void OnSelectItem()
    {
    }
    private void OnUnSelectItem()
    {
    }
}
