/// <summary>
/// Reply of get_daily_xp.jsp: the XP given for today's login (0 once given), the login streak and
/// the streak length that wins a reward, and the picture and text the reward view shows.
/// </summary>
public class DailyXpReply
{
	public string Error;
	public int RewardXP;
	public int RewardDays;
	public int ConsecutiveDays;
	public string Image;
	public string Text;
}
