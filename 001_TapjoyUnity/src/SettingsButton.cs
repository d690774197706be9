/*
 * On click, hides the camera rotator's GUI if one exists, clears the GUI and opens the "UI Root
 * (2D)(settings)" prefab in MainMenuView using the ReplaceLast add type.
 */
using System;
using UnityEngine;

public class SettingsButton : MonoBehaviour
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
        CreatePrefabCommand.Do(new string[]
        {
            "UI Root (2D)(settings)"
        }, AddToPoolProperty.AddType.ReplaceLast, "MainMenuView", string.Empty);
    }
}
