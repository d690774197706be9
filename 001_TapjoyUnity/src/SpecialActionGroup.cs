using UnityEngine;

/// <summary>
/// The HUD group of the car's special action buttons: the active one is the first child shown, and
/// firing it (the PC "Special" key) clicks it as NGUI would.
/// </summary>
public class SpecialActionGroup : MonoBehaviour
{
	public static SpecialActionGroup instance;

	void Awake()
	{
		instance = this;
	}

	public void FireActiveAction()
	{
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeInHierarchy)
			{
				child.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				return;
			}
		}
	}
}
