/// <summary>
/// Reply of club_member_name.jsp.
/// </summary>
public class ClubMemberNameReply
{
	public string error;
}
