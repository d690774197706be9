/// <summary>
/// Reply of club_info.jsp: the club the player owns and the one joined (null when none).
/// </summary>
public class InfoClubReply
{
	public string error;
	public string message;
	public DriftClubInfo club_own;
	public DriftClubInfo club_join;
}
