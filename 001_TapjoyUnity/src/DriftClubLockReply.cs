/// <summary>
/// Reply of club_lock.jsp.
/// </summary>
public class DriftClubLockReply
{
	public string error;
}
