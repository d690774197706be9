using UnityEngine;

/// <summary>
/// The options button of a chat row: a click opens or closes the popup of actions (report, mute,
/// private message, invite, join) for the row's message.
/// </summary>
public class ChatOptions : MonoBehaviour
{
	public GameObject Popup;
	public bool isShowing;

	ChatMessage message;

	public void Setup(ChatMessage chatMessage)
	{
		message = chatMessage;
	}

	void OnClick()
	{
		isShowing = !isShowing && message != null;
		Popup.SetActive(isShowing);
	}

	void Hide()
	{
		isShowing = false;
		Popup.SetActive(false);
	}
}
