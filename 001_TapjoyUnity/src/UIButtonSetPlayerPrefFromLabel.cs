/*
 * On click, copies the label's current text under key in PlayerPrefsWrapper and logs it, with no
 * enabled check.
 */
using UnityEngine;

public class UIButtonSetPlayerPrefFromLabel : MonoBehaviour
{
	public string key;
	public UILabel label;
	// Use this for initialization
	void Start()
	{

	}

	void OnClick()
	{
		PlayerPrefsWrapper.SetString(key, label.text);
		Debug.Log("UIButtonSetPlayerPref : key is " + key + " -- val is   " + label.text);
	}
}
