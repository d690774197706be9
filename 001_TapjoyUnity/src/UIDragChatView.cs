using UnityEngine;

/// <summary>
/// Put on the collider of a chat list: dragging it scrolls the ChatView above it.
/// </summary>
public class UIDragChatView : MonoBehaviour
{
	public ChatView chatView;

	void Awake()
	{
		if (chatView == null)
			chatView = NGUITools.FindInParents<ChatView>(gameObject);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && chatView != null)
			chatView.Drag(delta);
	}
}
