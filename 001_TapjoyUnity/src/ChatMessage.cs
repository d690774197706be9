using System.Collections.Generic;

/// <summary>
/// A message of a chat channel, read from what the chat server delivered (a table of fields). Its
/// text starts with the sender's name on its own line. A join message tells that its sender plays
/// in an online room; its text says whether the room can be joined.
/// </summary>
public class ChatMessage
{
	public enum ChatMessageType
	{
		Text,
		Join
	}

	public string SenderId;
	public string SenderName;
	public string Message;
	// Milliseconds of server time, as text.
	public string Time;
	public string TimeInSeconds;
	public ChatMessageType Type;
	// Lines the message takes in a chat list, and the lines of the messages before it.
	public int linesCount;
	public int previewsLines;

	object data;
	bool isLoaded;

	public bool GetIsLoaded()
	{
		return isLoaded;
	}

	public void SetIsLoaded(bool loaded)
	{
		isLoaded = loaded;
	}

	public object GetData()
	{
		return data;
	}

	/// <summary>
	/// Keeps what the chat server delivered and reads the message's fields from it; the message is
	/// loaded from then on.
	/// </summary>
	public virtual void SetData(object data)
	{
		this.data = data;
		IDictionary<string, object> fields = data as IDictionary<string, object>;
		if (fields == null)
			return;
		SenderId = Field(fields, "SenderId");
		SenderName = Field(fields, "SenderName");
		Message = Field(fields, "Message");
		Time = Field(fields, "Time");
		Type = Field(fields, "Type") == ChatMessageType.Join.ToString() ? ChatMessageType.Join : ChatMessageType.Text;
		isLoaded = true;
	}

	protected static string Field(IDictionary<string, object> fields, string key)
	{
		object value;
		return fields.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
	}

	/// <summary>
	/// Rewrites a join message's text: an invitation while its room can be joined from here, else
	/// a plain notice.
	/// </summary>
	public void RefreshJoinMessage(bool canJoin, bool inRoom)
	{
		if (Type != ChatMessageType.Join)
			return;
		if (canJoin && !inRoom)
			Message = SenderName + " is playing online, join the game!";
		else if (canJoin)
			Message = SenderName + " is playing online.";
		else
			Message = SenderName + " started an online game.";
	}
}
