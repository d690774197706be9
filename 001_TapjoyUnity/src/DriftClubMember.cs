using UnityEngine;

/// <summary>
/// A member of a club, with what the member list has loaded for it (avatar, flag, the room the
/// member plays in) and whether it is ticked in the list.
/// </summary>
public class DriftClubMember
{
	public string profileID;
	public string name;
	public int xp;

	public string country;
	public bool flagDownloaded;
	public Texture2D image;
	public bool imageDownloading;
	public bool imageDownloaded;
	public bool selected;
	public RoomInfo room;
	public WebRoomInfo webRoom;

	public DriftClubMember Copy()
	{
		return (DriftClubMember)MemberwiseClone();
	}
}
