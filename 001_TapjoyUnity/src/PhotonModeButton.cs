/*
 * A page in the game-mode grid that is selected on its first click and confirmed on its second.
 * Confirming stores the mode in PlayerPrefsWrapper and opens track selection for multiplayer or
 * single player, depending on the saved "gameType". When the game type is multiplayer, the first
 * mode button clicks itself at Start.
 */
using UnityEngine;
public class PhotonModeButton : MonoBehaviour {

    /// <summary>
    /// Position in ModeListData; in single player it also decides whether tyres can burst.
    /// </summary>
    public int index;

    UIGridSelected uiGridSelected;
    // Use this for initialization
    void Start()
    {
        ModeData mode = ModeListData.GetDataAt(index);

        if (index == 0)
        {
            string gameMode = PlayerPrefsWrapper.GetString("gameMode", string.Empty);
            if (gameMode == string.Empty)
            {
                gameMode = mode.name;
            }
        }


        PageInfo pageInfo = gameObject.GetComponent<PageInfo>();
        if (pageInfo == null)
        {
            pageInfo = gameObject.AddComponent<PageInfo>();
        }
        pageInfo.Title = mode.readableName;

        UIDragCamera uiDragCamera = this.GetComponent<UIDragCamera>();

        // OnClick needs this grid, so it must be set before the automatic click below.
        uiGridSelected = (uiDragCamera.draggableCamera).GetComponent<UIGridSelected>();

        if (index == 0)
        {
            string gameType=PlayerPrefsWrapper.GetString("gameType", string.Empty);

            if (gameType == "multiplayer")
            {
                // Because this button is not yet selected, this click only selects it; every
                // camera under the root is then disabled.
                this.OnClick();
                var cams=transform.root.gameObject.GetComponentsInChildren<Camera>();
                foreach (var cam in cams)
                {
                    cam.enabled=false;
                }
            }
        }

    }

    void OnClick()
    {
        // A click on an unselected button only selects it, and the mode is applied on the next
        // click.
        if (uiGridSelected.Selected != gameObject)
        {
            uiGridSelected.Selected = gameObject;
            return;
        }

        ModeData mode = ModeListData.GetDataAt(index);

        // tyreBurstable is reset on every confirmed click. Only single player with index 2 turns
        // it back on, and that choice also saves "free" as gameLogicType instead of "time".
        CarVisuals.tyreBurstable = false;
        if (mode != null)
        {
            string gameType = PlayerPrefsWrapper.GetString("gameType", string.Empty);
            if (gameType == "multiplayer")
            {
                PlayerPrefsWrapper.SetString("gameMode", mode.name);
                PlayerPrefsWrapper.SetString("RoomType", string.Empty);
                PlayerPrefsWrapper.Save();
                GuiManager.SetGui("photon_select_track_gui", "photon_multiplayer_menu");
                CameraRotate.instance.DisableRotating = 1000;
                GameObject guiObject = GameObject.Find("photon_select_track_gui");
                UIGridPaging gridPaging = guiObject.GetComponentInChildren<UIGridPaging>();
                // The paging grid in the track screen is set not to create icons.
                gridPaging.createIcons = false;
            }
            else if (gameType == "single player")
            {
                PlayerPrefsWrapper.SetString("gameMode", mode.name);
                PlayerPrefsWrapper.SetString("RoomType", string.Empty);
                PlayerPrefsWrapper.Save();
                CreatePrefabCommand.Do(new string[] { "select_track_gui" }, AddToPoolProperty.AddType.ReplaceLast, "MainMenuView", "single_player_gui");
                CarVisuals.tyreBurstable = (index == 2);
                PlayerPrefsWrapper.SetString("gameLogicType", CarVisuals.tyreBurstable ? "free" : "time");
            }
        }
        else
        {
            Debug.LogError("ModeButton wrong mode data");
        }
    }



    void OnSelectItem()
    {

    }
    void OnUnSelectItem()
    {

    }
}
