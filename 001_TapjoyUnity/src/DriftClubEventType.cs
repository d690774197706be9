/// <summary>
/// Tiers of a club event, in tier order (callers compare them as integers).
/// </summary>
public enum DriftClubEventType
{
	Free,
	Premium,
	Gold,
	Platinum
}
