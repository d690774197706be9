/// <summary>
/// Reply of event_create.jsp: the new event.
/// </summary>
public class EventCreateReply
{
	public string error;
	public DriftClubEvent club_event;
}
