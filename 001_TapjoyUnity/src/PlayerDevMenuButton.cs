/*
 * On click, hides the camera rotator's GUI if one exists, shows the "Player Credits " GUI and sets
 * CameraRotate.instance.DisableRotating to 1000.
 */
using System;
using UnityEngine;

public class PlayerDevMenuButton : MonoBehaviour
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
        GuiManager.SetGui("Player Credits ", string.Empty);
        CameraRotate.instance.DisableRotating = 1000f;
    }
}
