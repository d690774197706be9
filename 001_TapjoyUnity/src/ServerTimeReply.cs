/// <summary>
/// Reply of get_server_time.jsp: the server's time in milliseconds.
/// </summary>
public class ServerTimeReply
{
	public string error;
	public long time;
}
