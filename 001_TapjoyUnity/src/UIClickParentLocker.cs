using UnityEngine;

/// <summary>
/// A click on this button locks the buttons beside it (under its parent) until clearClick is
/// called from it (or from below it), so a second click can't start the same action again.
/// </summary>
public class UIClickParentLocker : MonoBehaviour
{
	void OnClick()
	{
		Lock(true);
	}

	void Lock(bool locked)
	{
		foreach (Collider button in transform.parent.GetComponentsInChildren<Collider>(true))
			button.enabled = !locked;
	}

	public static void clearClick(Component button)
	{
		UIClickParentLocker locker = utiles.GetComponetInParent<UIClickParentLocker>(button.transform);
		if (locker != null)
			locker.Lock(false);
	}
}
