using UnityEngine;

/// <summary>
/// Boot object: holds the name of the garage scene that the game loads first and returns to.
/// </summary>
public class NetworkChecker : MonoBehaviour
{
	public static NetworkChecker Instance;

	public static string sceneToLoad = "Garage";

	void Awake()
	{
		Instance = this;
	}

	public static bool IsGarage(string levelName)
	{
		return levelName == sceneToLoad;
	}
}
