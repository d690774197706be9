/// <summary>
/// A typed chat message (friend request, challenge): its kind as text and how it shows itself.
/// </summary>
public abstract class MessageClass
{
	// The private channel the message belongs to.
	public string ChannelName;

	public abstract string getString();

	public abstract void Show();
}
