/*
 * Checkbox whose state can persist under checkKey in PlayerPrefs as the string "true" or "false".
 * OnEnable and Start both reload the state and call updateCheckbox. updateCheckbox shows or hides
 * the checkmark and sends functionName with the new bool to target. OnClick flips the state,
 * SetValue sets it, and both write it back.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class UICheckboxDynamic : MonoBehaviour
{
    public UITextureDynamic checkmark;
    public string checkKey;
    public bool isChecked;
    public GameObject target;
    public string functionName;
    /// <summary>
    /// Serves as the stored default, or as the state itself when checkKey is empty; only "true"
    /// counts as checked.
    /// </summary>
    public string defaultValue = "false";
    private void OnEnable()
    {
        if (!string.IsNullOrEmpty(this.checkKey))
        {
            // Only a stored "true" checks the box; any other value unchecks it.
            string @string = PlayerPrefsWrapper.GetString(this.checkKey, this.defaultValue);
            this.isChecked = (@string == "true");
        }
        else
        {
            this.isChecked = (this.defaultValue == "true");
        }
        this.updateCheckbox(this.isChecked);
    }
    private void Start()
    {
        if (!string.IsNullOrEmpty(this.checkKey))
        {
            string @string = PlayerPrefsWrapper.GetString(this.checkKey, this.defaultValue);
            this.isChecked = (@string == "true");
        }
        else
        {
            this.isChecked = (this.defaultValue == "true");
        }
        this.updateCheckbox(this.isChecked);
    }
    public void updateCheckbox(bool flag)
    {
        // The checkmark changes only while its parent is active; otherwise it keeps its old look,
        // though target is still notified.
        if (this.checkmark != null && this.checkmark.transform.parent.gameObject.active)
        {
            this.checkmark.gameObject.SetActiveRecursively(flag);
        }
        // DontRequireReceiver means a target without a functionName method is not an error, but
        // target itself must be assigned.
        this.target.SendMessage(this.functionName, flag, SendMessageOptions.DontRequireReceiver);
    }
    private void OnClick()
    {
        this.isChecked = !this.isChecked;
        this.updateCheckbox(this.isChecked);
        // bool.ToString gives "True" or "False", so ToLower yields exactly the "true" that the
        // loaders compare against.
        PlayerPrefsWrapper.SetString(this.checkKey, this.isChecked.ToString().ToLower());
    }
    public void SetValue(bool val)
    {
        this.isChecked = val;
        this.updateCheckbox(this.isChecked);
        if (!string.IsNullOrEmpty(this.checkKey))
        {
            PlayerPrefsWrapper.SetString(this.checkKey, this.isChecked.ToString().ToLower());
        }
    }
}
