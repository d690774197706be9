using UnityEngine;

/// <summary>
/// The player's name shown in the garage: the name the player chose, else the signed-in user's.
/// </summary>
public class GarageName : MonoBehaviour
{
	public static GarageName instance;

	public UILabel label;

	void Awake()
	{
		instance = this;
		if (label == null)
			label = GetComponent<UILabel>();
	}

	void Start()
	{
		Refresh();
	}

	public void Refresh()
	{
		label.text = PlayerPrefsWrapper.GetString("playerName", Social.localUser.userName);
	}
}
