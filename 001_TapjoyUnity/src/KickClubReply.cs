/// <summary>
/// Reply of club_kick.jsp.
/// </summary>
public class KickClubReply
{
	public string error;
}
