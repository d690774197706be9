/// <summary>
/// One track of TrackListData: its level name, the name shown, its icon and its player limit.
/// </summary>
[System.Serializable]
public class TrackData
{
	public string name;
	public string readableName;
	public string icon;
	public int maxPlayers;
}
