using UnityEngine;

/// <summary>
/// A player found by the inbox's user search, with what its search row has loaded for it (avatar,
/// country).
/// </summary>
public class IMUserSearch
{
	public string id;
	public string name;
	public string country;

	public Texture2D image;
	public bool imageDownloading;
	public bool imageDownloaded;
}
