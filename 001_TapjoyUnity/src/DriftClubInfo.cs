using System.Collections.Generic;

/// <summary>
/// A club the player owns or has joined: the club, its members and its current event.
/// </summary>
public class DriftClubInfo
{
	public DriftClub club_info;
	public List<DriftClubMember> members = new List<DriftClubMember>();
	public DriftClubEvent club_event;

	public DriftClubInfo Copy()
	{
		DriftClubInfo copy = new DriftClubInfo();
		copy.club_info = club_info != null ? club_info.Copy() : null;
		if (members != null)
			foreach (DriftClubMember member in members)
				copy.members.Add(member.Copy());
		copy.club_event = club_event != null ? club_event.Copy() : null;
		return copy;
	}

	/// <summary>
	/// The local player's own entry in the member list, or null.
	/// </summary>
	public DriftClubMember GetMemberInfo()
	{
		foreach (DriftClubMember member in members)
			if (member.profileID == ConfigFile.UserId)
				return member;
		return null;
	}
}
