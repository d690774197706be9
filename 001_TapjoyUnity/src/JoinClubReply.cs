/// <summary>
/// Reply of club_join.jsp.
/// </summary>
public class JoinClubReply
{
	public string error;
	public string message;
}
