/// <summary>
/// Reply of the inbox pages that change something (send, accept, delete, unblock, read, push
/// choice).
/// </summary>
public class InboxReply
{
	public string error;
}
