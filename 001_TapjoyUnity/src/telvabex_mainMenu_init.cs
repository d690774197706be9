using UnityEngine;

/// <summary>
/// Shows the profile's player name on the main menu.
/// </summary>
public class telvabex_mainMenu_init : MonoBehaviour
{
	public UILabel playerName;

	public void Start()
	{
		playerName.text = PlayerPrefsWrapper.GetString("playerName", string.Empty);
	}
}
