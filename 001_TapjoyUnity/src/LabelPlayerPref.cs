/*
 * Keeps a UILabel in sync with a string pref. On Start and on each OnEnable, the label shows the
 * value stored under key, or defaultValue. Update writes the label text back whenever it differs
 * from the last text seen.
 */
using UnityEngine;

public class LabelPlayerPref : MonoBehaviour
{
    public string key;
    public string defaultValue;
    UILabel label;

    void Start()
    {
        if (label == null)
            label = GetComponent<UILabel>();
        string value = PlayerPrefsWrapper.GetString(key, defaultValue);
        label.text = value;
        oldText = label.text;

    }
    string oldText;
    void OnEnable()
    {
        if (label == null)
            label = GetComponent<UILabel>();
        string value = PlayerPrefsWrapper.GetString(key, defaultValue);
        label.text = value;
        oldText = label.text;
    }
    void Update()
    {
        if (label.text != oldText)
        {
            PlayerPrefsWrapper.SetString(key, label.text);
            oldText = label.text;
        }

    }

}
