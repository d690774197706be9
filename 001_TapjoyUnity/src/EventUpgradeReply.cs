/// <summary>
/// Reply of event_upgrade.jsp: the upgraded event.
/// </summary>
public class EventUpgradeReply
{
	public string error;
	public DriftClubEvent club_event;
}
