using UnityEngine;

/// <summary>
/// Asks a profile without a player name for one, and saves the name typed.
/// </summary>
public class EnterNameChecker : MonoBehaviour
{
	public void Start()
	{
		if (PlayerPrefsWrapper.GetString("playerName", string.Empty) == string.Empty)
			GuiManager.ShowEditPlayerName(gameObject, string.Empty);
	}

	void OnOKEditPlayerName(string name)
	{
		PlayerPrefsWrapper.SetString("playerName", name);
	}
}
