/// <summary>
/// Reply of club_check_update.jsp: the stamp of the last change to the player's club and the polling
/// interval, in milliseconds as text.
/// </summary>
public class DriftClubUpdateReply
{
	public string error;
	public string updateTime;
	public string refreshInterval;
}
