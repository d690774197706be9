/// <summary>
/// Reply of club_leave.jsp.
/// </summary>
public class LeaveClubReply
{
	public string error;
}
