using UnityEngine;

/// <summary>
/// The player reviews panel.
/// </summary>
public class ReviewSystem : MonoBehaviour
{
	public static ReviewSystem Instance;

	public GameObject gui;

	void Awake()
	{
		Instance = this;
	}

	public void Hide()
	{
		gui.SetActive(false);
	}
}
