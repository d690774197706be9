/// <summary>
/// One cone collected during an online match: whether this car took it, and how many players were in the room.
/// </summary>
public class DriftOnlineConeCollect
{
	public bool CollectedByMe;
	public int PlayerCount;
}
