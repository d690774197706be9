using UnityEngine;

/// <summary>
/// A drift club as the game server lists it, with what the club list has loaded for it (owner's
/// avatar and country) and its place in that list.
/// </summary>
public class DriftClub
{
	public int ID;
	public string name;
	public string title;
	public string description;
	public bool isPublic = true;
	public string password;
	public string ownerId;
	public int point;
	public int memberCount;

	public int clubIndex = -1;
	public Texture2D image;
	public string country;
	public bool infoDownloading;
	public bool infoDownloaded;

	public DriftClub Copy()
	{
		return (DriftClub)MemberwiseClone();
	}
}
