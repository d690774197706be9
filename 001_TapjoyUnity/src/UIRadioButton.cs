using UnityEngine;

/// <summary>
/// One of the radio buttons under the same parent: activating it makes it the only active one, and
/// each button hears OnActivate with its new state.
/// </summary>
public class UIRadioButton : MonoBehaviour
{
	public bool isActive;

	public void Activate()
	{
		foreach (UIRadioButton button in transform.parent.GetComponentsInChildren<UIRadioButton>(true))
		{
			button.isActive = button == this;
			button.SendMessage("OnActivate", button.isActive, SendMessageOptions.DontRequireReceiver);
		}
	}
}
