/// <summary>
/// The player's progress through the levels: a level (or path) key is marked unlocked in the saved prefs.
/// </summary>
public class PlayerProgress
{
	public static void UnlockLevel(string levelKey)
	{
		PlayerPrefsWrapper.SetString(levelKey, "unlocked");
		PlayerPrefsWrapper.Save();
	}
}
