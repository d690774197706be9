using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The inbox's private chat with one friend: the friend's name, the conversation (a line per
/// message, the oldest first), and the input whose submitted text is sent to the friend. New
/// messages show as the inbox is fetched.
/// </summary>
public class InboxChatRoom : MonoBehaviour
{
	public UILabel friendName;
	public UILabel messages;
	public UIInput input;

	IMResponeFriend friend;

	void OnEnable()
	{
		InboxManager.OnNewNotification += OnNewNotification;
	}

	void OnDisable()
	{
		InboxManager.OnNewNotification -= OnNewNotification;
	}

	public void LoadChat(IMResponeFriend frnd, List<IMMessage> conversation)
	{
		friend = frnd;
		friendName.text = frnd.name;
		StringBuilder lines = new StringBuilder();
		foreach (IMMessage msg in conversation)
		{
			if (lines.Length > 0)
				lines.Append('\n');
			lines.Append(msg.name).Append(": ").Append(msg.message);
		}
		messages.text = lines.ToString();
	}

	void OnNewNotification(int count, bool anim)
	{
		if (friend != null)
			LoadChat(friend, InboxManager.instance.GetUserMessages(friend.friendID));
	}

	// The input's submit: the text goes to the friend, and the input is cleared.
	void OnSubmit(string text)
	{
		if (friend == null || string.IsNullOrEmpty(text))
			return;
		InboxManager.instance.SendIMessage(friend.friendID, friend.name, text);
		input.text = string.Empty;
		LoadChat(friend, InboxManager.instance.GetUserMessages(friend.friendID));
	}
}
