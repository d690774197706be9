/// <summary>
/// Reply of club_create.jsp: the new club.
/// </summary>
public class CreateClubReply
{
	public string error;
	public DriftClubInfo club;
}
