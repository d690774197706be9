using UnityEngine;

/// <summary>
/// A row of the key mapping screen: shows the key bound to its action.
/// </summary>
public class XInputKey : MonoBehaviour {
	public string action;
	public UILabel label;

	public void Set() {
		label.text = XInput.instance.GetKeyFor(action).ToString();
	}
}
