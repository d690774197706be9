using UnityEngine;

/// <summary>
/// Gives the profile a language: the one it saved, else the device's.
/// </summary>
public class DetectLanguageOnStart : MonoBehaviour
{
	public void Start()
	{
		if (PlayerPrefsWrapper.GetString("language", string.Empty) == string.Empty)
			PlayerPrefsWrapper.SetString("language", Application.systemLanguage.ToString());
	}
}
