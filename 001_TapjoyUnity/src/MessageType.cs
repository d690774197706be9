/// <summary>
/// The kind of a private chat message.
/// </summary>
public enum MessageType
{
	Text,
	AddFriendMessage
}
