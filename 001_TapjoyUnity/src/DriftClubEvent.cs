/// <summary>
/// A club's event: its tier, title and description.
/// </summary>
public class DriftClubEvent
{
	public int ID;
	public int clubID;
	public DriftClubEventType type;
	public string title;
	public string description;

	public DriftClubEvent Copy()
	{
		return (DriftClubEvent)MemberwiseClone();
	}
}
