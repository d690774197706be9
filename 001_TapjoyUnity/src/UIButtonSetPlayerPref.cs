/*
 * On click, while enabled, stores the fixed val under key in PlayerPrefsWrapper and logs both.
 */
using UnityEngine;

public class UIButtonSetPlayerPref : MonoBehaviour
{
	public string key;
	public string val;
	// Use this for initialization
	void Start()
	{

	}

	void OnClick()
	{
		if (!enabled)
		{
			return;
		}
		PlayerPrefsWrapper.SetString(key, val);
		Debug.Log("UIButtonSetPlayerPref : key is " + key + " -- val is   " + val);
	}
}
