using System;

/// <summary>
/// The leaderboards' competition: it runs for a week (the week's XP is its score) and ends each
/// Monday at midnight, server time.
/// </summary>
public class CompetitionManager
{
	/// <summary>
	/// The time left until the competition ends, as days and hours:minutes:seconds ("2d 05:12:09").
	/// </summary>
	public static string updateCompetitionTime()
	{
		DateTime now = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(NetworkLobby.ServerTime);
		int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
		TimeSpan left = now.Date.AddDays(days == 0 ? 7 : days) - now;
		return string.Format("{0}d {1:00}:{2:00}:{3:00}", left.Days, left.Hours, left.Minutes, left.Seconds);
	}
}
