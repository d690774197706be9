/*
 * On press-down, opens the "profile_menu" prefab in MainMenuView only when the current scene has
 * no TrackListData entry. Otherwise it only logs an error, and Start logs an error every time it
 * runs.
 */
using UnityEngine;

public class SettingsProfileButton : MonoBehaviour
{
    private void Start()
    {
        Debug.LogError("Is this used ? ...");
    }
    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            TrackData dataOf = TrackListData.GetDataOf(Application.loadedLevelName);
            if (dataOf == null)
            {
                CreatePrefabCommand.Do(new string[]
                {
                    "profile_menu"
                }, AddToPoolProperty.AddType.ReplaceLast, "MainMenuView", string.Empty);
            }
            else
            {
                Debug.LogError("Is this used ? ...");
            }
        }
    }
    /// <summary>
    /// Activates the UIRadioButton on the scene object named "controlsButton" if that object is
    /// found; the object must carry that component.
    /// </summary>
    private void onOK()
    {
        GameObject gameObject = GameObject.Find("controlsButton");
        if (gameObject)
        {
            gameObject.GetComponent<UIRadioButton>().Activate();
        }
    }
}
