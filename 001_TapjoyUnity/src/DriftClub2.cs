/// <summary>
/// One entry of a club search: the club and its member count.
/// </summary>
public class DriftClub2
{
	public DriftClub club;
	public int count;
}
