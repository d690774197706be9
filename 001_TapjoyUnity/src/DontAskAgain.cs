using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Records one checkbox choice per popup key in a static dictionary shared by every instance and
/// kept for the whole run.
/// </summary>
[RequireComponent(typeof(UICheckbox))]
public class DontAskAgain : MonoBehaviour
{
    // This serves as the unique ID for this particular popup
    public string key;

    //Record the checbox true or false 
    public bool dontAsk;
    private void Start()
    {
        // Without a key the checkbox is never cached, so Save would write under a null key.
        if (string.IsNullOrEmpty(key))
        {
            Debug.LogError("RememberMe : Key must be required " + gameObject.transform.root.name);
            return;
        }

        // Cache the CheckBoxComponent
        checkBox = GetComponent<UICheckbox>();

        //Set dontAsk based on te default status of the checkbox
        dontAsk = checkBox.isChecked;
    }

    /// <summary>
    /// Called by the checkbox, keeping dontAsk in step with what the player last ticked.
    /// </summary>
    private void OnCheckBoxClicked(bool isChecked)
    {
        dontAsk = isChecked;
    }

    /// <summary>
    /// Saves the dontAsk result to the list DontAskAgainList
    /// </summary>
    public void Save()
    {
        // If the Key does not already exist within the List , add it
        if (!DontAskAgainList.ContainsKey(key))
            DontAskAgainList.Add(key, dontAsk);
        else
            DontAskAgainList[key] = dontAsk;
    }

    // Caching Reference
    private UICheckbox checkBox;

    // Allow other classes access to the result using something like if (DontAskAgain.DontAskAgainList.ContainsKey("exitpopup")) ....
    public static Dictionary<string, bool> DontAskAgainList = new Dictionary<string, bool>();

}
