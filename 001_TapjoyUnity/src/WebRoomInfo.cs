using ExitGames.Client.Photon;

/// <summary>
/// A room as the game's web server lists it: its name, players, region and the options it was
/// created with.
/// </summary>
public class WebRoomInfo
{
	public class RoomOptions
	{
		public int MaxPlayers;
		public Hashtable CustomProperties = new Hashtable();
	}

	public string GameId;
	public int ActorNr;
	// Index of the room's region in NetworkLobby.RegionCodes.
	public int Region;
	public RoomOptions CreateOptions = new RoomOptions();

	public string GetRegionCodeStr()
	{
		return Region >= 0 && Region < NetworkLobby.RegionCodes.Length ? NetworkLobby.RegionCodes[Region] : NetworkLobby.RegionCodes[0];
	}
}
