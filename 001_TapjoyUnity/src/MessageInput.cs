using UnityEngine;

/// <summary>
/// The text input of a dialog (its UIInput sends here what is typed): the text is kept and sent,
/// with this input, to the dialog's caller by functionName.
/// </summary>
public class MessageInput : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public string Text = string.Empty;

	void OnSubmit(string text)
	{
		Text = text;
		if (target != null && !string.IsNullOrEmpty(functionName))
			target.SendMessage(functionName, this, SendMessageOptions.DontRequireReceiver);
	}
}
