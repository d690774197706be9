using UnityEngine;

/// <summary>
/// The marker over the scene's goal; modes without a goal hide it.
/// </summary>
public class GoalMarker : MonoBehaviour
{
	public static GoalMarker instance;

	void Awake()
	{
		instance = this;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
