/*
 * Clicking this object forwards to GuiManager.OnEscape.
 */
using UnityEngine;

public class PopGuiButton : MonoBehaviour
{
    private void Start()
    {
    }
    private void OnClick()
    {
        GuiManager.OnEscape();
    }
}
