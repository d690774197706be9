/// <summary>
/// Reply of user_report.jsp.
/// </summary>
public class UserReportReply
{
	public string error;
	public string message;
}
