using System.Collections.Generic;

/// <summary>
/// Reply of club_search_2.jsp: the clubs found, the stamp of the list and the polling interval, in
/// milliseconds as text.
/// </summary>
public class SearchClubReply
{
	public string error;
	public string lastUpdateTime;
	public string refreshInterval;
	public List<DriftClub2> driftClubs;
}
