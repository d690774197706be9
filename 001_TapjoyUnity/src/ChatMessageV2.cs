using System.Collections.Generic;

/// <summary>
/// A private chat message: it has a receiver and a kind (text or friend request).
/// </summary>
public class ChatMessageV2 : ChatMessage
{
	public string ReceiverId;
	public string ReceiverName;
	public new MessageType Type;

	public override void SetData(object data)
	{
		base.SetData(data);
		IDictionary<string, object> fields = data as IDictionary<string, object>;
		if (fields == null)
			return;
		ReceiverId = Field(fields, "ReceiverId");
		ReceiverName = Field(fields, "ReceiverName");
		Type = Field(fields, "MessageType") == MessageType.AddFriendMessage.ToString() ? MessageType.AddFriendMessage : MessageType.Text;
	}
}
